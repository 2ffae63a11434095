/*
 * Extension method that wraps a Type in a newly constructed TypeInfo on each call.
 */
using System;

namespace System.Reflection
{
    public static class TypeInfoTools
    {
        public static TypeInfo GetTypeInfo(this Type type)
        {
            return new TypeInfo(type);
        }
    }
}
