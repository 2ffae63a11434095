/*
 * Attribute placed once on a generator class to record its parameters type, the property type it
 * applies to, an identifier and the resource key of its display name.
 */
using System;
using TalraRo.AzureXplorer.Services;


namespace TalraRo.AzureXplorer.Gen
{
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public sealed class GeneratorDescriptionAttribute : Attribute
    {
        public Type ParametersType { get; set; }
        public string ResourceName { get; set; }
        public string GeneratorName
        {
            // Looked up on every read; an unknown key yields null.
            get 
            { 
                return 
                    Properties.Resources.ResourceManager.GetString(ResourceName); 
            }
        }
        public Services.TableService.EntityPropertyType AppliesTo { get; set; }
        public string Guid { get; set; }
    }
}
