/*
 * Uses reflection to read images by property name from the generated Resources class of the
 * executing assembly. GetResourcesClassType finds that class and caches it per assembly in
 * _ResourceTypes. Both getters then read a static property of that name from it, and they return
 * null when the class or property is missing or the value has the wrong type.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.Helpers
{
    internal static class ResourceHelper
    {
        public static Bitmap GetBitmapFromResourceClass(string key)
        {
            var type = GetResourcesClassType();
            if (type == null)
            {
                return null;
            }

            // Public and non-public static properties both match, so internal generated accessors
            // are found too.
            var properties = type.GetProperty(key, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            return properties == null ? null : properties.GetValue(null, null) as Bitmap;
        }

        public static Icon GetIconFromResourceClass(string key)
        {
            var type = GetResourcesClassType();
            if (type == null)
            {
                return null;
            }

            var property = type.GetProperty(key, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
            var icon = property == null ? null : property.GetValue(null, null) as Icon;

            if (icon != null)
            {
                // Returns a new icon at the system small-icon size, built from the closest image
                // the source icon holds.
                return new Icon(icon, SystemInformation.SmallIconSize);
            }
            return null;
        }

        private static Type GetResourcesClassType()
        {
            var assembly = Assembly.GetExecutingAssembly();
            Type result;
            if (_ResourceTypes.TryGetValue(assembly, out result))
            {
                return result;
            }

            // Scans for the first type named Resources that has GeneratedCodeAttribute. Only a hit
            // is cached, so after a miss every later call scans again.
            foreach (var type in assembly.GetTypes())
            {
                if (type.GetCustomAttributes(typeof(System.CodeDom.Compiler.GeneratedCodeAttribute), false).Length > 0 &&
                    type.Name == "Resources")
                {
                    _ResourceTypes.Add(assembly, type);
                    return type;
                }                
            }
            return null;
        }

        private static readonly Dictionary<Assembly, Type> _ResourceTypes = new Dictionary<Assembly, Type>();
    }
}
