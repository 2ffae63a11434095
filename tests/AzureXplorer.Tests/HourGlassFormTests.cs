using System;
using System.Windows.Forms;
using TalraRo.AzureXplorer.Common.UI;
using Xunit;

namespace AzureXplorer.Tests
{
    /// <summary>
    /// The progress dialog that export, import, data generation and deletes run their work in
    /// (needs a display: run under xvfb-run).
    /// </summary>
    public class HourGlassFormTests
    {
        [Fact]
        public void RunModal_EndsWithOkAndTheResult_OrAbortAndTheError()
        {
            using (var form = new HourGlassForm { WorkCallback = (worker, e) => { worker.ReportProgress(50, "half"); e.Result = 42; } })
            {
                Assert.Equal(DialogResult.OK, form.RunModal(false));
                Assert.Equal(42, form.Result);
            }

            var failure = new InvalidOperationException("lost");
            using (var form = new HourGlassForm { WorkCallback = (worker, e) => { throw failure; } })
            {
                Assert.Equal(DialogResult.Abort, form.RunModal(true));
                Assert.Same(failure, form.Error);
            }
        }
    }
}
