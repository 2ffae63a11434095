/*
 * Returns consecutive integers from zero, one per call, from a shared static counter.
 */
namespace TalraRo.AzureXplorer.Helpers {
    internal static class GlobalInstanceCounter {

        private static int InstanceCounter = 0;

        public static int GetNextInstance() {
            return InstanceCounter++;
        }
    }
}
