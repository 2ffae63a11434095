using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace TalraRo.AzureXplorer
{
    /// <summary>
    /// Shown while a preview loads: the message and a button that cancels the load.
    /// </summary>
    internal class PreviewWait : UserControl
    {
        private readonly Label messageLabel = new Label { Dock = DockStyle.Top, TextAlign = ContentAlignment.MiddleCenter, Height = 32 };
        private readonly Button cancelButton = new Button { Text = "Cancel", Dock = DockStyle.Bottom };

        public PreviewWait()
        {
            Size = new Size(240, 64);
            Controls.Add(messageLabel);
            Controls.Add(cancelButton);
            cancelButton.Click += (sender, e) => Cancelled?.Invoke(this, EventArgs.Empty);
        }

        public event EventHandler Cancelled;

        public string Message
        {
            get { return messageLabel.Text; }
            set { messageLabel.Text = value; }
        }
    }

    /// <summary>
    /// Shown when a preview fails: the error's message.
    /// </summary>
    internal class PreviewError : UserControl
    {
        private readonly Label errorLabel = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, ForeColor = Color.Firebrick };
        private Exception error;

        public PreviewError()
        {
            Size = new Size(320, 64);
            Controls.Add(errorLabel);
        }

        public Exception Error
        {
            get { return error; }
            set
            {
                error = value;
                errorLabel.Text = value == null ? string.Empty : (value.InnerException ?? value).Message;
            }
        }
    }

    /// <summary>
    /// Previews a file as text.
    /// </summary>
    internal class TextPreviewUI : TextBox, IPreviewUI
    {
        public TextPreviewUI()
        {
            Multiline = true;
            ReadOnly = true;
            ScrollBars = ScrollBars.Both;
            WordWrap = false;
        }

        public string FilePath { get; private set; }

        void IPreviewUI.LoadAsync(string filePath, Action<Exception> errorCallback, Action successCallback)
        {
            FilePath = filePath;
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) => e.Result = File.ReadAllText(filePath);
            worker.RunWorkerCompleted += (sender, e) =>
            {
                if (e.Error != null)
                {
                    errorCallback(e.Error);
                    return;
                }
                Text = (string)e.Result;
                successCallback();
            };
            worker.RunWorkerAsync();
        }

        void IPreviewUI.Reset()
        {
            Text = string.Empty;
        }
    }

    /// <summary>
    /// Previews a file as an image, scaled to fit.
    /// </summary>
    internal class ImagePreviewUI : PictureBox, IPreviewUI
    {
        public ImagePreviewUI()
        {
            SizeMode = PictureBoxSizeMode.Zoom;
        }

        public string FilePath { get; private set; }

        void IPreviewUI.LoadAsync(string filePath, Action<Exception> errorCallback, Action successCallback)
        {
            FilePath = filePath;
            var worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                using (var stream = new MemoryStream(File.ReadAllBytes(filePath)))
                {
                    e.Result = new Bitmap(Image.FromStream(stream));
                }
            };
            worker.RunWorkerCompleted += (sender, e) =>
            {
                if (e.Error != null)
                {
                    errorCallback(e.Error);
                    return;
                }
                ((IPreviewUI)this).Reset();
                Image = (Image)e.Result;
                successCallback();
            };
            worker.RunWorkerAsync();
        }

        void IPreviewUI.Reset()
        {
            var image = Image;
            Image = null;
            if (image != null)
            {
                image.Dispose();
            }
        }
    }
}
