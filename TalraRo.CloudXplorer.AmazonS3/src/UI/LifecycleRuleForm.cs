/*
 * Edits one S3 lifecycle rule in a dialog. The constructor wraps the bucket and the existing rule,
 * or null for a new one, in a LifecycleRuleController. Load copies that rule into the controls,
 * and OK builds a new S3LifecycleRule from the controls and stores it in Controller.Model.Rule.
 * Each of the three actions (Standard-IA transition, Glacier transition, expiration) has a check
 * box that enables its panel, plus a days/date radio pair that enables one input. OK is enabled
 * only while at least one action is checked.
 */
using TalraRo.CloudXplorer.AmazonS3.Infrastructure;
using TalraRo.CloudXplorer.Common;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace TalraRo.CloudXplorer.AmazonS3.UI
{
	internal class LifecycleRuleForm : Form
	{
		public LifecycleRuleForm(S3Bucket bucket, S3LifecycleRule rule)
		{
			InitializeComponent();
			FormHelper.Init(this);

			// Controller must be set before Load runs, because Load, the browse handler and the OK
			// handler all read Controller.Model.
			Controller = new LifecycleRuleController(bucket, rule);
		}

		public LifecycleRuleController Controller { get; private set; }

		/// <summary>
		/// Keeps a rule from being saved with no action: unchecking all three boxes disables OK,
		/// and checking any one of them enables it again.
		/// </summary>
		private void EnableOkButton()
		{
			okButton.Enabled = transitionStandardIaCheckBox.Checked
				|| transitionGlacierCheckBox.Checked
				|| expirationCheckBox.Checked;
		}

		private void LifecycleRuleForm_Load(object sender, EventArgs e)
		{
			// Pickers get today's date first, so any picker the rule does not fill shows today
			// rather than the designer default.
			expirationDatePicker.Value = DateTime.Now.Date;
			transitionGlacierDatePicker.Value = DateTime.Now.Date;
			transitionStandardIaDatePicker.Value = DateTime.Now.Date;

			var rule = Controller.Model.Rule;
			// A new rule starts with the Standard-IA transition checked so OK is enabled at once;
			// setting the check box also raises its CheckedChanged handler, which enables the
			// panel.
			if (rule == null)
			{
				transitionStandardIaCheckBox.Checked = true;
				EnableOkButton();
				return;
			}

			pathTextBox.Text = rule.Prefix;

			// If several transitions share a storage class, the later one overwrites the controls.
			// A transition with neither Days nor AbsoluteDate throws InvalidOperationException at
			// AbsoluteDate.Value.
			foreach (var transition in rule.Transitions)
			{
				if (transition.StorageClass == S3StorageClass.Glacier)
				{
					transitionGlacierCheckBox.Checked = true;

					// Clearing the days radio does not select its partner, so the else branch
					// checks the date radio explicitly.
					transitionGlacierDaysRadioButton.Checked = transition.Days.HasValue;

					if (transition.Days.HasValue)
					{
						// The Glacier days box accepts 1 to 99999, and a Value outside that range
						// throws ArgumentOutOfRangeException.
						transitionGlacierDaysNumericUpDown.Value = transition.Days.Value;
					}
					else
					{
						transitionGlacierDateRadioButton.Checked = true;
						transitionGlacierDatePicker.Value = transition.AbsoluteDate.Value;
					}
				}
				else if (transition.StorageClass == S3StorageClass.StandardInfrequentAccess)
				{
					transitionStandardIaCheckBox.Checked = true;

					transitionStandardIaDaysRadioButton.Checked = transition.Days.HasValue;

					// The days box has a minimum of 30, and setting a smaller Value would throw. A
					// stored 10 days therefore shows as 30, and is saved as 30 if OK is pressed.
					if (transition.Days.HasValue)
					{
						// Never below the required minimum days.
						transitionStandardIaDaysNumericUpDown.Value = Math.Max(30, transition.Days.Value);
					}
					else
					{
						transitionStandardIaDateRadioButton.Checked = true;
						transitionStandardIaDatePicker.Value = transition.AbsoluteDate.Value;
					}
				}

			}

			expirationCheckBox.Checked = rule.Expiration != null;

			if (rule.Expiration != null)
			{
				expirationDaysRadioButton.Checked = rule.Expiration.Days.HasValue;

				if (rule.Expiration.Days.HasValue)
				{
					expirationDaysNumericUpDown.Value = rule.Expiration.Days.Value;
				}
				else
				{
					expirationDateRadioButton.Checked = true;
					expirationDatePicker.Value = rule.Expiration.AbsoluteDate.Value;
				}
			}

			enableRuleCheckBox.Checked = rule.Enabled;

			EnableOkButton();
		}

		private void transitionGlacierCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			transitionGlacierPanel.Enabled = transitionGlacierCheckBox.Checked;
			EnableOkButton();
		}

		private void expirationCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			expirationPanel.Enabled = expirationCheckBox.Checked;
			EnableOkButton();
		}

		private void transitionGlacierDaysRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			transitionGlacierDaysNumericUpDown.Enabled = transitionGlacierDaysRadioButton.Checked;
		}

		private void transitionGlacierDateRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			transitionGlacierDatePicker.Enabled = transitionGlacierDateRadioButton.Checked;
		}

		private void expirationDaysRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			expirationDaysNumericUpDown.Enabled = expirationDaysRadioButton.Checked;
		}

		private void expirationDateRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			expirationDatePicker.Enabled = expirationDateRadioButton.Checked;
		}

		private void browseButton_Click(object sender, EventArgs e)
		{
			Cursor = Cursors.WaitCursor;

			try
			{
				using (var form = new BrowseFolderForm(Controller.Model.Bucket))
				{
					if (form.ShowDialog(this) == DialogResult.OK)
					{
						// Only a folder selection changes the path; any other target, or Cancel,
						// leaves the text box as it was.
						var folder = form.Controller.Model.Target as S3Folder;

						if (folder != null)
						{
							pathTextBox.Text = folder.Prefix;
						}
					}
				}
			}
			finally
			{
				Cursor = Cursors.Default;
			}
		}

		private void okButton_Click(object sender, EventArgs e)
		{
			var model = Controller.Model;

			// Editing keeps the existing rule Id; a new rule gets a GUID in the "N" format, 32 hex
			// digits with no hyphens.
			var rule = new S3LifecycleRule(model.Rule != null ? model.Rule.Id : Guid.NewGuid().ToString("N"))
			{
				Prefix = pathTextBox.Text.Trim()
			};

			// Only allow one transistion per storage class.
			if (transitionStandardIaCheckBox.Checked)
			{
				var transition = new S3LifecycleTransition();

				if (transitionStandardIaDaysRadioButton.Checked)
				{
					transition.Days = (int)transitionStandardIaDaysNumericUpDown.Value;
				}
				else
				{
					// SpecifyKind only relabels the picked calendar day as UTC, so the day is sent
					// unchanged rather than shifted by the local UTC offset.
					transition.AbsoluteDate = DateTime.SpecifyKind(transitionStandardIaDatePicker.Value.Date, DateTimeKind.Utc);
				}

				transition.StorageClass = S3StorageClass.StandardInfrequentAccess;
				rule.Transitions.Add(transition);
			}

			if (transitionGlacierCheckBox.Checked)
			{
				var transition = new S3LifecycleTransition();

				if (transitionGlacierDaysRadioButton.Checked)
				{
					transition.Days = (int)transitionGlacierDaysNumericUpDown.Value;
				}
				else
				{
					transition.AbsoluteDate = DateTime.SpecifyKind(transitionGlacierDatePicker.Value.Date, DateTimeKind.Utc);
				}

				transition.StorageClass = S3StorageClass.Glacier;
				rule.Transitions.Add(transition);
			}

			if (expirationCheckBox.Checked)
			{
				rule.Expiration = new S3LifecycleRuleExpiration();

				if (expirationDaysRadioButton.Checked)
				{
					rule.Expiration.Days = (int)expirationDaysNumericUpDown.Value;
				}
				else
				{
					// Unlike the transitions, the expiration date keeps the picker's DateTimeKind;
					// only its time of day is dropped.
					rule.Expiration.AbsoluteDate = expirationDatePicker.Value.Date;
				}
			}

			rule.Enabled = enableRuleCheckBox.Checked;
			// Replacing Model.Rule with a new object is how the caller receives the edit; the
			// original rule object is not modified here.
			model.Rule = rule;

			DialogResult = DialogResult.OK;
			Close();
		}

		private void transitionStandardIaCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			transitionStandardIaPanel.Enabled = transitionStandardIaCheckBox.Checked;
			EnableOkButton();
		}

		private void transitionStandardIaDaysRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			transitionStandardIaDaysNumericUpDown.Enabled = transitionStandardIaDaysRadioButton.Checked;
		}

		private void transitionStandardIaDateRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			transitionStandardIaDatePicker.Enabled = transitionStandardIaDateRadioButton.Checked;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Forms UI

		private IContainer components;
		private System.Windows.Forms.DateTimePicker transitionGlacierDatePicker;
		private System.Windows.Forms.TextBox pathTextBox;
		private System.Windows.Forms.CheckBox transitionGlacierCheckBox;
		private System.Windows.Forms.RadioButton transitionGlacierDaysRadioButton;
		private System.Windows.Forms.Panel transitionGlacierPanel;
		private System.Windows.Forms.NumericUpDown transitionGlacierDaysNumericUpDown;
		private System.Windows.Forms.RadioButton transitionGlacierDateRadioButton;
		private System.Windows.Forms.Panel expirationPanel;
		private System.Windows.Forms.RadioButton expirationDateRadioButton;
		private System.Windows.Forms.NumericUpDown expirationDaysNumericUpDown;
		private System.Windows.Forms.RadioButton expirationDaysRadioButton;
		private System.Windows.Forms.DateTimePicker expirationDatePicker;
		private System.Windows.Forms.CheckBox expirationCheckBox;
		private System.Windows.Forms.CheckBox enableRuleCheckBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Panel transitionStandardIaPanel;
		private System.Windows.Forms.RadioButton transitionStandardIaDateRadioButton;
		private System.Windows.Forms.NumericUpDown transitionStandardIaDaysNumericUpDown;
		private System.Windows.Forms.RadioButton transitionStandardIaDaysRadioButton;
		private System.Windows.Forms.DateTimePicker transitionStandardIaDatePicker;
		private System.Windows.Forms.CheckBox transitionStandardIaCheckBox;
		/// <summary>
		/// Designer layout: the Standard-IA days box allows 30 to 99999, the Glacier and expiration
		/// days boxes allow 1 to 99999, all days radios start checked, the rule starts enabled, and
		/// Enter and Esc map to OK and Cancel.
		/// </summary>
		private void InitializeComponent()
		{
            System.Windows.Forms.Label pathLabel;
            System.Windows.Forms.Button cancelButton;
            System.Windows.Forms.Button browseButton;
            System.Windows.Forms.Label transitionGlacierDescLabel;
            System.Windows.Forms.Label expirationDaysDescLabel;
            System.Windows.Forms.Label pathDescLabel;
            System.Windows.Forms.Label transitionStandardIaDescLabel;
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LifecycleRuleForm));
            this.transitionGlacierDatePicker = new System.Windows.Forms.DateTimePicker();
            this.pathTextBox = new System.Windows.Forms.TextBox();
            this.transitionGlacierCheckBox = new System.Windows.Forms.CheckBox();
            this.transitionGlacierDaysRadioButton = new System.Windows.Forms.RadioButton();
            this.transitionGlacierPanel = new System.Windows.Forms.Panel();
            this.transitionGlacierDateRadioButton = new System.Windows.Forms.RadioButton();
            this.transitionGlacierDaysNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.expirationPanel = new System.Windows.Forms.Panel();
            this.expirationDateRadioButton = new System.Windows.Forms.RadioButton();
            this.expirationDaysNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.expirationDaysRadioButton = new System.Windows.Forms.RadioButton();
            this.expirationDatePicker = new System.Windows.Forms.DateTimePicker();
            this.expirationCheckBox = new System.Windows.Forms.CheckBox();
            this.enableRuleCheckBox = new System.Windows.Forms.CheckBox();
            this.okButton = new System.Windows.Forms.Button();
            this.transitionStandardIaPanel = new System.Windows.Forms.Panel();
            this.transitionStandardIaDateRadioButton = new System.Windows.Forms.RadioButton();
            this.transitionStandardIaDaysNumericUpDown = new System.Windows.Forms.NumericUpDown();
            this.transitionStandardIaDaysRadioButton = new System.Windows.Forms.RadioButton();
            this.transitionStandardIaDatePicker = new System.Windows.Forms.DateTimePicker();
            this.transitionStandardIaCheckBox = new System.Windows.Forms.CheckBox();
            pathLabel = new System.Windows.Forms.Label();
            cancelButton = new System.Windows.Forms.Button();
            browseButton = new System.Windows.Forms.Button();
            transitionGlacierDescLabel = new System.Windows.Forms.Label();
            expirationDaysDescLabel = new System.Windows.Forms.Label();
            pathDescLabel = new System.Windows.Forms.Label();
            transitionStandardIaDescLabel = new System.Windows.Forms.Label();
            this.transitionGlacierPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.transitionGlacierDaysNumericUpDown)).BeginInit();
            this.expirationPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.expirationDaysNumericUpDown)).BeginInit();
            this.transitionStandardIaPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.transitionStandardIaDaysNumericUpDown)).BeginInit();
            this.SuspendLayout();
            // 
            // pathLabel
            // 
            resources.ApplyResources(pathLabel, "pathLabel");
            pathLabel.Name = "pathLabel";
            // 
            // cancelButton
            // 
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.UseVisualStyleBackColor = true;
            // 
            // browseButton
            // 
            resources.ApplyResources(browseButton, "browseButton");
            browseButton.Name = "browseButton";
            browseButton.UseVisualStyleBackColor = true;
            browseButton.Click += new System.EventHandler(this.browseButton_Click);
            // 
            // transitionGlacierDescLabel
            // 
            resources.ApplyResources(transitionGlacierDescLabel, "transitionGlacierDescLabel");
            transitionGlacierDescLabel.Name = "transitionGlacierDescLabel";
            // 
            // expirationDaysDescLabel
            // 
            resources.ApplyResources(expirationDaysDescLabel, "expirationDaysDescLabel");
            expirationDaysDescLabel.Name = "expirationDaysDescLabel";
            // 
            // pathDescLabel
            // 
            pathDescLabel.ForeColor = System.Drawing.SystemColors.ControlDarkDark;
            resources.ApplyResources(pathDescLabel, "pathDescLabel");
            pathDescLabel.Name = "pathDescLabel";
            // 
            // transitionStandardIaDescLabel
            // 
            resources.ApplyResources(transitionStandardIaDescLabel, "transitionStandardIaDescLabel");
            transitionStandardIaDescLabel.Name = "transitionStandardIaDescLabel";
            // 
            // transitionGlacierDatePicker
            // 
            resources.ApplyResources(this.transitionGlacierDatePicker, "transitionGlacierDatePicker");
            this.transitionGlacierDatePicker.Name = "transitionGlacierDatePicker";
            // 
            // pathTextBox
            // 
            resources.ApplyResources(this.pathTextBox, "pathTextBox");
            this.pathTextBox.Name = "pathTextBox";
            // 
            // transitionGlacierCheckBox
            // 
            resources.ApplyResources(this.transitionGlacierCheckBox, "transitionGlacierCheckBox");
            this.transitionGlacierCheckBox.Name = "transitionGlacierCheckBox";
            this.transitionGlacierCheckBox.UseVisualStyleBackColor = true;
            this.transitionGlacierCheckBox.CheckedChanged += new System.EventHandler(this.transitionGlacierCheckBox_CheckedChanged);
            // 
            // transitionGlacierDaysRadioButton
            // 
            resources.ApplyResources(this.transitionGlacierDaysRadioButton, "transitionGlacierDaysRadioButton");
            this.transitionGlacierDaysRadioButton.Checked = true;
            this.transitionGlacierDaysRadioButton.Name = "transitionGlacierDaysRadioButton";
            this.transitionGlacierDaysRadioButton.TabStop = true;
            this.transitionGlacierDaysRadioButton.UseVisualStyleBackColor = true;
            this.transitionGlacierDaysRadioButton.CheckedChanged += new System.EventHandler(this.transitionGlacierDaysRadioButton_CheckedChanged);
            // 
            // transitionGlacierPanel
            // 
            this.transitionGlacierPanel.Controls.Add(this.transitionGlacierDateRadioButton);
            this.transitionGlacierPanel.Controls.Add(transitionGlacierDescLabel);
            this.transitionGlacierPanel.Controls.Add(this.transitionGlacierDaysNumericUpDown);
            this.transitionGlacierPanel.Controls.Add(this.transitionGlacierDaysRadioButton);
            this.transitionGlacierPanel.Controls.Add(this.transitionGlacierDatePicker);
            resources.ApplyResources(this.transitionGlacierPanel, "transitionGlacierPanel");
            this.transitionGlacierPanel.Name = "transitionGlacierPanel";
            // 
            // transitionGlacierDateRadioButton
            // 
            resources.ApplyResources(this.transitionGlacierDateRadioButton, "transitionGlacierDateRadioButton");
            this.transitionGlacierDateRadioButton.Name = "transitionGlacierDateRadioButton";
            this.transitionGlacierDateRadioButton.UseVisualStyleBackColor = true;
            this.transitionGlacierDateRadioButton.CheckedChanged += new System.EventHandler(this.transitionGlacierDateRadioButton_CheckedChanged);
            // 
            // transitionGlacierDaysNumericUpDown
            // 
            resources.ApplyResources(this.transitionGlacierDaysNumericUpDown, "transitionGlacierDaysNumericUpDown");
            this.transitionGlacierDaysNumericUpDown.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.transitionGlacierDaysNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.transitionGlacierDaysNumericUpDown.Name = "transitionGlacierDaysNumericUpDown";
            this.transitionGlacierDaysNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // expirationPanel
            // 
            this.expirationPanel.Controls.Add(this.expirationDateRadioButton);
            this.expirationPanel.Controls.Add(expirationDaysDescLabel);
            this.expirationPanel.Controls.Add(this.expirationDaysNumericUpDown);
            this.expirationPanel.Controls.Add(this.expirationDaysRadioButton);
            this.expirationPanel.Controls.Add(this.expirationDatePicker);
            resources.ApplyResources(this.expirationPanel, "expirationPanel");
            this.expirationPanel.Name = "expirationPanel";
            // 
            // expirationDateRadioButton
            // 
            resources.ApplyResources(this.expirationDateRadioButton, "expirationDateRadioButton");
            this.expirationDateRadioButton.Name = "expirationDateRadioButton";
            this.expirationDateRadioButton.UseVisualStyleBackColor = true;
            this.expirationDateRadioButton.CheckedChanged += new System.EventHandler(this.expirationDateRadioButton_CheckedChanged);
            // 
            // expirationDaysNumericUpDown
            // 
            resources.ApplyResources(this.expirationDaysNumericUpDown, "expirationDaysNumericUpDown");
            this.expirationDaysNumericUpDown.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.expirationDaysNumericUpDown.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.expirationDaysNumericUpDown.Name = "expirationDaysNumericUpDown";
            this.expirationDaysNumericUpDown.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // expirationDaysRadioButton
            // 
            resources.ApplyResources(this.expirationDaysRadioButton, "expirationDaysRadioButton");
            this.expirationDaysRadioButton.Checked = true;
            this.expirationDaysRadioButton.Name = "expirationDaysRadioButton";
            this.expirationDaysRadioButton.TabStop = true;
            this.expirationDaysRadioButton.UseVisualStyleBackColor = true;
            this.expirationDaysRadioButton.CheckedChanged += new System.EventHandler(this.expirationDaysRadioButton_CheckedChanged);
            // 
            // expirationDatePicker
            // 
            resources.ApplyResources(this.expirationDatePicker, "expirationDatePicker");
            this.expirationDatePicker.Name = "expirationDatePicker";
            // 
            // expirationCheckBox
            // 
            resources.ApplyResources(this.expirationCheckBox, "expirationCheckBox");
            this.expirationCheckBox.Name = "expirationCheckBox";
            this.expirationCheckBox.UseVisualStyleBackColor = true;
            this.expirationCheckBox.CheckedChanged += new System.EventHandler(this.expirationCheckBox_CheckedChanged);
            // 
            // enableRuleCheckBox
            // 
            resources.ApplyResources(this.enableRuleCheckBox, "enableRuleCheckBox");
            this.enableRuleCheckBox.Checked = true;
            this.enableRuleCheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.enableRuleCheckBox.Name = "enableRuleCheckBox";
            this.enableRuleCheckBox.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // transitionStandardIaPanel
            // 
            this.transitionStandardIaPanel.Controls.Add(this.transitionStandardIaDateRadioButton);
            this.transitionStandardIaPanel.Controls.Add(transitionStandardIaDescLabel);
            this.transitionStandardIaPanel.Controls.Add(this.transitionStandardIaDaysNumericUpDown);
            this.transitionStandardIaPanel.Controls.Add(this.transitionStandardIaDaysRadioButton);
            this.transitionStandardIaPanel.Controls.Add(this.transitionStandardIaDatePicker);
            resources.ApplyResources(this.transitionStandardIaPanel, "transitionStandardIaPanel");
            this.transitionStandardIaPanel.Name = "transitionStandardIaPanel";
            // 
            // transitionStandardIaDateRadioButton
            // 
            resources.ApplyResources(this.transitionStandardIaDateRadioButton, "transitionStandardIaDateRadioButton");
            this.transitionStandardIaDateRadioButton.Name = "transitionStandardIaDateRadioButton";
            this.transitionStandardIaDateRadioButton.UseVisualStyleBackColor = true;
            this.transitionStandardIaDateRadioButton.CheckedChanged += new System.EventHandler(this.transitionStandardIaDateRadioButton_CheckedChanged);
            // 
            // transitionStandardIaDaysNumericUpDown
            // 
            resources.ApplyResources(this.transitionStandardIaDaysNumericUpDown, "transitionStandardIaDaysNumericUpDown");
            this.transitionStandardIaDaysNumericUpDown.Maximum = new decimal(new int[] {
            99999,
            0,
            0,
            0});
            this.transitionStandardIaDaysNumericUpDown.Minimum = new decimal(new int[] {
            30,
            0,
            0,
            0});
            this.transitionStandardIaDaysNumericUpDown.Name = "transitionStandardIaDaysNumericUpDown";
            this.transitionStandardIaDaysNumericUpDown.Value = new decimal(new int[] {
            30,
            0,
            0,
            0});
            // 
            // transitionStandardIaDaysRadioButton
            // 
            resources.ApplyResources(this.transitionStandardIaDaysRadioButton, "transitionStandardIaDaysRadioButton");
            this.transitionStandardIaDaysRadioButton.Checked = true;
            this.transitionStandardIaDaysRadioButton.Name = "transitionStandardIaDaysRadioButton";
            this.transitionStandardIaDaysRadioButton.TabStop = true;
            this.transitionStandardIaDaysRadioButton.UseVisualStyleBackColor = true;
            this.transitionStandardIaDaysRadioButton.CheckedChanged += new System.EventHandler(this.transitionStandardIaDaysRadioButton_CheckedChanged);
            // 
            // transitionStandardIaDatePicker
            // 
            resources.ApplyResources(this.transitionStandardIaDatePicker, "transitionStandardIaDatePicker");
            this.transitionStandardIaDatePicker.Name = "transitionStandardIaDatePicker";
            // 
            // transitionStandardIaCheckBox
            // 
            resources.ApplyResources(this.transitionStandardIaCheckBox, "transitionStandardIaCheckBox");
            this.transitionStandardIaCheckBox.Name = "transitionStandardIaCheckBox";
            this.transitionStandardIaCheckBox.UseVisualStyleBackColor = true;
            this.transitionStandardIaCheckBox.CheckedChanged += new System.EventHandler(this.transitionStandardIaCheckBox_CheckedChanged);
            // 
            // LifecycleRuleForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = cancelButton;
            this.Controls.Add(this.transitionStandardIaPanel);
            this.Controls.Add(this.transitionStandardIaCheckBox);
            this.Controls.Add(pathDescLabel);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.enableRuleCheckBox);
            this.Controls.Add(this.expirationPanel);
            this.Controls.Add(this.expirationCheckBox);
            this.Controls.Add(this.transitionGlacierPanel);
            this.Controls.Add(this.transitionGlacierCheckBox);
            this.Controls.Add(browseButton);
            this.Controls.Add(this.pathTextBox);
            this.Controls.Add(cancelButton);
            this.Controls.Add(pathLabel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LifecycleRuleForm";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.LifecycleRuleForm_Load);
            this.transitionGlacierPanel.ResumeLayout(false);
            this.transitionGlacierPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.transitionGlacierDaysNumericUpDown)).EndInit();
            this.expirationPanel.ResumeLayout(false);
            this.expirationPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.expirationDaysNumericUpDown)).EndInit();
            this.transitionStandardIaPanel.ResumeLayout(false);
            this.transitionStandardIaPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.transitionStandardIaDaysNumericUpDown)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
