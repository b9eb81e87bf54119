/*
 * Lets the user edit the three filter rule sets used for forwarding: sender addresses, subject
 * words and body words, each with an on/off check box and a list. On Load the form copies the
 * stored ForwardingOptions into the controls. The Add and Remove buttons change only the lists on
 * screen, and nothing is stored until Save. Save writes the controls back through a new
 * ForwardingOptions, but only while the trial has not expired. After expiry it first offers a
 * purchase and saves only if the purchase succeeds.
 */
#define DEBUG

using System;
using System.Drawing;
using System.Windows.Forms;

using System.ComponentModel;
namespace ReminderForwarding
{
	public class CustomForwardingRules : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox pictureBox8;
		private System.Windows.Forms.LabelWithDivider labelWithDivider8;
		private System.Windows.Forms.ListBox lstEmailAddress;
		private System.Windows.Forms.TextBox txtEmailAddress;
		private System.Windows.Forms.Button cmdAddEmailAddress;
		private System.Windows.Forms.Button cmdRemoveEmailAddress;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckBox cbSubjectWordsFilterEnabled;
		private System.Windows.Forms.LabelWithDivider labelWithDivider1;
		private System.Windows.Forms.Button cmdRemoveSubjectWord;
		private System.Windows.Forms.Button cmdAddSubjectWord;
		private System.Windows.Forms.TextBox txtSubjectWord;
		private System.Windows.Forms.ListBox lstSubject;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Button cmdRemoveBodyWord;
		private System.Windows.Forms.Button cmdAddBodyWord;
		private System.Windows.Forms.TextBox txtBodyWord;
		private System.Windows.Forms.ListBox lstBody;
		private System.Windows.Forms.CheckBox cbBodyWordsFilteredEnabled;
		private System.Windows.Forms.LabelWithDivider labelWithDivider2;
		private System.Windows.Forms.LabelWithDivider labelWithDivider3;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.Button cmdSave;
		private System.Windows.Forms.CheckBox cbSendAddressFilterEnabled;
		private const string EMAIL_FORWARDING_FEATURE = "EmailForwarding";
		/// <summary>
		/// Trial and licence state read by Save; on a successful purchase Save sets Licensed and
		/// clears Expired on it.
		/// </summary>
		private AppMode m_appMode;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The controls are built here, but the lists stay empty until the Load event fills them
		/// from the stored settings.
		/// </summary>
		public CustomForwardingRules(ref AppMode appMode)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			m_appMode = appMode;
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CustomForwardingRules));
			this.pictureBox8 = new System.Windows.Forms.PictureBox();
			this.labelWithDivider8 = new System.Windows.Forms.LabelWithDivider();
			this.lstEmailAddress = new System.Windows.Forms.ListBox();
			this.txtEmailAddress = new System.Windows.Forms.TextBox();
			this.cmdAddEmailAddress = new System.Windows.Forms.Button();
			this.cmdRemoveEmailAddress = new System.Windows.Forms.Button();
			this.cbSendAddressFilterEnabled = new System.Windows.Forms.CheckBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cbSubjectWordsFilterEnabled = new System.Windows.Forms.CheckBox();
			this.labelWithDivider1 = new System.Windows.Forms.LabelWithDivider();
			this.cmdRemoveSubjectWord = new System.Windows.Forms.Button();
			this.cmdAddSubjectWord = new System.Windows.Forms.Button();
			this.txtSubjectWord = new System.Windows.Forms.TextBox();
			this.lstSubject = new System.Windows.Forms.ListBox();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.cmdRemoveBodyWord = new System.Windows.Forms.Button();
			this.cmdAddBodyWord = new System.Windows.Forms.Button();
			this.txtBodyWord = new System.Windows.Forms.TextBox();
			this.lstBody = new System.Windows.Forms.ListBox();
			this.cbBodyWordsFilteredEnabled = new System.Windows.Forms.CheckBox();
			this.labelWithDivider2 = new System.Windows.Forms.LabelWithDivider();
			this.labelWithDivider3 = new System.Windows.Forms.LabelWithDivider();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.cmdSave = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// pictureBox8
			// 
			this.pictureBox8.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox8.Image")));
			this.pictureBox8.Location = new System.Drawing.Point(8, 64);
			this.pictureBox8.Name = "pictureBox8";
			this.pictureBox8.Size = new System.Drawing.Size(40, 32);
			this.pictureBox8.TabIndex = 31;
			this.pictureBox8.TabStop = false;
			// 
			// labelWithDivider8
			// 
			this.labelWithDivider8.Location = new System.Drawing.Point(32, 40);
			this.labelWithDivider8.Name = "labelWithDivider8";
			this.labelWithDivider8.Size = new System.Drawing.Size(432, 16);
			this.labelWithDivider8.TabIndex = 30;
			this.labelWithDivider8.Text = "from the following sender\'s email address";
			// 
			// lstEmailAddress
			// 
			this.lstEmailAddress.Location = new System.Drawing.Point(64, 96);
			this.lstEmailAddress.Name = "lstEmailAddress";
			this.lstEmailAddress.Size = new System.Drawing.Size(240, 56);
			this.lstEmailAddress.TabIndex = 33;
			// 
			// txtEmailAddress
			// 
			this.txtEmailAddress.Location = new System.Drawing.Point(64, 64);
			this.txtEmailAddress.Name = "txtEmailAddress";
			this.txtEmailAddress.Size = new System.Drawing.Size(240, 20);
			this.txtEmailAddress.TabIndex = 34;
			this.txtEmailAddress.Text = "";
			// 
			// cmdAddEmailAddress
			// 
			this.cmdAddEmailAddress.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(244)), ((System.Byte)(245)), ((System.Byte)(253)));
			this.cmdAddEmailAddress.Location = new System.Drawing.Point(312, 64);
			this.cmdAddEmailAddress.Name = "cmdAddEmailAddress";
			this.cmdAddEmailAddress.Size = new System.Drawing.Size(80, 24);
			this.cmdAddEmailAddress.TabIndex = 35;
			this.cmdAddEmailAddress.Text = "&Add";
			this.cmdAddEmailAddress.Click += new System.EventHandler(this.cmdAddEmailAddress_Click);
			// 
			// cmdRemoveEmailAddress
			// 
			this.cmdRemoveEmailAddress.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(244)), ((System.Byte)(245)), ((System.Byte)(253)));
			this.cmdRemoveEmailAddress.Location = new System.Drawing.Point(312, 96);
			this.cmdRemoveEmailAddress.Name = "cmdRemoveEmailAddress";
			this.cmdRemoveEmailAddress.Size = new System.Drawing.Size(80, 24);
			this.cmdRemoveEmailAddress.TabIndex = 36;
			this.cmdRemoveEmailAddress.Text = "&Remove";
			this.cmdRemoveEmailAddress.Click += new System.EventHandler(this.cmdRemoveEmailAddress_Click);
			// 
			// cbSendAddressFilterEnabled
			// 
			this.cbSendAddressFilterEnabled.Location = new System.Drawing.Point(8, 40);
			this.cbSendAddressFilterEnabled.Name = "cbSendAddressFilterEnabled";
			this.cbSendAddressFilterEnabled.Size = new System.Drawing.Size(16, 16);
			this.cbSendAddressFilterEnabled.TabIndex = 37;
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(8, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(400, 23);
			this.label1.TabIndex = 39;
			this.label1.Text = "Which condition(s) do you want to check?";
			// 
			// cbSubjectWordsFilterEnabled
			// 
			this.cbSubjectWordsFilterEnabled.Location = new System.Drawing.Point(9, 180);
			this.cbSubjectWordsFilterEnabled.Name = "cbSubjectWordsFilterEnabled";
			this.cbSubjectWordsFilterEnabled.Size = new System.Drawing.Size(16, 16);
			this.cbSubjectWordsFilterEnabled.TabIndex = 41;
			// 
			// labelWithDivider1
			// 
			this.labelWithDivider1.Location = new System.Drawing.Point(33, 180);
			this.labelWithDivider1.Name = "labelWithDivider1";
			this.labelWithDivider1.Size = new System.Drawing.Size(431, 16);
			this.labelWithDivider1.TabIndex = 40;
			this.labelWithDivider1.Text = "with specific words or phrases in the email subject";
			// 
			// cmdRemoveSubjectWord
			// 
			this.cmdRemoveSubjectWord.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(244)), ((System.Byte)(245)), ((System.Byte)(253)));
			this.cmdRemoveSubjectWord.Location = new System.Drawing.Point(312, 232);
			this.cmdRemoveSubjectWord.Name = "cmdRemoveSubjectWord";
			this.cmdRemoveSubjectWord.Size = new System.Drawing.Size(80, 24);
			this.cmdRemoveSubjectWord.TabIndex = 45;
			this.cmdRemoveSubjectWord.Text = "&Remove";
			this.cmdRemoveSubjectWord.Click += new System.EventHandler(this.cmdRemoveSubjectWord_Click);
			// 
			// cmdAddSubjectWord
			// 
			this.cmdAddSubjectWord.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(244)), ((System.Byte)(245)), ((System.Byte)(253)));
			this.cmdAddSubjectWord.Location = new System.Drawing.Point(312, 200);
			this.cmdAddSubjectWord.Name = "cmdAddSubjectWord";
			this.cmdAddSubjectWord.Size = new System.Drawing.Size(80, 24);
			this.cmdAddSubjectWord.TabIndex = 44;
			this.cmdAddSubjectWord.Text = "&Add";
			this.cmdAddSubjectWord.Click += new System.EventHandler(this.cmdAddSubjectWord_Click);
			// 
			// txtSubjectWord
			// 
			this.txtSubjectWord.Location = new System.Drawing.Point(64, 200);
			this.txtSubjectWord.Name = "txtSubjectWord";
			this.txtSubjectWord.Size = new System.Drawing.Size(240, 20);
			this.txtSubjectWord.TabIndex = 43;
			this.txtSubjectWord.Text = "";
			// 
			// lstSubject
			// 
			this.lstSubject.Location = new System.Drawing.Point(64, 232);
			this.lstSubject.Name = "lstSubject";
			this.lstSubject.Size = new System.Drawing.Size(240, 56);
			this.lstSubject.TabIndex = 42;
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(8, 200);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(40, 32);
			this.pictureBox1.TabIndex = 46;
			this.pictureBox1.TabStop = false;
			// 
			// pictureBox2
			// 
			this.pictureBox2.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox2.Image")));
			this.pictureBox2.Location = new System.Drawing.Point(9, 352);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(40, 32);
			this.pictureBox2.TabIndex = 53;
			this.pictureBox2.TabStop = false;
			// 
			// cmdRemoveBodyWord
			// 
			this.cmdRemoveBodyWord.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(244)), ((System.Byte)(245)), ((System.Byte)(253)));
			this.cmdRemoveBodyWord.Location = new System.Drawing.Point(312, 376);
			this.cmdRemoveBodyWord.Name = "cmdRemoveBodyWord";
			this.cmdRemoveBodyWord.Size = new System.Drawing.Size(80, 24);
			this.cmdRemoveBodyWord.TabIndex = 52;
			this.cmdRemoveBodyWord.Text = "&Remove";
			this.cmdRemoveBodyWord.Click += new System.EventHandler(this.cmdRemoveBodyWord_Click);
			// 
			// cmdAddBodyWord
			// 
			this.cmdAddBodyWord.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(244)), ((System.Byte)(245)), ((System.Byte)(253)));
			this.cmdAddBodyWord.Location = new System.Drawing.Point(312, 344);
			this.cmdAddBodyWord.Name = "cmdAddBodyWord";
			this.cmdAddBodyWord.Size = new System.Drawing.Size(80, 24);
			this.cmdAddBodyWord.TabIndex = 51;
			this.cmdAddBodyWord.Text = "&Add";
			this.cmdAddBodyWord.Click += new System.EventHandler(this.cmdAddBodyWord_Click);
			// 
			// txtBodyWord
			// 
			this.txtBodyWord.Location = new System.Drawing.Point(64, 344);
			this.txtBodyWord.Name = "txtBodyWord";
			this.txtBodyWord.Size = new System.Drawing.Size(240, 20);
			this.txtBodyWord.TabIndex = 50;
			this.txtBodyWord.Text = "";
			// 
			// lstBody
			// 
			this.lstBody.Location = new System.Drawing.Point(64, 376);
			this.lstBody.Name = "lstBody";
			this.lstBody.Size = new System.Drawing.Size(240, 56);
			this.lstBody.TabIndex = 49;
			// 
			// cbBodyWordsFilteredEnabled
			// 
			this.cbBodyWordsFilteredEnabled.Location = new System.Drawing.Point(10, 328);
			this.cbBodyWordsFilteredEnabled.Name = "cbBodyWordsFilteredEnabled";
			this.cbBodyWordsFilteredEnabled.Size = new System.Drawing.Size(16, 16);
			this.cbBodyWordsFilteredEnabled.TabIndex = 48;
			// 
			// labelWithDivider2
			// 
			this.labelWithDivider2.Location = new System.Drawing.Point(34, 328);
			this.labelWithDivider2.Name = "labelWithDivider2";
			this.labelWithDivider2.Size = new System.Drawing.Size(430, 16);
			this.labelWithDivider2.TabIndex = 47;
			this.labelWithDivider2.Text = "with specific words or phrases in the email body";
			// 
			// labelWithDivider3
			// 
			this.labelWithDivider3.Location = new System.Drawing.Point(0, 448);
			this.labelWithDivider3.Name = "labelWithDivider3";
			this.labelWithDivider3.Size = new System.Drawing.Size(464, 8);
			this.labelWithDivider3.TabIndex = 54;
			// 
			// cmdCancel
			// 
			this.cmdCancel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(244)), ((System.Byte)(245)), ((System.Byte)(253)));
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(320, 464);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.TabIndex = 56;
			this.cmdCancel.Text = "&Cancel";
			this.cmdCancel.Click += new System.EventHandler(this.cmdCancel_Click);
			// 
			// cmdSave
			// 
			this.cmdSave.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(244)), ((System.Byte)(245)), ((System.Byte)(253)));
			this.cmdSave.Location = new System.Drawing.Point(240, 464);
			this.cmdSave.Name = "cmdSave";
			this.cmdSave.TabIndex = 55;
			this.cmdSave.Text = "&Save";
			this.cmdSave.Click += new System.EventHandler(this.cmdSave_Click);
			// 
			// CustomForwardingRules
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(410, 496);
			this.Controls.Add(this.cmdCancel);
			this.Controls.Add(this.cmdSave);
			this.Controls.Add(this.labelWithDivider3);
			this.Controls.Add(this.pictureBox2);
			this.Controls.Add(this.cmdRemoveBodyWord);
			this.Controls.Add(this.cmdAddBodyWord);
			this.Controls.Add(this.txtBodyWord);
			this.Controls.Add(this.lstBody);
			this.Controls.Add(this.cbBodyWordsFilteredEnabled);
			this.Controls.Add(this.labelWithDivider2);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.cmdRemoveSubjectWord);
			this.Controls.Add(this.cmdAddSubjectWord);
			this.Controls.Add(this.txtSubjectWord);
			this.Controls.Add(this.lstSubject);
			this.Controls.Add(this.cbSubjectWordsFilterEnabled);
			this.Controls.Add(this.labelWithDivider1);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cbSendAddressFilterEnabled);
			this.Controls.Add(this.cmdRemoveEmailAddress);
			this.Controls.Add(this.cmdAddEmailAddress);
			this.Controls.Add(this.txtEmailAddress);
			this.Controls.Add(this.lstEmailAddress);
			this.Controls.Add(this.pictureBox8);
			this.Controls.Add(this.labelWithDivider8);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "CustomForwardingRules";
			this.ShowInTaskbar = false;
			this.Text = "Custom Rule Wizard";
			this.Load += new System.EventHandler(this.CustomForwardingRules_Load);
			this.ResumeLayout(false);

		}
		#endregion


		#region main event handler section


		/// <summary>
		/// Text that is empty or only spaces is ignored, and so is text already in the list with
		/// exactly the same characters. The box is cleared either way, so typing "  " and pressing
		/// Add only empties the box.
		/// </summary>
		private void cmdAddEmailAddress_Click(object sender, System.EventArgs e)
		{
			if((txtEmailAddress.Text.Trim().Length > 0) && (!lstEmailAddress.Items.Contains(txtEmailAddress.Text)))
			{
				lstEmailAddress.Items.Add(txtEmailAddress.Text);
			}
			txtEmailAddress.Clear();
		}

		/// <summary>
		/// Because this button is the form's CancelButton, Esc also runs it; the form closes
		/// without storing anything, so list edits are lost.
		/// </summary>
		private void cmdCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Removes the selected entry from the list on screen only; the stored rules change only
		/// when Save is pressed.
		/// </summary>
		private void cmdRemoveEmailAddress_Click(object sender, System.EventArgs e)
		{
			lstEmailAddress.Items.Remove(lstEmailAddress.SelectedItem);
		}

		/// <summary>
		/// Same rule as the sender address list: blank or exact-duplicate text is dropped, and the
		/// box is always cleared.
		/// </summary>
		private void cmdAddSubjectWord_Click(object sender, System.EventArgs e)
		{
			if((txtSubjectWord.Text.Trim().Length > 0) && (!lstSubject.Items.Contains(txtSubjectWord.Text)))
			{
				lstSubject.Items.Add(txtSubjectWord.Text);
			}
			txtSubjectWord.Clear();
		}

		private void cmdAddBodyWord_Click(object sender, System.EventArgs e)
		{
			if((txtBodyWord.Text.Trim().Length > 0) && (!lstBody.Items.Contains(txtBodyWord.Text)))
			{
				lstBody.Items.Add(txtBodyWord.Text);
			}
			txtBodyWord.Clear();
		}

		private void cmdRemoveSubjectWord_Click(object sender, System.EventArgs e)
		{
			lstSubject.Items.Remove(lstSubject.SelectedItem);
		}

		private void cmdRemoveBodyWord_Click(object sender, System.EventArgs e)
		{
			lstBody.Items.Remove(lstBody.SelectedItem);
		}

		/// <summary>
		/// While the trial is still running, Save stores the rules and closes. After expiry it asks
		/// whether to purchase. Only a Purchase() return of 0 marks the mode licensed and not
		/// expired, then stores the rules and closes. A No answer or any other return leaves the
		/// form open with nothing stored.
		/// </summary>
		private void cmdSave_Click(object sender, System.EventArgs e)
		{
			if(!m_appMode.Expired)
			{
				SaveUserSettings();
				this.Close();
			}
			else
			{
				if(DoesUserWantToPurchase())
				{
					ESELLERATECONTROL350Lib.Esell objPurchaseCtl = new ESELLERATECONTROL350Lib.Esell();
					if(objPurchaseCtl.Purchase() == 0)
					{
						m_appMode.Licensed = true;
						m_appMode.Expired = false;
						MessageBox.Show("Your activation was successful!" + Environment.NewLine + "Please close and re-open Outlook to start using Reminder Forwarding again.");
						SaveUserSettings();
						this.Close();
					}
				}
			}
		}

		/// <summary>
		/// Yes is the default button, so pressing Enter accepts the offer; the method returns true
		/// only for a Yes result.
		/// </summary>
		private bool DoesUserWantToPurchase()
		{
			string strPrompt = "Your free trial of Reminder Forwarding has expired." +
				Environment.NewLine +
				"You may instantly activate this product to start using it again." +
				Environment.NewLine +
				Environment.NewLine +
				"Would you like to activate for a one-time license fee?";

			DialogResult result = MessageBox.Show(this,strPrompt, "Instantly Activate", MessageBoxButtons.YesNo,
				MessageBoxIcon.Question, MessageBoxDefaultButton.Button1);

			return (result == DialogResult.Yes);
		}

		/// <summary>
		/// The ForwardingOptions constructor reads every stored preference first. SaveSettings
		/// therefore writes the forwarding address, time window and enabled flags back unchanged,
		/// and only the three filter flags and lists take the form's values.
		/// </summary>
		private void SaveUserSettings()
		{
			ForwardingOptions forwardingOptions = new ForwardingOptions();

			forwardingOptions.SenderAddressFilterEnabled = cbSendAddressFilterEnabled.Checked;
			forwardingOptions.SubjectWordsFilterEnabled = cbSubjectWordsFilterEnabled.Checked;
			forwardingOptions.BodyWordsFilteredEnabled = cbBodyWordsFilteredEnabled.Checked;

			forwardingOptions.EmailAddressFilterWords = ListBoxItemsToStringArray(lstEmailAddress);
			forwardingOptions.SubjectFilterWords = ListBoxItemsToStringArray(lstSubject);
			forwardingOptions.BodyFilterWords = ListBoxItemsToStringArray(lstBody);

			forwardingOptions.SaveSettings();
			forwardingOptions = null;
		}


		/// <summary>
		/// Items are copied in display order. The cast holds because the lists are only ever filled
		/// with strings, from the text boxes and from the stored arrays.
		/// </summary>
		private string[] ListBoxItemsToStringArray(ListBox listBox)
		{
			string[] stringArray = new string[listBox.Items.Count];
			for(int n=0; n<stringArray.Length; n++)
			{
				stringArray[n] = (string)listBox.Items[n];
			}

			return stringArray;
		}


		
		/// <summary>
		/// Encodes true as "1" and false as "0", the same form ForwardingOptions uses in storage.
		/// </summary>
		private string BoolToStringInt(bool input)
		{
			string strRet = "0";

			if(input) 
			{
				strRet = "1";
			}
			else
			{
				strRet = "0";
			}

			return strRet;
		}

		/// <summary>
		/// Only the exact text "1" gives true; null, empty or any other text gives false.
		/// </summary>
		private bool StringIntToBool(string input)
		{
			bool boolRet;
			if(input == "1")
				boolRet = true;
			else
				boolRet = false;

			return boolRet;
		}



		private void CustomForwardingRules_Load(object sender, System.EventArgs e)
		{
			InitializeDisplay();
		}

		/// <summary>
		/// Runs once per Load. AddRange appends to lists that start empty, so each list ends up
		/// holding the stored entries in their stored order.
		/// </summary>
		private void InitializeDisplay()
		{
			ForwardingOptions forwardingOptions = new ForwardingOptions();

			cbSendAddressFilterEnabled.Checked = forwardingOptions.SenderAddressFilterEnabled;
			cbSubjectWordsFilterEnabled.Checked = forwardingOptions.SubjectWordsFilterEnabled;
			cbBodyWordsFilteredEnabled.Checked = forwardingOptions.BodyWordsFilteredEnabled;
			
			lstEmailAddress.Items.AddRange(forwardingOptions.EmailAddressFilterWords);
			lstSubject.Items.AddRange(forwardingOptions.SubjectFilterWords);
			lstBody.Items.AddRange(forwardingOptions.BodyFilterWords);

			forwardingOptions = null;
	
		}


		#endregion
	}
}
