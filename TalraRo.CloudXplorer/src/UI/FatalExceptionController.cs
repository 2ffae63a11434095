/*
 * Keeps the fatal exception in a model and posts the user's feedback about it as form fields.
 * SendFeedbackAsync runs on a thread-pool task, adds the trace and message only when they are
 * non-empty, and then appends the runtime, OS and application versions.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.UI {
    internal class FatalExceptionController {
        public FatalExceptionModel Model { get; private set; }

        public FatalExceptionController(Exception e) {
            this.Model = new FatalExceptionModel {
                Exception = e
            };
        }

        /// <summary>
        /// The stack trace is sent as Base64 of its UTF-8 bytes and the message as plain text. The
        /// target comes from the ErrorReportUrl app setting, with a built-in address when that
        /// setting is missing, and an upload failure faults the returned task.
        /// </summary>
        public Task SendFeedbackAsync(FeedbackData feedback) {
            return Task.Run(async () => {
                var data = new NameValueCollection();
                if (!string.IsNullOrEmpty(feedback.StackTrace)) {
                    data.Add("stackTrace", Convert.ToBase64String(Encoding.UTF8.GetBytes(feedback.StackTrace)));
                }

                if (!string.IsNullOrEmpty(feedback.Message)) {
                    data.Add("message", feedback.Message);
                }

                data.Add("clrVersion", Environment.Version.ToString());
                data.Add("osVersion", Environment.OSVersion.ToString());
                data.Add("app", string.Format("TalraRo CloudXplorer v{0}", Assembly.GetExecutingAssembly().GetName().Version.ToString()));

                await new WebClient().UploadValuesTaskAsync(System.Configuration.ConfigurationManager.AppSettings["ErrorReportUrl"] ?? "http://talraro.com/contact", data);
            });
        }

        public class FeedbackData {
            public string StackTrace { get; set; }

            public string Message { get; set; }
        }
    }
}
