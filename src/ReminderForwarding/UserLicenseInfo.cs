/*
 * Shows the copy's licence state: licensed, trial expired, or the trial days left. While the copy
 * is not licensed an Activate button runs the eSellerate purchase; only a Purchase() result of 0
 * marks the shared AppMode licensed and not expired and stores "F" under the "AM" app-mode key,
 * which Connect reads as the full version. Any other result changes nothing. This form is the only
 * place that writes "F".
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ReminderForwarding
{
	public class UserLicenseInfo : System.Windows.Forms.Form
	{
		private System.Windows.Forms.LabelWithDivider labelWithDivider1;
		private System.Windows.Forms.Label lblStatus;
		private System.Windows.Forms.LabelWithDivider labelWithDivider2;
		private System.Windows.Forms.Button btnActivate;
		private System.Windows.Forms.Button btnClose;
		/// <summary>
		/// Connect's instance; a successful purchase sets Licensed and clears Expired on it.
		/// </summary>
		private AppMode m_appMode;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public UserLicenseInfo(ref AppMode appMode)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_appMode = appMode;
			ShowStatus();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelWithDivider1 = new System.Windows.Forms.LabelWithDivider();
			this.lblStatus = new System.Windows.Forms.Label();
			this.labelWithDivider2 = new System.Windows.Forms.LabelWithDivider();
			this.btnActivate = new System.Windows.Forms.Button();
			this.btnClose = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelWithDivider1
			// 
			this.labelWithDivider1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelWithDivider1.Location = new System.Drawing.Point(8, 8);
			this.labelWithDivider1.Name = "labelWithDivider1";
			this.labelWithDivider1.Size = new System.Drawing.Size(392, 16);
			this.labelWithDivider1.TabIndex = 0;
			this.labelWithDivider1.Text = "License Information";
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new System.Drawing.Point(8, 32);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(392, 40);
			this.lblStatus.TabIndex = 1;
			this.lblStatus.Text = "";
			// 
			// labelWithDivider2
			// 
			this.labelWithDivider2.Location = new System.Drawing.Point(0, 80);
			this.labelWithDivider2.Name = "labelWithDivider2";
			this.labelWithDivider2.Size = new System.Drawing.Size(410, 8);
			this.labelWithDivider2.TabIndex = 2;
			this.labelWithDivider2.Text = "";
			// 
			// btnActivate
			// 
			this.btnActivate.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(244)), ((System.Byte)(245)), ((System.Byte)(253)));
			this.btnActivate.Location = new System.Drawing.Point(240, 96);
			this.btnActivate.Name = "btnActivate";
			this.btnActivate.Size = new System.Drawing.Size(75, 23);
			this.btnActivate.TabIndex = 3;
			this.btnActivate.Text = "&Activate";
			this.btnActivate.Click += new System.EventHandler(this.btnActivate_Click);
			// 
			// btnClose
			// 
			this.btnClose.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(244)), ((System.Byte)(245)), ((System.Byte)(253)));
			this.btnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnClose.Location = new System.Drawing.Point(320, 96);
			this.btnClose.Name = "btnClose";
			this.btnClose.Size = new System.Drawing.Size(75, 23);
			this.btnClose.TabIndex = 4;
			this.btnClose.Text = "&Close";
			this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
			// 
			// UserLicenseInfo
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnClose;
			this.ClientSize = new System.Drawing.Size(410, 128);
			this.Controls.Add(this.btnClose);
			this.Controls.Add(this.btnActivate);
			this.Controls.Add(this.labelWithDivider2);
			this.Controls.Add(this.lblStatus);
			this.Controls.Add(this.labelWithDivider1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "UserLicenseInfo";
			this.ShowInTaskbar = false;
			this.Text = "Reminder Forwarding License";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Writes the licence state into lblStatus and offers Activate only while not licensed.
		/// </summary>
		private void ShowStatus()
		{
			if(m_appMode.Licensed)
				lblStatus.Text = "This copy of Reminder Forwarding is licensed.";
			else if(m_appMode.Expired)
				lblStatus.Text = "Your free trial of Reminder Forwarding has expired.";
			else
				lblStatus.Text = "You have " + m_appMode.TrialDaysLeft + " day(s) left in your free trial.";

			btnActivate.Visible = !m_appMode.Licensed;
			btnActivate.Enabled = !m_appMode.Licensed;
		}

		/// <summary>
		/// Only a Purchase() return of 0 counts as paid; any other return leaves the AppMode and
		/// the stored keys as they were.
		/// </summary>
		private void btnActivate_Click(object sender, System.EventArgs e)
		{
			ESELLERATECONTROL350Lib.Esell objPurchaseCtl = new ESELLERATECONTROL350Lib.Esell();
			if(objPurchaseCtl.Purchase() == 0)
			{
				m_appMode.Licensed = true;
				m_appMode.Expired = false;
				SettingsUtil.SetAppModeKey("AM", "F");
				MessageBox.Show("Your activation was successful!" + Environment.NewLine + "Please close and re-open Outlook to start using Reminder Forwarding again.");
				ShowStatus();
			}
		}

		private void btnClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
