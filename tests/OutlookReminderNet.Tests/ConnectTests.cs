/*
 * The add-in as Outlook drives it: Connect with the stand-in Outlook, its start and dialogs, the
 * toolbar button, the trial, shutdown, tracing, and the Outlook events it answers. Every run starts
 * in the trial; no licence key is made.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using ReminderForwarding;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookReminderNet.Tests
{
	/// <summary>
	/// xUnit builds a new instance for each test and calls Dispose after it, so every test gets its
	/// own Outlook application and add-in, and an add-in a test left running is shut down there.
	/// </summary>
	public class ConnectTests : CleanSettings, IDisposable
	{
		private Outlook.Application outlook;
		private Connect connect;

		/// <summary>
		/// Answers the licence dialog that start shows when the Welcome dialog is skipped; most
		/// helpers below pass only this step.
		/// </summary>
		private static readonly Action<Form> CloseLicence = Ui.Press("Close");

		/// <summary>
		/// Runs the add-in's startup the way Outlook does, first OnConnection and then
		/// OnStartupComplete, and answers each dialog it opens with the next step. The returned
		/// list holds the caption of each dialog shown, since the tests compare it with window
		/// titles. Both fields are overwritten, so a test that starts twice must call Stop in
		/// between.
		/// </summary>
		private System.Collections.Generic.List<string> Start(params Action<Form>[] steps)
		{
			outlook = new Outlook.Application();
			connect = new Connect();
			return Ui.Run(() =>
			{
				Array custom = new object[0];
				connect.OnConnection(outlook, ext_ConnectMode.ext_cm_Startup, connect, ref custom);
				connect.OnStartupComplete(ref custom);
			}, steps);
		}

		private void Stop()
		{
			Connect stopping = connect;
			// The field is cleared before shutdown runs, so Dispose does not shut the same add-in
			// down a second time after a test has already called Stop.
			connect = null;
			Ui.Run(() =>
			{
				Array custom = new object[0];
				stopping.OnBeginShutdown(ref custom);
				stopping.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
			});
		}

		public void Dispose()
		{
			if (connect != null) Stop();
		}

		private CommandBarControls Toolbar
		{
			// Reads the Standard command bar of the active explorer, where the add-in places its
			// ReminderForwarding button.
			get { return outlook.ActiveExplorer().CommandBars["Standard"].Controls; }
		}

		private bool TimerRunning
		{
			// Reads Connect's private field timer1 by reflection; renaming that field makes this
			// throw a NullReferenceException.
			get { return ((Timer)typeof(Connect).GetField("timer1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(connect)).Enabled; }
		}

		/// <summary>
		/// Lists Sent Items as "To|Subject". MAPIUtils.DeliverNow moves queued mail into that
		/// folder and stamps SentOn.
		/// </summary>
		private string[] Sent()
		{
			return outlook.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail).Items.Cast<Outlook.MailItem>()
				.Select(m => m.To + "|" + m.Subject).ToArray();
		}

		private Outlook.MailItem FirstSent(string subject = null)
		{
			// Enumerable.First throws when nothing matches, so a missing message fails the test
			// there rather than yielding null.
			return outlook.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail).Items.Cast<Outlook.MailItem>().First(m => subject == null || m.Subject == subject);
		}

		/// <summary>
		/// Builds a step for the preferences dialog. Controls.Find searches child controls too, and
		/// the [0] index throws if the checkbox is gone.
		/// </summary>
		private static Action<Form> Preferences(bool remindersOn)
		{
			return form =>
			{
				((CheckBox)form.Controls.Find("cbReminderEnabled", true)[0]).Checked = remindersOn;
				Ui.Click(form, "OK");
			};
		}

		[Fact]
		public void FirstStartRegistersTheUserAndStartsTheTrial()
		{
			string licence = null;
			// With no registration stored, start shows Welcome, then the licence dialog once
			// Register is pressed, then preferences. The status label is captured before the
			// licence dialog closes.
			var seen = Start(Ui.Press("Register"), form => { licence = Ui.Find<Label>(form, "lblStatus").Text; Ui.Click(form, "Close"); }, Preferences(true));
			Assert.Equal(new[] { "Welcome to Reminder Forwarding", "Reminder Forwarding License", "Reminder Forwarding Preferences" }, seen);
			Assert.Contains("15 day", licence);
			// First start records today's long date under ID and 272 under DL.
			Assert.Equal(DateTime.Now.ToLongDateString() + "|272", SettingsUtil.GetAppModeKey("ID") + "|" + SettingsUtil.GetAppModeKey("DL"));
			Assert.True(new ReminderOptions().Enabled);
			Assert.NotNull(Toolbar["ReminderForwarding"]);
			Assert.True(TimerRunning);
		}

		[Fact]
		public void CancellingWelcomeLeavesRemindersDisabled()
		{
			// Reminders are switched on beforehand, so the later false shows that cancelling the
			// Welcome dialog turned them off.
			new ReminderOptions { Enabled = true }.SaveSettings();
			var seen = Start(Ui.Press("Cancel"), CloseLicence);
			Assert.Equal(new[] { "Welcome to Reminder Forwarding", "Reminder Forwarding License" }, seen);
			Assert.False(new ReminderOptions().Enabled);
			Assert.True(TimerRunning);
		}

		[Fact]
		public void ToolbarButtonShowsWelcomeUntilRegisteredThenPreferences()
		{
			Start(Ui.Press("Cancel"), CloseLicence);
			CommandBarButton button = (CommandBarButton)Toolbar["ReminderForwarding"];
			// Each press of the button is run as its own dialog session. Before registration it
			// opens Welcome; after Register the same press goes on to preferences; once registered
			// it opens preferences alone.
			Assert.Equal(new[] { "Welcome to Reminder Forwarding" }, Ui.Run(button.Execute, Ui.Press("Cancel")));
			Assert.Equal(new[] { "Welcome to Reminder Forwarding", "Reminder Forwarding Preferences" }, Ui.Run(button.Execute, Ui.Press("Register"), Preferences(false)));
			Assert.Equal(new[] { "Reminder Forwarding Preferences" }, Ui.Run(button.Execute, Preferences(true)));

			// The options are read again: a reminder is now forwarded.
			new ReminderOptions { Enabled = true, SendTaskReminders = true, UseEmailAddress = true, EmailAddress = "me@example.com", TimeoutPeriod = "0" }.SaveSettings();
			// Opens preferences again after the options were saved behind the dialog, so the
			// add-in picks up the new values.
			Ui.Run(button.Execute, Ui.Press("OK"));
			outlook.FireReminder(Task("Taxes"));
			// With a TimeoutPeriod of "0", the task reminder goes out within the 5-second wait.
			Assert.True(Ui.PumpUntil(() => Sent().Length == 1, 5));
		}

		private string TrialStart(int installedDaysAgo, string daysLeftStored)
		{
			// A UR of "9" is what Welcome stores on Register (see DialogTests), so start skips
			// Welcome and opens the licence dialog directly.
			SettingsUtil.setUserPreference("UR", "9");
			SettingsUtil.SetAppModeKey("AM", "L");
			SettingsUtil.SetAppModeKey("ID", DateTime.Now.AddDays(-installedDaysAgo).ToLongDateString());
			SettingsUtil.SetAppModeKey("DL", daysLeftStored);
			string licence = null;
			// Only the licence dialog is expected here, so one step is enough; its status text is
			// kept before Close.
			Start(form => { licence = Ui.Find<Label>(form, "lblStatus").Text; Ui.Click(form, "Close"); });
			Stop();
			// Returns "status|DL" so that one string compares both the shown text and the stored
			// value.
			return licence + "|" + SettingsUtil.GetAppModeKey("DL");
		}

		[Fact]
		public void TrialCountsDownAndCannotBeStretched()
		{
			// Installed 5 days ago with 272 stored, the add-in shows 10 days left and stores 267.
			Assert.Equal("You have 10 day(s) left in your free trial.|267", TrialStart(5, "272"));
			// the clock set back: no days come back
			Assert.Equal("You have 10 day(s) left in your free trial.|267", TrialStart(2, "267"));
			// At 16 days the trial shows as expired and DL becomes 257.
			Assert.Equal("Your free trial of Reminder Forwarding has expired.|257", TrialStart(16, "267"));
			// Resetting the install date to today while 257 is stored still shows the trial as
			// expired.
			Assert.Equal("Your free trial of Reminder Forwarding has expired.|257", TrialStart(0, "257"));
		}

		[Fact]
		public void ShutdownRemovesTheButtonAndStopsWithoutAnError()
		{
			SettingsUtil.setUserPreference("UR", "9");
			Start(CloseLicence);
			Stop();
			// Shutdown takes the button off the toolbar, leaving the Standard bar empty.
			Assert.Equal(0, Toolbar.Count);
			// These lists are static, so they outlive each Connect instance; shutdown must set
			// both to null.
			Assert.Null(Connect.m_alertedAppointmentList);
			Assert.Null(Connect.m_alertedAppointmentByTime);
		}

		[Fact]
		public void DebugPreferenceAppendsTraceLinesBesideTheAddIn()
		{
			string path = Path.Combine(Path.GetDirectoryName(typeof(Connect).Assembly.Location), "debug.txt");
			// The old file is deleted first, so its existence afterwards proves this run wrote it.
			File.Delete(path);
			SettingsUtil.setUserPreference("UR", "9");
			SettingsUtil.setUserPreference("debug", "true");
			new ReminderOptions { Enabled = true }.SaveSettings();
			Start(CloseLicence);
			// The trace file may appear only after start has returned, so the test pumps messages
			// for up to 5 seconds.
			Assert.True(Ui.PumpUntil(() => File.Exists(path), 5));
			Stop();
			// Lines are appended during shutdown too, after the file was first created.
			Assert.Contains("OnBeginShutdown Started.", File.ReadAllText(path));
		}

		private Outlook.AppointmentItem Appointment(string subject, DateTime start, bool recurring = false)
		{
			return OutlookItems.Appointment(outlook, subject, start, recurring);
		}

		private Outlook.TaskItem Task(string subject)
		{
			Outlook.TaskItem item = (Outlook.TaskItem)outlook.CreateItem(Outlook.OlItemType.olTaskItem);
			item.Subject = subject;
			item.Save();
			return item;
		}

		private void StartWithReminders(ReminderOptions options)
		{
			SettingsUtil.setUserPreference("UR", "9");
			// Every reminder test forces Enabled and the email address, so callers set only the
			// kinds and the timeout.
			options.Enabled = true;
			options.EmailAddress = "me@example.com";
			options.SaveSettings();
			Start(CloseLicence);
		}

		[Fact]
		public void UnansweredRemindersAreSentAfterTheTimeoutForTheKindsSwitchedOn()
		{
			// Appointments and tasks are on, and recurring and mail follow-ups are off; every
			// message goes to both the mobile and the email address.
			StartWithReminders(new ReminderOptions { SendAppointmentReminders = true, SendTaskReminders = true, TimeoutPeriod = "2",
				UseMobileAddress = true, PhoneNumber = "5551234567", MobileEmailSuffix = "@sms.example.com", UseEmailAddress = true });
			Outlook.AppointmentItem dentist = Appointment("Dentist", DateTime.Today.AddHours(15));
			// Dentist fires twice, yet the expected list holds only one pair for it, so a repeated
			// reminder for the same item is not sent twice.
			outlook.FireReminder(dentist);
			outlook.FireReminder(Appointment("Standup", DateTime.Today.AddHours(9), true));
			outlook.FireReminder(Task("Taxes"));
			outlook.FireReminder(outlook.ReceiveMail("Ann", "ann@example.com", "Call Ann", ""));
			outlook.FireReminder(dentist);
			// After 1.5 seconds the two-second timeout has not run out, so nothing has been sent
			// yet.
			Ui.PumpUntil(() => false, 1.5);
			Assert.Empty(Sent());
			Assert.True(Ui.PumpUntil(() => Sent().Length == 4, 6));
			// The extra wait would reveal any late or repeated send before the list is checked.
			Ui.PumpUntil(() => false, 3.5);
			// OrderBy is stable, so within each subject the mobile address comes before the email
			// address, as they were sent.
			Assert.Equal(new[] { "5551234567@sms.example.com|Reminder:Dentist", "me@example.com|Reminder:Dentist",
				"5551234567@sms.example.com|Reminder:Taxes", "me@example.com|Reminder:Taxes" }, Sent().OrderBy(s => s.Split('|')[1]));
			// The body starts with the subject, then a line starting "Start: ".
			Assert.StartsWith("Dentist" + Environment.NewLine + "Start: ", FirstSent("Reminder:Dentist").Body);
		}

		[Fact]
		public void RecurringAndMailRemindersAreSentWhenAllowed()
		{
			// Both recurring appointments and mail follow-ups are switched on here, with no delay.
			StartWithReminders(new ReminderOptions { SendAppointmentReminders = true, SendRecurringAppointments = true,
				SendEmailFollowUpReminders = true, TimeoutPeriod = "0", UseEmailAddress = true });
			outlook.FireReminder(Appointment("Standup", DateTime.Today.AddHours(9), true));
			outlook.FireReminder(outlook.ReceiveMail("Ann", "ann@example.com", "Call Ann", ""));
			Assert.True(Ui.PumpUntil(() => Sent().Length == 2, 5));
			Assert.Equal(new[] { "me@example.com|Reminder:Call Ann", "me@example.com|Reminder:Standup" }, Sent().OrderBy(s => s));
		}

		[Fact]
		public void AnsweredRemindersAreNotSent()
		{
			StartWithReminders(new ReminderOptions { SendAppointmentReminders = true, SendTaskReminders = true, TimeoutPeriod = "1", UseEmailAddress = true });
			Outlook.AppointmentItem dentist = Appointment("Dentist", DateTime.Today.AddHours(15));
			Outlook.TaskItem taxes = Task("Taxes");
			// Five ways of answering a reminder: snooze, change, dismiss, opening the item, and
			// editing its subject.
			var answers = new Action<Outlook.Reminder>[] { r => r.Snooze(), r => r.Change(), r => r.Dismiss(),
				r => ((Outlook.OutlookItem)r.Item).Display(), r => ((Outlook.OutlookItem)r.Item).Subject = "edited" };
			foreach (object item in new object[] { dentist, taxes })
			{
				foreach (var answer in answers)
				{
					Outlook.Reminder reminder = outlook.FireReminder(item);
					// Each firing puts exactly one entry in the static list, because the previous
					// answer cleared it.
					Assert.Single(Connect.m_alertedAppointmentList);
					answer(reminder);
					// Any of the answers must drop the entry from both lists, or the timer would
					// still send it.
					Assert.Equal(0, Connect.m_alertedAppointmentList.Count + Connect.m_alertedAppointmentByTime.Count);
				}
			}
			// Waits well past the one-unit timeout, so an answered reminder that was still sent
			// would show here.
			Ui.PumpUntil(() => false, 4);
			Assert.Empty(Sent());
		}

		private void StartWithDailyList(DailyAppointmentOptions options)
		{
			SettingsUtil.setUserPreference("UR", "9");
			options.Enabled = true;
			options.PhoneNumber = "5551234567";
			options.MobileEmailSuffix = "@sms.example.com";
			options.EmailAddress = "me@example.com";
			// not in the last seconds of a minute, so that a tick comes within the set minute
			Ui.PumpUntil(() => DateTime.Now.Second < 50, 12);
			// Only the minute of this value matters to the expected send, which is why the wait
			// above runs first.
			options.TimeToSendAppointments = DateTime.Now;
			options.SaveSettings();
			Start(CloseLicence);
		}

		[Fact]
		public void DailyListSendsTodaysAppointmentsOnceAtTheSetMinute()
		{
			StartWithDailyList(new DailyAppointmentOptions { SendAppointmentsForSameDay = true, UseMobileAddress = true, UseEmailAddress = true });
			// Appointments are made after start, out of order, with one for tomorrow that the
			// same-day list must leave out.
			Appointment("Late", DateTime.Today.AddHours(16));
			Appointment("Early", DateTime.Today.AddHours(8));
			Appointment("Tomorrow", DateTime.Today.AddDays(1).AddHours(8));
			Assert.True(Ui.PumpUntil(() => Sent().Length == 2, 5));
			// A second tick within the same minute would send again, so after this wait the count
			// of two shows the list went out once.
			Ui.PumpUntil(() => false, 3.5);
			string subject = "Appointment on " + DateTime.Today.DayOfWeek;
			Assert.Equal(new[] { "5551234567@sms.example.com|" + subject, "5551234567@sms.example.com|" + subject }, Sent());
			// The first message starts with Early, so the list is in start order, not creation
			// order.
			Assert.StartsWith("Early", FirstSent().Body);
		}

		[Fact]
		public void DailyListForTomorrowGoesToTheEmailAddressAndNowhereWithoutOne()
		{
			// SendAppointmentsForSameDay is left false, so the list covers tomorrow and its
			// subject names tomorrow's weekday.
			StartWithDailyList(new DailyAppointmentOptions { UseEmailAddress = true });
			Appointment("Today", DateTime.Today.AddHours(8));
			Appointment("Tomorrow", DateTime.Today.AddDays(1).AddHours(8));
			Assert.True(Ui.PumpUntil(() => Sent().Length == 1, 5));
			Assert.Equal("me@example.com|Appointment on " + DateTime.Today.AddDays(1).DayOfWeek, Sent()[0]);
			// Stopped before the second start, because Start overwrites the current add-in.
			Stop();

			// A phone number is still set, but neither address is switched on, so the list goes
			// nowhere.
			StartWithDailyList(new DailyAppointmentOptions { UseEmailAddress = false });
			Appointment("Tomorrow", DateTime.Today.AddDays(1).AddHours(8));
			Ui.PumpUntil(() => false, 4);
			Assert.Empty(Sent());
		}

		private void StartForwarding(bool enabled, int windowStartsInMinutes)
		{
			SettingsUtil.setUserPreference("UR", "9");
			ForwardingOptions options = new ForwardingOptions();
			options.Enabled = enabled;
			options.UseEmailAddress = options.SenderAddressFilterEnabled = options.SubjectWordsFilterEnabled = options.BodyWordsFilteredEnabled = options.TimeSpanEnabled = true;
			options.EmailAddress = "me@example.com";
			options.EmailAddressFilterWords = new[] { "example.com" };
			options.SubjectFilterWords = new[] { "urgent" };
			options.BodyFilterWords = new[] { "invoice" };
			// The window opens the given number of minutes from now and lasts three minutes: -1
			// puts now inside it and 5 puts now before it. ToShortTimeString drops the seconds.
			options.StartingTimeSpan = DateTime.Now.AddMinutes(windowStartsInMinutes).ToShortTimeString();
			options.EndingTimeSpan = DateTime.Now.AddMinutes(windowStartsInMinutes + 3).ToShortTimeString();
			options.SaveSettings();
			Start(CloseLicence);
		}

		[Fact]
		public void NewMailPassingEveryFilterIsForwardedOnce()
		{
			StartForwarding(true, -1);
			// Passes all three filters, matching "urgent" despite the capitals, and its
			// ReceivedTime is set an hour ahead.
			outlook.ReceiveMail("Boss", "boss@example.com", "URGENT: pay", "the invoice").ReceivedTime = DateTime.Now.AddHours(1);
			// The subject has no "urgent".
			outlook.ReceiveMail("Boss", "boss@example.com", "hello", "the invoice");
			// The sender does not contain example.com.
			outlook.ReceiveMail("Other", "other@elsewhere.org", "urgent", "the invoice");
			// The body has no "invoice".
			outlook.ReceiveMail("Boss", "boss@example.com", "urgent", "nothing");
			// Mail from the forwarding address itself passes the three filters, yet the assertion
			// below expects no forward for it.
			outlook.ReceiveMail("Me", "me@example.com", "urgent", "invoice");
			Assert.Equal(new[] { "me@example.com|Forwarded email from: Boss" }, Sent());
			// The forwarded body is "Subject: " and the original subject, a new line, then the
			// original body.
			Assert.Equal("Subject: URGENT: pay" + Environment.NewLine + "the invoice",
				FirstSent().Body);
		}

		[Fact]
		public void NewMailThatArrivesWhileEarlierMailIsForwardedIsForwardedOnItsOwnEvent()
		{
			StartForwarding(true, -1);
			outlook.ReceiveMail("Boss", "boss@example.com", "urgent 1", "the invoice");
			// the second mail came in while the first one was being forwarded; its NewMail comes now
			outlook.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox).Items.ItemAdd +=
				item => ((Outlook.MailItem)item).ReceivedTime = FirstSent().SentOn;
			outlook.ReceiveMail("Boss", "boss@example.com", "urgent 2", "the invoice");
			Assert.Equal(2, Sent().Length);
		}

		[Fact]
		public void NewMailIsNotForwardedOutsideTheTimeWindowOrWhenForwardingIsOff()
		{
			// The window starts in five minutes, so this mail arrives outside it.
			StartForwarding(true, 5);
			outlook.ReceiveMail("Boss", "boss@example.com", "urgent", "invoice");
			Stop();
			// Forwarding is off, although now falls inside the window.
			StartForwarding(false, -1);
			outlook.ReceiveMail("Boss", "boss@example.com", "urgent", "invoice");
			Assert.Empty(Sent());
		}

		[Fact]
		public void AnExpiredTrialSendsNothing()
		{
			SettingsUtil.SetAppModeKey("AM", "L");
			// Installed 20 days ago, past the 15-day trial, with 272 stored under DL.
			SettingsUtil.SetAppModeKey("ID", DateTime.Now.AddDays(-20).ToLongDateString());
			SettingsUtil.SetAppModeKey("DL", "272");
			StartWithDailyList(new DailyAppointmentOptions { SendAppointmentsForSameDay = true, UseEmailAddress = true });
			Appointment("Dentist", DateTime.Today.AddHours(15));
			new ReminderOptions { Enabled = true, SendAppointmentReminders = true, TimeoutPeriod = "0", UseEmailAddress = true, EmailAddress = "me@example.com" }.SaveSettings();
			// Pressing the button makes the add-in read the reminder options saved just above, as
			// in the toolbar test; Cancel closes the dialog it shows.
			Ui.Run(((CommandBarButton)Toolbar["ReminderForwarding"]).Execute, Ui.Press("Cancel"));
			// The reminder has no timeout and today's list is due within the minute, yet nothing
			// is sent while expired.
			outlook.FireReminder(Appointment("Dentist", DateTime.Today.AddHours(15)));
			Ui.PumpUntil(() => false, 4);
			Assert.Empty(Sent());
		}
	}
}
