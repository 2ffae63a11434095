/*
 * Carries the exception that the fatal-error dialog shows and reports.
 */
using System;

namespace TalraRo.CloudXplorer.UI {
    internal class FatalExceptionModel {
        public Exception Exception { get; set; }
    }
}
