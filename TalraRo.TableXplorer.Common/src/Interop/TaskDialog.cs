using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;

namespace TalraRo.TableXplorer.Common.Interop
{
    /// <summary>
    /// The result of a task dialog: the standard button pressed, or Close/Cancel when it was
    /// dismissed.
    /// </summary>
    public enum TaskDialogResult
    {
        None = 0,
        Ok = 1,
        Yes = 2,
        No = 4,
        Cancel = 8,
        Retry = 16,
        Close = 32
    }

    /// <summary>
    /// A named button of a task dialog (command link or radio button).
    /// </summary>
    public abstract class TaskDialogButtonBase
    {
        protected TaskDialogButtonBase(string name, string text)
        {
            Name = name;
            Text = text;
        }

        public string Name { get; private set; }

        public string Text { get; set; }

        public event EventHandler Click;

        internal void RaiseClick()
        {
            var handler = Click;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    public class TaskDialogCommandLink : TaskDialogButtonBase
    {
        public TaskDialogCommandLink(string name, string text, string instruction)
            : base(name, text)
        {
            Instruction = instruction;
        }

        public string Instruction { get; set; }
    }

    /// <summary>
    /// A task dialog drawn as a WinForms dialog: caption, instruction, text, icon, command links
    /// and the standard buttons.
    /// </summary>
    public class TaskDialog : IDisposable
    {
        private Form m_form;
        private TaskDialogResult m_result;

        public TaskDialog()
        {
            Controls = new Collection<TaskDialogButtonBase>();
        }

        public string Caption { get; set; }
        public string InstructionText { get; set; }
        public string Text { get; set; }
        public TaskDialogStandardIcon Icon { get; set; }
        public TaskDialogStandardButton StandardButtons { get; set; }
        public bool Cancelable { get; set; }
        public TaskDialogExpandedDetailsLocation ExpansionMode { get; set; }
        public Collection<TaskDialogButtonBase> Controls { get; private set; }

        public TaskDialogResult Show()
        {
            return Show(null);
        }

        public TaskDialogResult Show(IWin32Window owner)
        {
            m_result = Cancelable ? TaskDialogResult.Cancel : TaskDialogResult.Close;
            using (m_form = CreateForm())
            {
                if (owner != null)
                {
                    m_form.ShowDialog(owner);
                }
                else
                {
                    m_form.ShowDialog();
                }
            }
            m_form = null;
            return m_result;
        }

        public void Close(TaskDialogResult result)
        {
            m_result = result;
            if (m_form != null)
            {
                m_form.Close();
            }
        }

        public void Dispose()
        {
            if (m_form != null)
            {
                m_form.Dispose();
            }
        }

        private Form CreateForm()
        {
            var form = new Form
            {
                Text = Caption ?? string.Empty,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                StartPosition = FormStartPosition.CenterParent,
                MinimizeBox = false,
                MaximizeBox = false,
                ShowInTaskbar = false,
                ControlBox = Cancelable,
                AutoSize = true,
                AutoSizeMode = AutoSizeMode.GrowAndShrink,
                Padding = new Padding(10)
            };
            var panel = new FlowLayoutPanel { FlowDirection = FlowDirection.TopDown, AutoSize = true, Dock = DockStyle.Fill, WrapContents = false };
            var icon = GetIcon();
            if (icon != null)
            {
                panel.Controls.Add(new PictureBox { Image = icon.ToBitmap(), Size = icon.Size });
            }
            if (!string.IsNullOrEmpty(InstructionText))
            {
                panel.Controls.Add(new Label { Text = InstructionText, AutoSize = true, MaximumSize = new Size(440, 0), Font = new Font(form.Font.FontFamily, form.Font.Size * 1.2f, FontStyle.Bold) });
            }
            if (!string.IsNullOrEmpty(Text))
            {
                panel.Controls.Add(new Label { Text = Text, AutoSize = true, MaximumSize = new Size(440, 0), Margin = new Padding(3, 6, 3, 12) });
            }
            foreach (var control in Controls)
            {
                var button = new Button { Text = control.Text, AutoSize = true, MinimumSize = new Size(440, 0), TextAlign = ContentAlignment.MiddleLeft };
                var link = control;
                button.Click += (sender, e) =>
                {
                    link.RaiseClick();
                };
                panel.Controls.Add(button);
            }
            var buttons = new FlowLayoutPanel { FlowDirection = FlowDirection.RightToLeft, AutoSize = true, Anchor = AnchorStyles.Right };
            AddStandardButton(form, buttons, TaskDialogStandardButton.Close, TaskDialogResult.Close, "Close");
            AddStandardButton(form, buttons, TaskDialogStandardButton.Cancel, TaskDialogResult.Cancel, "Cancel");
            AddStandardButton(form, buttons, TaskDialogStandardButton.Retry, TaskDialogResult.Retry, "Retry");
            AddStandardButton(form, buttons, TaskDialogStandardButton.No, TaskDialogResult.No, "No");
            AddStandardButton(form, buttons, TaskDialogStandardButton.Yes, TaskDialogResult.Yes, "Yes");
            AddStandardButton(form, buttons, TaskDialogStandardButton.Ok, TaskDialogResult.Ok, "OK");
            panel.Controls.Add(buttons);
            form.Controls.Add(panel);
            return form;
        }

        private void AddStandardButton(Form form, FlowLayoutPanel buttons, TaskDialogStandardButton flag, TaskDialogResult result, string text)
        {
            if ((StandardButtons & flag) == 0)
            {
                return;
            }
            var button = new Button { Text = text, Name = text + "Button" };
            button.Click += (sender, e) => Close(result);
            buttons.Controls.Add(button);
            // The first added (rightmost) Cancel/Close answers Escape; OK or Yes answers Enter.
            if (result == TaskDialogResult.Cancel || result == TaskDialogResult.Close)
            {
                form.CancelButton = form.CancelButton ?? button;
            }
            else
            {
                form.AcceptButton = button;
            }
        }

        private Icon GetIcon()
        {
            switch (Icon)
            {
                case TaskDialogStandardIcon.Error: return SystemIcons.Error;
                case TaskDialogStandardIcon.Warning: return SystemIcons.Warning;
                case TaskDialogStandardIcon.Information: return SystemIcons.Information;
                case TaskDialogStandardIcon.Question: return SystemIcons.Question;
                case TaskDialogStandardIcon.Shield: return SystemIcons.Shield;
                default: return null;
            }
        }
    }
}
