/*
 * A dialog for picking an optional start time and end time. Each can be no change, a number of
 * hours or days before now, or a fixed date. Each CheckedChanged handler unchecks the other
 * buttons in its group and enables only the inputs of the checked option. FromTime and ToTime turn
 * the choice into a display string and a function that yields the UTC instant, or return null for
 * no change.
 */
using System;
using System.Windows.Forms;

namespace TalraRo.AzureXplorer.UI
{
    internal partial class SelectTimeFrameForm : Form
    {
        public SelectTimeFrameForm()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Null means the start stays unchanged. Otherwise Item1 is the text to display and Item2
        /// yields the UTC time.
        /// </summary>
        public Tuple<string, Func<DateTime>> FromTime
        {
            get
            {
                if (fromNoChangeRadioButton.Checked)
                {
                    return null;
                }
                if (fromRelativeRadioButton.Checked)
                {
                    // SelectedIndex 0 means hours and any other index means days. The unit and
                    // amount are fixed when the property is read, and the instant is computed when
                    // the function is called. For example, calling it at 12:00 UTC with 3 hours
                    // gives 09:00 UTC.
                    var relativeFromHours = fromRelativeComboBox.SelectedIndex == 0;
                    var relativeFromValue = (int) fromRelativeNumericUpDown.Value;
                    return new Tuple<string, Func<DateTime>>(
                        string.Format(fromRelativeComboBox.SelectedIndex == 0 ? Resources.HoursAgo : Resources.DaysAgo,
                                      (int) fromRelativeNumericUpDown.Value),
                        () => relativeFromHours
                                  ? DateTime.UtcNow.AddHours(-relativeFromValue)
                                  : DateTime.UtcNow.AddDays(-relativeFromValue));
                }

                // Value.Date drops the time of day, so a date picked at 15:30 gives 00:00 on that
                // day. ToUniversalTime then treats that value as local time and shifts it by the
                // local offset.
                var absoluteFromTimeFrame = fromAbsoluteDateTimePicker.Value.Date;
                return new Tuple<string, Func<DateTime>>(absoluteFromTimeFrame.ToString(),
                                                         () => absoluteFromTimeFrame.ToUniversalTime());
            }
        }

        /// <summary>
        /// Has the same shape and rules as FromTime but reads the end-time controls: null for no
        /// change, otherwise display text and a function that gives UTC.
        /// </summary>
        public Tuple<string, Func<DateTime>> ToTime
        {
            get
            {
                if (toNoChangeRadioButton.Checked)
                {
                    return null;
                }
                if (toRelativeRadioButton.Checked)
                {
                    // The unit and amount are captured at read time and the instant is computed
                    // on each call, the same as in FromTime. Index 0 means hours and any other
                    // index means days.
                    var relativeToHours = toRelativeComboBox.SelectedIndex == 0;
                    var relativeToValue = (int) toRelativeNumericUpDown.Value;
                    return new Tuple<string, Func<DateTime>>(
                        string.Format(toRelativeComboBox.SelectedIndex == 0 ? Resources.HoursAgo : Resources.DaysAgo,
                                      (int) toRelativeNumericUpDown.Value),
                        () => relativeToHours
                                  ? DateTime.UtcNow.AddHours(-relativeToValue)
                                  : DateTime.UtcNow.AddDays(-relativeToValue));
                }

                // As with the start, the end is midnight at the beginning of the picked day,
                // converted from local time to UTC.
                var absoluteToTimeFrame = toAbsoluteDateTimePicker.Value.Date;
                return new Tuple<string, Func<DateTime>>(absoluteToTimeFrame.ToString(),
                                                         () => absoluteToTimeFrame.ToUniversalTime());
            }
        }

        /// <summary>
        /// Unchecking the other two keeps one choice in the group. Their own CheckedChanged
        /// handlers then run and disable their inputs.
        /// </summary>
        private void fromNoChangeRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (fromNoChangeRadioButton.Checked)
            {
                fromRelativeRadioButton.Checked = fromAbsoluteRadioButton.Checked = false;
            }
        }

        private void SelectTimeFrameForm_Load(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Runs on both check and uncheck, and enables the unit box, the amount and the label only
        /// while this option is checked.
        /// </summary>
        private void fromRelativeRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (fromRelativeRadioButton.Checked)
            {
                fromNoChangeRadioButton.Checked = fromAbsoluteRadioButton.Checked = false;
                // Selects hours when no unit has been chosen yet. Otherwise FromTime would see
                // index -1, and any index other than 0 counts as days.
                if (fromRelativeComboBox.SelectedIndex < 0)
                {
                    fromRelativeComboBox.SelectedIndex = 0;
                }
            }
            fromRelativeNumericUpDown.Enabled = fromRelativeComboBox.Enabled =
                                                fromRelativeDescLabel.Enabled = fromRelativeRadioButton.Checked;
        }

        /// <summary>
        /// Enables the date picker only while the fixed-date option is checked.
        /// </summary>
        private void fromAbsoluteRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (fromAbsoluteRadioButton.Checked)
            {
                fromNoChangeRadioButton.Checked = fromRelativeRadioButton.Checked = false;
            }
            fromAbsoluteDateTimePicker.Enabled = fromAbsoluteRadioButton.Checked;
        }

        /// <summary>
        /// Plays the same role as the start's no-change handler, for the end group.
        /// </summary>
        private void toNoChangeRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (toNoChangeRadioButton.Checked)
            {
                toRelativeRadioButton.Checked = toAbsoluteRadioButton.Checked = false;
            }
        }

        private void toRelativeRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (toRelativeRadioButton.Checked)
            {
                toNoChangeRadioButton.Checked = toAbsoluteRadioButton.Checked = false;
                // Defaults the end time's unit to hours, as for the start.
                if (toRelativeComboBox.SelectedIndex < 0)
                {
                    toRelativeComboBox.SelectedIndex = 0;
                }
            }
            toRelativeNumericUpDown.Enabled = toRelativeComboBox.Enabled =
                                              toRelativeDescLabel.Enabled = toRelativeRadioButton.Checked;
        }

        private void toAbsoluteRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (toAbsoluteRadioButton.Checked)
            {
                toNoChangeRadioButton.Checked = toRelativeRadioButton.Checked = false;
            }
            toAbsoluteDateTimePicker.Enabled = toAbsoluteRadioButton.Checked;
        }

        private void okButton_Click(object sender, EventArgs e)
        {
        }
    }
}
