/*
 * The first-run screen. It says in a few lines what Reminder Forwarding does and that it may be
 * tried free for 15 days. Register marks the user as registered by storing "9" under the "UR"
 * preference and closes with DialogResult.OK; Cancel closes without storing anything, so "UR"
 * keeps whatever value it had.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ReminderForwarding
{
	public class Welcome : System.Windows.Forms.Form
	{
		private System.Windows.Forms.LabelWithDivider labelWithDivider1;
		private System.Windows.Forms.Label lblIntro;
		private System.Windows.Forms.LabelWithDivider labelWithDivider2;
		private System.Windows.Forms.Button btnRegister;
		private System.Windows.Forms.Button btnCancel;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public Welcome()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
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
			this.lblIntro = new System.Windows.Forms.Label();
			this.labelWithDivider2 = new System.Windows.Forms.LabelWithDivider();
			this.btnRegister = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelWithDivider1
			// 
			this.labelWithDivider1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.labelWithDivider1.Location = new System.Drawing.Point(8, 8);
			this.labelWithDivider1.Name = "labelWithDivider1";
			this.labelWithDivider1.Size = new System.Drawing.Size(392, 16);
			this.labelWithDivider1.TabIndex = 0;
			this.labelWithDivider1.Text = "Welcome to Reminder Forwarding";
			// 
			// lblIntro
			// 
			this.lblIntro.Location = new System.Drawing.Point(8, 32);
			this.lblIntro.Name = "lblIntro";
			this.lblIntro.Size = new System.Drawing.Size(392, 96);
			this.lblIntro.TabIndex = 1;
			this.lblIntro.Text = "Reminder Forwarding forwards the Outlook reminders you leave unanswered, a daily list of your " +
				"appointments and your new mail to your phone or e-mail address." + Environment.NewLine + Environment.NewLine +
				"You may use it free for a 15-day trial. Press Register to begin.";
			// 
			// labelWithDivider2
			// 
			this.labelWithDivider2.Location = new System.Drawing.Point(0, 136);
			this.labelWithDivider2.Name = "labelWithDivider2";
			this.labelWithDivider2.Size = new System.Drawing.Size(410, 8);
			this.labelWithDivider2.TabIndex = 2;
			this.labelWithDivider2.Text = "";
			// 
			// btnRegister
			// 
			this.btnRegister.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(244)), ((System.Byte)(245)), ((System.Byte)(253)));
			this.btnRegister.Location = new System.Drawing.Point(240, 152);
			this.btnRegister.Name = "btnRegister";
			this.btnRegister.Size = new System.Drawing.Size(75, 23);
			this.btnRegister.TabIndex = 3;
			this.btnRegister.Text = "&Register";
			this.btnRegister.Click += new System.EventHandler(this.btnRegister_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(244)), ((System.Byte)(245)), ((System.Byte)(253)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(320, 152);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 4;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// Welcome
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(410, 184);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnRegister);
			this.Controls.Add(this.labelWithDivider2);
			this.Controls.Add(this.lblIntro);
			this.Controls.Add(this.labelWithDivider1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "Welcome";
			this.ShowInTaskbar = false;
			this.Text = "Welcome to Reminder Forwarding";
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// "9" is the only "UR" value that Connect treats as registered.
		/// </summary>
		private void btnRegister_Click(object sender, System.EventArgs e)
		{
			SettingsUtil.setUserPreference("UR", "9");
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		/// <summary>
		/// Also runs on Esc, as the form's CancelButton; nothing is stored.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}
	}
}
