/*
 * Class-level attribute describing a generator: its parameters type, the property type it applies
 * to, an identifier string, and a resource key whose localized text is looked up every time
 * GeneratorName is read.
 */
using System;
using TalraRo.TableXplorer.Azure.Infrastructure;
using TalraRo.TableXplorer.Azure.Properties;

namespace TalraRo.TableXplorer.Azure.Gen
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    internal sealed class GeneratorDescriptionAttribute : Attribute
    {
        public Type ParametersType { get; set; }
        public string ResourceName { get; set; }
        public EntityPropertyType AppliesTo { get; set; }
        public string Guid { get; set; }

        public string GeneratorName
        {
            get
            {
                // ResourceManager.GetString returns null for an unknown key and throws when
                // ResourceName is null.
                return Resources.ResourceManager.GetString(this.ResourceName);
            }
        }
    }
}
