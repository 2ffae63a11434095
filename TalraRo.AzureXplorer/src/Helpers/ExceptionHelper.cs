namespace TalraRo.AzureXplorer.Helpers
{
    internal static class ExceptionHelper
    {
        /// <summary>
        /// Determines whether the specified exception is critical and should stop the program execution.
        /// </summary>
        public static bool IsExceptionCritical(this System.Exception e)
        {
            return e is System.Threading.ThreadAbortException
                    || e is System.StackOverflowException
                    || e is System.OutOfMemoryException
                    || e is System.AccessViolationException;
        }
    }
}
