/*
 * Holds a property name with the GUID and parameters of the generator chosen for it.
 */
namespace TalraRo.TableXplorer.SimpleDB.Gen
{
    class GenProperty
    {
        public string GeneratorGuid { get; set; }
        public GeneratorParameters Parameters { get; set; }
        public string Name { get; set; }
    }
}
