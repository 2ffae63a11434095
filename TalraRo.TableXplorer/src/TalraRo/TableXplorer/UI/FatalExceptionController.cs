/*
 * Holds the exception shown by a fatal-error screen and sends user feedback about it. SendFeedback
 * posts the report as form fields to FeedbackUrl on a background task. It then calls the callback
 * through the synchronization context that was current at call time, so it must be started from a
 * thread that has one, such as the UI thread.
 */
using System;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading.Tasks;

namespace TalraRo.TableXplorer.UI
{
    internal class FatalExceptionController
    {
        public FatalExceptionModel Model { get; private set; }

        /// <summary>
        /// The contact address; the FeedbackUrl setting of the program's .config points it elsewhere.
        /// </summary>
        public static string FeedbackUrl
        {
            get { return System.Configuration.ConfigurationManager.AppSettings["FeedbackUrl"] ?? "http://talraro.com/contact"; }
        }
 
        public FatalExceptionController(Exception e)
        {
            Model = new FatalExceptionModel
            {
                Exception = e,
            };            
        }

        public void SendFeedback(FeedbackData feedback, Action<Exception> callback)
        {
            Task.Factory.StartNew(() =>
            {
                var data = new NameValueCollection();
                if (!String.IsNullOrEmpty(feedback.StackTrace))
                {
                    // The stack trace is sent as Base64 of its UTF-8 bytes and the message as
                    // plain text, and either one is left out when empty.
                    data.Add("stackTrace",
                             Convert.ToBase64String(Encoding.UTF8.GetBytes(feedback.StackTrace)));
                }
                if (!String.IsNullOrEmpty(feedback.Message))
                {
                    data.Add("message", feedback.Message);
                }
                // Runtime, OS and assembly versions are sent every time, even when both text
                // fields are empty.
                data.Add("clrVersion", Environment.Version.ToString());
                data.Add("osVersion", Environment.OSVersion.ToString());
                data.Add("app", String.Format("TalraRo TableXplorer v{0}",
                    Assembly.GetExecutingAssembly().GetName().Version.ToString()));

                using (var client = new WebClient())
                {
                    // A failure here, such as a network error, faults the task. The continuation
                    // passes callback its AggregateException, or null on success.
                    client.UploadValues(FeedbackUrl, data);
                }
            }).ContinueWith(e => callback(e.Exception), TaskScheduler.FromCurrentSynchronizationContext());
        }

        /// <summary>
        /// Holds the text the user chose to send, and either property may be null or empty.
        /// </summary>
        public class FeedbackData
        {
            public string StackTrace { get; set; }
            public string Message { get; set; }
        }
    }
}
