/*
 * Posts user feedback as form fields to a feedback endpoint. SendFeedbackAsync builds a name/value
 * collection from a FeedbackData, adds CLR, OS and assembly version fields, and uploads it with
 * WebClient inside a thread-pool task. Upload failures reach the awaiting caller as exceptions.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Reflection;
using System.Threading.Tasks;

namespace TalraRo.CloudXplorer.UI
{
    class FeedbackController
    {
        public async Task SendFeedbackAsync(FeedbackData feedback)
        {
            await Task.Run(async () =>
                {
                    var values = new NameValueCollection();
                    // A null or empty email or message is left out entirely rather than sent as an
                    // empty field.
                    if (!string.IsNullOrEmpty(feedback.Email))
                    {
                        values.Add("email", feedback.Email);
                    }
                    if (!string.IsNullOrEmpty(feedback.Message))
                    {
                        values.Add("message", feedback.Message);
                    }
                    values.Add("clrVersion", Environment.Version.ToString());
                    values.Add("osVersion", Environment.OSVersion.ToString());
                    values.Add("app", string.Format("TalraRo CloudXplorer v{0}", Assembly.GetExecutingAssembly().GetName().Version.ToString()));

                    using (var client = new WebClient())
                    {
                        // The target comes from the FeedbackUrl app setting, falling back to a
                        // fixed default address when that key is absent.
                        await client.UploadValuesTaskAsync(System.Configuration.ConfigurationManager.AppSettings["FeedbackUrl"] ?? "http://feedback.example/contact", values);
                    }
                });
        }

        public class FeedbackData
        {
            public string Email { get; set; }
            public string Message { get; set; }
        }
    }
}
