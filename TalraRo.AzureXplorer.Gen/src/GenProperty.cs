/*
 * Plain data holder for one generated property: its name, entity property type, a generator Guid
 * string and that generator's parameters.
 */
using System;
using System.Reflection;

using TalraRo.AzureXplorer.Services.TableService;

namespace TalraRo.AzureXplorer.Gen
{
    [Obfuscation(Feature = "properties renaming")]
    class GenProperty
    {
        public EntityPropertyType Type { get; set; }
        public string GeneratorGuid { get; set; }
        public GeneratorParameters Parameters { get; set; }
        public string Name { get; set; }
    }
}
