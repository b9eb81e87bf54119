/*
 * The preferences dialog, with one tab per feature: Reminders (which reminders are forwarded and
 * after how many seconds), Daily Appointments (when the list is sent and for which day) and Email
 * Forwarding (on/off, an optional time window and the filter rules dialog). Each tab also holds
 * where that feature's messages go: phone number and mobile mail suffix, e-mail address and the
 * two use flags. On Load the stored ReminderOptions, DailyAppointmentOptions and
 * ForwardingOptions are copied into the controls. OK writes them back as CustomForwardingRules'
 * Save does: at once while the trial runs, and after expiry only once a purchase succeeds. Cancel
 * stores nothing.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ReminderForwarding
{
	/// <summary>
	/// The constructor only keeps Connect's AppMode. InitializeComponent lays out the three tabs
	/// and calls AddDestinationControls once per tab to add that tab's Send to block. The Load
	/// event then fills every control from options objects built at that moment. OK makes a second,
	/// separate set of options objects in SaveUserSettings, so nothing loaded at Load time is
	/// reused when saving. The reminder and daily tabs move their destination through
	/// ShowDestination and ReadDestination, which take a DestinationOptions; the forwarding tab
	/// copies the same five fields one by one.
	/// </summary>
	public class UserPreferences : System.Windows.Forms.Form
	{
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabReminders;
		private System.Windows.Forms.TabPage tabDaily;
		private System.Windows.Forms.TabPage tabForwarding;
		private System.Windows.Forms.CheckBox cbReminderEnabled;
		private System.Windows.Forms.LabelWithDivider labelWithDivider1;
		private System.Windows.Forms.CheckBox cbAppointments;
		private System.Windows.Forms.CheckBox cbRecurring;
		private System.Windows.Forms.CheckBox cbTasks;
		private System.Windows.Forms.CheckBox cbEmailFollowUps;
		private System.Windows.Forms.Label lblTimeout;
		/// <summary>
		/// Its text becomes TimeoutPeriod exactly as typed; on a first load it shows the "60" that
		/// ReminderOptions falls back to.
		/// </summary>
		private System.Windows.Forms.TextBox txtTimeout;
		private System.Windows.Forms.CheckBox cbDailyEnabled;
		private System.Windows.Forms.LabelWithDivider labelWithDivider2;
		private System.Windows.Forms.Label lblDailyTime;
		/// <summary>
		/// Only hour and minute survive a save, because DailyAppointmentOptions stores
		/// ToShortTimeString; for example, 7:30:45 PM is kept as the short time text for 7:30 PM in
		/// the current culture.
		/// </summary>
		private System.Windows.Forms.DateTimePicker dtpDailyTime;
		/// <summary>
		/// Load checks exactly one of the pair from SendAppointmentsForSameDay, and saving reads
		/// only rbToday.
		/// </summary>
		private System.Windows.Forms.RadioButton rbToday;
		private System.Windows.Forms.RadioButton rbTomorrow;
		private System.Windows.Forms.CheckBox cbForwardingEnabled;
		private System.Windows.Forms.LabelWithDivider labelWithDivider3;
		private System.Windows.Forms.CheckBox cbTimeSpanEnabled;
		/// <summary>
		/// Both pickers round-trip through short time text: ToShortTimeString when saving,
		/// DateTime.Parse when loading.
		/// </summary>
		private System.Windows.Forms.DateTimePicker dtpStart;
		private System.Windows.Forms.Label lblAnd;
		private System.Windows.Forms.DateTimePicker dtpEnd;
		private System.Windows.Forms.Button btnRules;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;
		/// <summary>
		/// Created inside InitializeComponent by AddDestinationControls, one per tab, and not by
		/// designer fields of their own.
		/// </summary>
		private DestinationControls reminderDestination;
		private DestinationControls dailyDestination;
		private DestinationControls forwardingDestination;
		/// <summary>
		/// Connect's instance, read by OK and handed on to the rules dialog; a successful purchase
		/// sets Licensed and clears Expired on it.
		/// </summary>
		private AppMode m_appMode;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// The five destination controls of one tab, made by AddDestinationControls.
		/// </summary>
		private class DestinationControls
		{
			/// <summary>
			/// Phone number and suffix are kept apart; DestinationOptions joins them into
			/// MobileAddress, with nothing between, only when an options object is constructed.
			/// </summary>
			public System.Windows.Forms.TextBox PhoneNumber;
			public System.Windows.Forms.TextBox MobileSuffix;
			public System.Windows.Forms.CheckBox UseMobile;
			public System.Windows.Forms.TextBox EmailAddress;
			public System.Windows.Forms.CheckBox UseEmail;
		}

		/// <summary>
		/// The Outlook application is taken for Connect's call but not needed here. The controls
		/// stay empty until the Load event fills them from the stored settings.
		/// </summary>
		public UserPreferences(Outlook.Application application, ref AppMode appMode)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// AppMode is a class, so changes made through this field reach the caller's object;
			// reassigning the field would not.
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
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabReminders = new System.Windows.Forms.TabPage();
			this.tabDaily = new System.Windows.Forms.TabPage();
			this.tabForwarding = new System.Windows.Forms.TabPage();
			this.cbReminderEnabled = new System.Windows.Forms.CheckBox();
			this.labelWithDivider1 = new System.Windows.Forms.LabelWithDivider();
			this.cbAppointments = new System.Windows.Forms.CheckBox();
			this.cbRecurring = new System.Windows.Forms.CheckBox();
			this.cbTasks = new System.Windows.Forms.CheckBox();
			this.cbEmailFollowUps = new System.Windows.Forms.CheckBox();
			this.lblTimeout = new System.Windows.Forms.Label();
			this.txtTimeout = new System.Windows.Forms.TextBox();
			this.cbDailyEnabled = new System.Windows.Forms.CheckBox();
			this.labelWithDivider2 = new System.Windows.Forms.LabelWithDivider();
			this.lblDailyTime = new System.Windows.Forms.Label();
			this.dtpDailyTime = new System.Windows.Forms.DateTimePicker();
			this.rbToday = new System.Windows.Forms.RadioButton();
			this.rbTomorrow = new System.Windows.Forms.RadioButton();
			this.cbForwardingEnabled = new System.Windows.Forms.CheckBox();
			this.labelWithDivider3 = new System.Windows.Forms.LabelWithDivider();
			this.cbTimeSpanEnabled = new System.Windows.Forms.CheckBox();
			this.dtpStart = new System.Windows.Forms.DateTimePicker();
			this.lblAnd = new System.Windows.Forms.Label();
			this.dtpEnd = new System.Windows.Forms.DateTimePicker();
			this.btnRules = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.tabControl1.SuspendLayout();
			this.tabReminders.SuspendLayout();
			this.tabDaily.SuspendLayout();
			this.tabForwarding.SuspendLayout();
			this.SuspendLayout();
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.Add(this.tabReminders);
			this.tabControl1.Controls.Add(this.tabDaily);
			this.tabControl1.Controls.Add(this.tabForwarding);
			this.tabControl1.Location = new System.Drawing.Point(8, 8);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(394, 352);
			this.tabControl1.TabIndex = 0;
			this.tabControl1.Text = "";
			// 
			// tabReminders
			// 
			this.tabReminders.Controls.Add(this.cbReminderEnabled);
			this.tabReminders.Controls.Add(this.labelWithDivider1);
			this.tabReminders.Controls.Add(this.cbAppointments);
			this.tabReminders.Controls.Add(this.cbRecurring);
			this.tabReminders.Controls.Add(this.cbTasks);
			this.tabReminders.Controls.Add(this.cbEmailFollowUps);
			this.tabReminders.Controls.Add(this.lblTimeout);
			this.tabReminders.Controls.Add(this.txtTimeout);
			this.tabReminders.Location = new System.Drawing.Point(4, 22);
			this.tabReminders.Name = "tabReminders";
			this.tabReminders.Size = new System.Drawing.Size(386, 326);
			this.tabReminders.TabIndex = 0;
			this.tabReminders.Text = "Reminders";
			// 
			// cbReminderEnabled
			// 
			this.cbReminderEnabled.Location = new System.Drawing.Point(8, 8);
			this.cbReminderEnabled.Name = "cbReminderEnabled";
			this.cbReminderEnabled.Size = new System.Drawing.Size(360, 20);
			this.cbReminderEnabled.TabIndex = 0;
			this.cbReminderEnabled.Text = "Forward reminders that are left unanswered";
			// 
			// labelWithDivider1
			// 
			this.labelWithDivider1.Location = new System.Drawing.Point(8, 32);
			this.labelWithDivider1.Name = "labelWithDivider1";
			this.labelWithDivider1.Size = new System.Drawing.Size(370, 16);
			this.labelWithDivider1.TabIndex = 1;
			this.labelWithDivider1.Text = "Forward reminders for";
			// 
			// cbAppointments
			// 
			this.cbAppointments.Location = new System.Drawing.Point(24, 52);
			this.cbAppointments.Name = "cbAppointments";
			this.cbAppointments.Size = new System.Drawing.Size(200, 20);
			this.cbAppointments.TabIndex = 2;
			this.cbAppointments.Text = "Appointments";
			// 
			// cbRecurring
			// 
			this.cbRecurring.Location = new System.Drawing.Point(24, 74);
			this.cbRecurring.Name = "cbRecurring";
			this.cbRecurring.Size = new System.Drawing.Size(200, 20);
			this.cbRecurring.TabIndex = 3;
			this.cbRecurring.Text = "Recurring appointments";
			// 
			// cbTasks
			// 
			this.cbTasks.Location = new System.Drawing.Point(24, 96);
			this.cbTasks.Name = "cbTasks";
			this.cbTasks.Size = new System.Drawing.Size(200, 20);
			this.cbTasks.TabIndex = 4;
			this.cbTasks.Text = "Tasks";
			// 
			// cbEmailFollowUps
			// 
			this.cbEmailFollowUps.Location = new System.Drawing.Point(24, 118);
			this.cbEmailFollowUps.Name = "cbEmailFollowUps";
			this.cbEmailFollowUps.Size = new System.Drawing.Size(200, 20);
			this.cbEmailFollowUps.TabIndex = 5;
			this.cbEmailFollowUps.Text = "E-mail follow-ups";
			// 
			// lblTimeout
			// 
			this.lblTimeout.Location = new System.Drawing.Point(24, 146);
			this.lblTimeout.Name = "lblTimeout";
			this.lblTimeout.Size = new System.Drawing.Size(160, 16);
			this.lblTimeout.TabIndex = 6;
			this.lblTimeout.Text = "Forward after (seconds):";
			// 
			// txtTimeout
			// 
			this.txtTimeout.Location = new System.Drawing.Point(192, 144);
			this.txtTimeout.Name = "txtTimeout";
			this.txtTimeout.Size = new System.Drawing.Size(60, 20);
			this.txtTimeout.TabIndex = 7;
			this.txtTimeout.Text = "";
			// 
			// tabDaily
			// 
			this.tabDaily.Controls.Add(this.cbDailyEnabled);
			this.tabDaily.Controls.Add(this.labelWithDivider2);
			this.tabDaily.Controls.Add(this.lblDailyTime);
			this.tabDaily.Controls.Add(this.dtpDailyTime);
			this.tabDaily.Controls.Add(this.rbToday);
			this.tabDaily.Controls.Add(this.rbTomorrow);
			this.tabDaily.Location = new System.Drawing.Point(4, 22);
			this.tabDaily.Name = "tabDaily";
			this.tabDaily.Size = new System.Drawing.Size(386, 326);
			this.tabDaily.TabIndex = 1;
			this.tabDaily.Text = "Daily Appointments";
			// 
			// cbDailyEnabled
			// 
			this.cbDailyEnabled.Location = new System.Drawing.Point(8, 8);
			this.cbDailyEnabled.Name = "cbDailyEnabled";
			this.cbDailyEnabled.Size = new System.Drawing.Size(360, 20);
			this.cbDailyEnabled.TabIndex = 0;
			this.cbDailyEnabled.Text = "Send a daily list of appointments";
			// 
			// labelWithDivider2
			// 
			this.labelWithDivider2.Location = new System.Drawing.Point(8, 32);
			this.labelWithDivider2.Name = "labelWithDivider2";
			this.labelWithDivider2.Size = new System.Drawing.Size(370, 16);
			this.labelWithDivider2.TabIndex = 1;
			this.labelWithDivider2.Text = "Schedule";
			// 
			// lblDailyTime
			// 
			this.lblDailyTime.Location = new System.Drawing.Point(24, 56);
			this.lblDailyTime.Name = "lblDailyTime";
			this.lblDailyTime.Size = new System.Drawing.Size(100, 16);
			this.lblDailyTime.TabIndex = 2;
			this.lblDailyTime.Text = "Send the list at:";
			// 
			// dtpDailyTime
			// 
			this.dtpDailyTime.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.dtpDailyTime.Location = new System.Drawing.Point(128, 52);
			this.dtpDailyTime.Name = "dtpDailyTime";
			this.dtpDailyTime.ShowUpDown = true;
			this.dtpDailyTime.Size = new System.Drawing.Size(100, 20);
			this.dtpDailyTime.TabIndex = 3;
			// 
			// rbToday
			// 
			this.rbToday.Location = new System.Drawing.Point(24, 80);
			this.rbToday.Name = "rbToday";
			this.rbToday.Size = new System.Drawing.Size(200, 20);
			this.rbToday.TabIndex = 4;
			this.rbToday.Text = "Today's appointments";
			// 
			// rbTomorrow
			// 
			this.rbTomorrow.Location = new System.Drawing.Point(24, 102);
			this.rbTomorrow.Name = "rbTomorrow";
			this.rbTomorrow.Size = new System.Drawing.Size(200, 20);
			this.rbTomorrow.TabIndex = 5;
			this.rbTomorrow.Text = "Tomorrow's appointments";
			// 
			// tabForwarding
			// 
			this.tabForwarding.Controls.Add(this.cbForwardingEnabled);
			this.tabForwarding.Controls.Add(this.labelWithDivider3);
			this.tabForwarding.Controls.Add(this.cbTimeSpanEnabled);
			this.tabForwarding.Controls.Add(this.dtpStart);
			this.tabForwarding.Controls.Add(this.lblAnd);
			this.tabForwarding.Controls.Add(this.dtpEnd);
			this.tabForwarding.Controls.Add(this.btnRules);
			this.tabForwarding.Location = new System.Drawing.Point(4, 22);
			this.tabForwarding.Name = "tabForwarding";
			this.tabForwarding.Size = new System.Drawing.Size(386, 326);
			this.tabForwarding.TabIndex = 2;
			this.tabForwarding.Text = "Email Forwarding";
			// 
			// cbForwardingEnabled
			// 
			this.cbForwardingEnabled.Location = new System.Drawing.Point(8, 8);
			this.cbForwardingEnabled.Name = "cbForwardingEnabled";
			this.cbForwardingEnabled.Size = new System.Drawing.Size(360, 20);
			this.cbForwardingEnabled.TabIndex = 0;
			this.cbForwardingEnabled.Text = "Forward new e-mail";
			// 
			// labelWithDivider3
			// 
			this.labelWithDivider3.Location = new System.Drawing.Point(8, 32);
			this.labelWithDivider3.Name = "labelWithDivider3";
			this.labelWithDivider3.Size = new System.Drawing.Size(370, 16);
			this.labelWithDivider3.TabIndex = 1;
			this.labelWithDivider3.Text = "When and what to forward";
			// 
			// cbTimeSpanEnabled
			// 
			this.cbTimeSpanEnabled.Location = new System.Drawing.Point(24, 52);
			this.cbTimeSpanEnabled.Name = "cbTimeSpanEnabled";
			this.cbTimeSpanEnabled.Size = new System.Drawing.Size(120, 20);
			this.cbTimeSpanEnabled.TabIndex = 2;
			this.cbTimeSpanEnabled.Text = "Only between";
			// 
			// dtpStart
			// 
			this.dtpStart.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.dtpStart.Location = new System.Drawing.Point(144, 52);
			this.dtpStart.Name = "dtpStart";
			this.dtpStart.ShowUpDown = true;
			this.dtpStart.Size = new System.Drawing.Size(96, 20);
			this.dtpStart.TabIndex = 3;
			// 
			// lblAnd
			// 
			this.lblAnd.Location = new System.Drawing.Point(246, 56);
			this.lblAnd.Name = "lblAnd";
			this.lblAnd.Size = new System.Drawing.Size(28, 16);
			this.lblAnd.TabIndex = 4;
			this.lblAnd.Text = "and";
			// 
			// dtpEnd
			// 
			this.dtpEnd.Format = System.Windows.Forms.DateTimePickerFormat.Time;
			this.dtpEnd.Location = new System.Drawing.Point(276, 52);
			this.dtpEnd.Name = "dtpEnd";
			this.dtpEnd.ShowUpDown = true;
			this.dtpEnd.Size = new System.Drawing.Size(96, 20);
			this.dtpEnd.TabIndex = 5;
			// 
			// btnRules
			// 
			this.btnRules.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(244)), ((System.Byte)(245)), ((System.Byte)(253)));
			this.btnRules.Location = new System.Drawing.Point(24, 84);
			this.btnRules.Name = "btnRules";
			this.btnRules.Size = new System.Drawing.Size(110, 24);
			this.btnRules.TabIndex = 6;
			this.btnRules.Text = "Filter &Rules...";
			this.btnRules.Click += new System.EventHandler(this.btnRules_Click);
			// 
			// destination controls of each tab
			// 
			this.reminderDestination = AddDestinationControls(this.tabReminders, "Reminder");
			this.dailyDestination = AddDestinationControls(this.tabDaily, "Daily");
			this.forwardingDestination = AddDestinationControls(this.tabForwarding, "Forwarding");
			// 
			// btnOK
			// 
			this.btnOK.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(244)), ((System.Byte)(245)), ((System.Byte)(253)));
			this.btnOK.Location = new System.Drawing.Point(240, 368);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "&OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(244)), ((System.Byte)(245)), ((System.Byte)(253)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(320, 368);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "&Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// UserPreferences
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(410, 400);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.tabControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "UserPreferences";
			this.ShowInTaskbar = false;
			this.Text = "Reminder Forwarding Preferences";
			this.Load += new System.EventHandler(this.UserPreferences_Load);
			this.tabControl1.ResumeLayout(false);
			this.tabReminders.ResumeLayout(false);
			this.tabDaily.ResumeLayout(false);
			this.tabForwarding.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Adds one tab's "Send to" block, from y = 172 down, with control names built from the
		/// prefix, for example txtReminderPhoneNumber and cbDailyUseEmail.
		/// </summary>
		private DestinationControls AddDestinationControls(TabPage page, string prefix)
		{
			// Only the five inputs are returned; the heading and three labels are reachable
			// afterwards only through page.Controls.
			DestinationControls c = new DestinationControls();
			LabelWithDivider heading = new LabelWithDivider();
			Label lblPhoneNumber = new Label();
			Label lblMobileSuffix = new Label();
			Label lblEmailAddress = new Label();
			c.UseMobile = new CheckBox();
			c.PhoneNumber = new TextBox();
			c.MobileSuffix = new TextBox();
			c.UseEmail = new CheckBox();
			c.EmailAddress = new TextBox();

			// Rows step down by about 24 pixels from 172: 192, 216, 240, 264 and 288. The last
			// text box ends at 306, inside the 326-pixel tab page and below each tab's own
			// controls, which end at 164 at most.
			heading.Location = new System.Drawing.Point(8, 172);
			heading.Name = "lbl" + prefix + "Destination";
			heading.Size = new System.Drawing.Size(370, 16);
			// Indexes 20 to 28 are above every designer control on the tabs, which go up to 7, so
			// tabbing reaches the Send to block last.
			heading.TabIndex = 20;
			heading.Text = "Send to";

			c.UseMobile.Location = new System.Drawing.Point(24, 192);
			// With the prefix "Forwarding" this gives cbForwardingUseMobile.
			c.UseMobile.Name = "cb" + prefix + "UseMobile";
			c.UseMobile.Size = new System.Drawing.Size(200, 20);
			c.UseMobile.TabIndex = 21;
			c.UseMobile.Text = "My mobile phone";

			lblPhoneNumber.Location = new System.Drawing.Point(40, 216);
			lblPhoneNumber.Name = "lbl" + prefix + "PhoneNumber";
			lblPhoneNumber.Size = new System.Drawing.Size(120, 16);
			lblPhoneNumber.TabIndex = 22;
			lblPhoneNumber.Text = "Phone number:";

			c.PhoneNumber.Location = new System.Drawing.Point(168, 214);
			c.PhoneNumber.Name = "txt" + prefix + "PhoneNumber";
			c.PhoneNumber.Size = new System.Drawing.Size(200, 20);
			c.PhoneNumber.TabIndex = 23;
			c.PhoneNumber.Text = "";

			lblMobileSuffix.Location = new System.Drawing.Point(40, 240);
			lblMobileSuffix.Name = "lbl" + prefix + "MobileSuffix";
			lblMobileSuffix.Size = new System.Drawing.Size(120, 16);
			lblMobileSuffix.TabIndex = 24;
			lblMobileSuffix.Text = "Mobile mail suffix:";

			c.MobileSuffix.Location = new System.Drawing.Point(168, 238);
			c.MobileSuffix.Name = "txt" + prefix + "MobileSuffix";
			c.MobileSuffix.Size = new System.Drawing.Size(200, 20);
			c.MobileSuffix.TabIndex = 25;
			c.MobileSuffix.Text = "";

			c.UseEmail.Location = new System.Drawing.Point(24, 264);
			c.UseEmail.Name = "cb" + prefix + "UseEmail";
			c.UseEmail.Size = new System.Drawing.Size(200, 20);
			c.UseEmail.TabIndex = 26;
			c.UseEmail.Text = "An e-mail address";

			lblEmailAddress.Location = new System.Drawing.Point(40, 288);
			lblEmailAddress.Name = "lbl" + prefix + "EmailAddress";
			lblEmailAddress.Size = new System.Drawing.Size(120, 16);
			lblEmailAddress.TabIndex = 27;
			lblEmailAddress.Text = "E-mail address:";

			c.EmailAddress.Location = new System.Drawing.Point(168, 286);
			c.EmailAddress.Name = "txt" + prefix + "EmailAddress";
			c.EmailAddress.Size = new System.Drawing.Size(200, 20);
			c.EmailAddress.TabIndex = 28;
			c.EmailAddress.Text = "";

			// Added in this order. Once part of the page's control tree, they are disposed with
			// the form and not through components.
			page.Controls.AddRange(new Control[] { heading, c.UseMobile, lblPhoneNumber, c.PhoneNumber,
				lblMobileSuffix, c.MobileSuffix, c.UseEmail, lblEmailAddress, c.EmailAddress });
			return c;
		}

		private void UserPreferences_Load(object sender, System.EventArgs e)
		{
			// Load runs after the constructor and before the form is first shown, so the displayed
			// values come from storage as it is at that moment.
			InitializeDisplay();
		}

		/// <summary>
		/// Copies the stored settings of all three features into the controls.
		/// </summary>
		private void InitializeDisplay()
		{
			// Each options constructor reads storage straight away; on a first run the checkboxes
			// come up unchecked, the timeout shows "60" and the daily time shows 7:00 AM.
			ReminderOptions reminderOptions = new ReminderOptions();
			cbReminderEnabled.Checked = reminderOptions.Enabled;
			cbAppointments.Checked = reminderOptions.SendAppointmentReminders;
			cbRecurring.Checked = reminderOptions.SendRecurringAppointments;
			cbTasks.Checked = reminderOptions.SendTaskReminders;
			cbEmailFollowUps.Checked = reminderOptions.SendEmailFollowUpReminders;
			txtTimeout.Text = reminderOptions.TimeoutPeriod;
			ShowDestination(reminderDestination, reminderOptions);

			DailyAppointmentOptions dailyOptions = new DailyAppointmentOptions();
			cbDailyEnabled.Checked = dailyOptions.Enabled;
			// Parsing time-only text gives today's date, so the picker's date part is today.
			dtpDailyTime.Value = dailyOptions.TimeToSendAppointments;
			rbToday.Checked = dailyOptions.SendAppointmentsForSameDay;
			rbTomorrow.Checked = !dailyOptions.SendAppointmentsForSameDay;
			ShowDestination(dailyDestination, dailyOptions);

			ForwardingOptions forwardingOptions = new ForwardingOptions();
			cbForwardingEnabled.Checked = forwardingOptions.Enabled;
			cbTimeSpanEnabled.Checked = forwardingOptions.TimeSpanEnabled;
			// DateTime.Parse throws FormatException on text it cannot read, and then the
			// forwarding controls below are left unfilled.
			dtpStart.Value = DateTime.Parse(forwardingOptions.StartingTimeSpan);
			dtpEnd.Value = DateTime.Parse(forwardingOptions.EndingTimeSpan);
			// ForwardingOptions is passed to neither ShowDestination nor ReadDestination, so a
			// change to the destination block must also be made here and in SaveUserSettings.
			forwardingDestination.PhoneNumber.Text = forwardingOptions.PhoneNumber;
			forwardingDestination.MobileSuffix.Text = forwardingOptions.MobileEmailSuffix;
			forwardingDestination.UseMobile.Checked = forwardingOptions.UseMobileAddress;
			forwardingDestination.EmailAddress.Text = forwardingOptions.EmailAddress;
			forwardingDestination.UseEmail.Checked = forwardingOptions.UseEmailAddress;
		}

		/// <summary>
		/// This is the mirror of ReadDestination. MobileAddress is not shown because it is derived
		/// from the two text fields.
		/// </summary>
		private void ShowDestination(DestinationControls c, DestinationOptions options)
		{
			c.PhoneNumber.Text = options.PhoneNumber;
			c.MobileSuffix.Text = options.MobileEmailSuffix;
			c.UseMobile.Checked = options.UseMobileAddress;
			c.EmailAddress.Text = options.EmailAddress;
			c.UseEmail.Checked = options.UseEmailAddress;
		}

		/// <summary>
		/// Sets only the five shown fields. MobileAddress on this object keeps its loaded value,
		/// and DestinationOptions.SaveSettings does not write it.
		/// </summary>
		private void ReadDestination(DestinationControls c, DestinationOptions options)
		{
			options.PhoneNumber = c.PhoneNumber.Text;
			options.MobileEmailSuffix = c.MobileSuffix.Text;
			options.UseMobileAddress = c.UseMobile.Checked;
			options.EmailAddress = c.EmailAddress.Text;
			options.UseEmailAddress = c.UseEmail.Checked;
		}

		/// <summary>
		/// The rules dialog stores the filters itself. SaveUserSettings reads them back through a
		/// new ForwardingOptions, so OK keeps them.
		/// </summary>
		private void btnRules_Click(object sender, System.EventArgs e)
		{
			// The dialog gets the same AppMode, so any change it makes is visible here when OK is
			// pressed.
			CustomForwardingRules rules = new CustomForwardingRules(ref m_appMode);
			rules.ShowDialog();
			// ShowDialog does not dispose the form when it closes, so it is disposed here
			// explicitly.
			rules.Dispose();
		}

		/// <summary>
		/// As CustomForwardingRules' Save: while the trial runs, store and close. After expiry it
		/// asks whether to purchase (Yes is the default); only a Purchase() return of 0 marks the
		/// mode licensed and not expired, then stores and closes. Otherwise nothing is stored and
		/// the form stays open.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			// Only Expired is tested. A running trial and a licensed copy, which has Expired
			// cleared, both go straight to saving.
			if(m_appMode.Expired)
			{
				string strPrompt = "Your free trial of Reminder Forwarding has expired." + Environment.NewLine +
					"You may instantly activate this product to start using it again." + Environment.NewLine + Environment.NewLine +
					"Would you like to activate for a one-time license fee?";
				// The || short-circuits: Purchase runs only after a Yes, and a No never starts the
				// purchase.
				if(MessageBox.Show(this, strPrompt, "Instantly Activate", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes
					|| new ESELLERATECONTROL350Lib.Esell().Purchase() != 0)
				{
					// The form stays open, AppMode is unchanged and nothing has been stored, so
					// the user can still press Cancel.
					return;
				}
				// Set before saving, so this dialog and the rules dialog treat the copy as
				// licensed from now on.
				m_appMode.Licensed = true;
				m_appMode.Expired = false;
				MessageBox.Show("Your activation was successful!" + Environment.NewLine + "Please close and re-open Outlook to start using Reminder Forwarding again.");
			}
			// Saving comes before Close, so an exception while storing leaves the form open.
			SaveUserSettings();
			this.Close();
		}

		/// <summary>
		/// Also runs on Esc, as the form's CancelButton; nothing is stored.
		/// </summary>
		private void btnCancel_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// New options objects are built here, so every stored value the form does not show (such
		/// as the filters the rules dialog saved) is read and written back unchanged.
		/// </summary>
		private void SaveUserSettings()
		{
			// Each object starts from the stored values, and only the fields this form shows are
			// overwritten before SaveSettings.
			ReminderOptions reminderOptions = new ReminderOptions();
			reminderOptions.Enabled = cbReminderEnabled.Checked;
			reminderOptions.SendAppointmentReminders = cbAppointments.Checked;
			reminderOptions.SendRecurringAppointments = cbRecurring.Checked;
			reminderOptions.SendTaskReminders = cbTasks.Checked;
			reminderOptions.SendEmailFollowUpReminders = cbEmailFollowUps.Checked;
			reminderOptions.TimeoutPeriod = txtTimeout.Text;
			ReadDestination(reminderDestination, reminderOptions);
			reminderOptions.SaveSettings();

			DailyAppointmentOptions dailyOptions = new DailyAppointmentOptions();
			dailyOptions.Enabled = cbDailyEnabled.Checked;
			// The full DateTime is assigned, but SaveSettings keeps only its short time string, so
			// the date and seconds are dropped.
			dailyOptions.TimeToSendAppointments = dtpDailyTime.Value;
			// Today's list is chosen only when rbToday is checked; otherwise tomorrow's is saved.
			dailyOptions.SendAppointmentsForSameDay = rbToday.Checked;
			ReadDestination(dailyDestination, dailyOptions);
			dailyOptions.SaveSettings();

			ForwardingOptions forwardingOptions = new ForwardingOptions();
			forwardingOptions.Enabled = cbForwardingEnabled.Checked;
			forwardingOptions.TimeSpanEnabled = cbTimeSpanEnabled.Checked;
			forwardingOptions.StartingTimeSpan = dtpStart.Value.ToShortTimeString();
			forwardingOptions.EndingTimeSpan = dtpEnd.Value.ToShortTimeString();
			forwardingOptions.PhoneNumber = forwardingDestination.PhoneNumber.Text;
			forwardingOptions.MobileEmailSuffix = forwardingDestination.MobileSuffix.Text;
			forwardingOptions.UseMobileAddress = forwardingDestination.UseMobile.Checked;
			forwardingOptions.EmailAddress = forwardingDestination.EmailAddress.Text;
			forwardingOptions.UseEmailAddress = forwardingDestination.UseEmail.Checked;
			forwardingOptions.SaveSettings();
		}
	}
}
