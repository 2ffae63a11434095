/*
 * Settings holder that ties a property name and type to a generator identifier and its parameters.
 */
using System;
using TalraRo.TableXplorer.Azure.Infrastructure;

namespace TalraRo.TableXplorer.Azure.Gen {
    internal class GenProperty {
        public EntityPropertyType Type { get; set; }
        public string GeneratorGuid { get; set; }
        public GeneratorParameters Parameters { get; set; }
        public string Name { get; set; }
    }
}
