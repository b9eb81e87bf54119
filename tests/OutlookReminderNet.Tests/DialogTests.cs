/*
 * The Welcome, licence and preferences dialogs, answered as a user would.
 */
using System;
using System.Windows.Forms;
using ReminderForwarding;
using Xunit;

namespace OutlookReminderNet.Tests
{
	public class DialogTests : CleanSettings
	{
		[Fact]
		public void WelcomeRegistersOnlyWhenTheUserAccepts()
		{
			// Set to "0" first, so the check after Cancel shows that nothing was stored.
			SettingsUtil.setUserPreference("UR", "0");
			Ui.Run(() => new Welcome().ShowDialog(), Ui.Press("Cancel"));
			Assert.Equal("0", SettingsUtil.getUserPreference("UR"));
			Ui.Run(() => new Welcome().ShowDialog(), Ui.Press("Register"));
			Assert.Equal("9", SettingsUtil.getUserPreference("UR"));
		}

		[Fact]
		public void LicenceScreenShowsTheTrialAndAnUnpaidActivationChangesNothing()
		{
			SettingsUtil.SetAppModeKey("AM", "L");
			// The licence dialog takes its status from the AppMode passed by reference, not from
			// the stored install date.
			AppMode mode = new AppMode { TrialDaysLeft = 7 };
			Ui.Run(() => new UserLicenseInfo(ref mode).ShowDialog(), form =>
			{
				Assert.Contains("7 day", Ui.Find<Label>(form, "lblStatus").Text);
				Ui.Click(form, "Activate");
				Ui.Click(form, "Close");
			});
			// Activating without paying leaves the mode neither licensed nor expired, and AM keeps
			// its value.
			Assert.False(mode.Licensed || mode.Expired);
			Assert.Equal("L", SettingsUtil.GetAppModeKey("AM"));
			mode.Expired = true;
			// The status label is already filled when the constructor returns, so the form need
			// not be shown to check the expired text.
			Assert.Contains("expired", Ui.Find<Label>(new UserLicenseInfo(ref mode), "lblStatus").Text);
		}

		/// <summary>
		/// Picks the control's type from the value's type: a bool sets a checkbox, a DateTime sets
		/// a date picker, and anything else is cast to string and set as Text, which throws for
		/// other types.
		/// </summary>
		private static void Set(Form form, string name, object value)
		{
			Control control = form.Controls.Find(name, true)[0];
			if (value is bool) ((CheckBox)control).Checked = (bool)value;
			else if (value is DateTime) ((DateTimePicker)control).Value = (DateTime)value;
			else control.Text = (string)value;
		}

		[Fact]
		public void PreferencesStoreWhatIsEnteredAndKeepTheRulesDialogsFilters()
		{
			AppMode mode = new AppMode();
			Ui.Run(() => new UserPreferences(null, ref mode).ShowDialog(), form =>
			{
				Set(form, "cbReminderEnabled", true);
				Set(form, "cbTasks", true);
				Set(form, "txtTimeout", "30");
				Set(form, "txtReminderPhoneNumber", "5551234567");
				Set(form, "txtReminderMobileSuffix", "@sms.example.com");
				Set(form, "cbReminderUseMobile", true);
				Set(form, "cbDailyEnabled", true);
				// Only the time of day is compared below, as "6:15 AM".
				Set(form, "dtpDailyTime", DateTime.Parse("6:15 AM"));
				Ui.Find<RadioButton>(form, "rbToday").Checked = true;
				Set(form, "txtDailyEmailAddress", "me@example.com");
				Set(form, "cbDailyUseEmail", true);
				Set(form, "cbForwardingEnabled", true);
				Set(form, "cbTimeSpanEnabled", true);
				Set(form, "dtpStart", DateTime.Parse("9:00 AM"));
				Set(form, "dtpEnd", DateTime.Parse("5:30 PM"));
				Set(form, "txtForwardingEmailAddress", "fwd@example.com");
				Ui.Find<TabControl>(form, "tabControl1").SelectedIndex = 2;
				// The second step below answers the rules dialog that this click opens; OK is
				// pressed after that dialog closes.
				Ui.Click(form, "btnRules");
				Ui.Click(form, "OK");
			}, rules =>
			{
				Ui.Find<TextBox>(rules, "txtSubjectWord").Text = "urgent";
				Ui.Click(rules, "cmdAddSubjectWord");
				Ui.Find<CheckBox>(rules, "cbSubjectWordsFilterEnabled").Checked = true;
				Ui.Click(rules, "Save");
			});
			ReminderOptions reminders = new ReminderOptions();
			// Appointment reminders were never ticked, so they read back false while tasks read
			// true.
			Assert.True(reminders.Enabled && reminders.SendTaskReminders && reminders.UseMobileAddress && !reminders.SendAppointmentReminders);
			// MobileAddress joins the phone number and the suffix.
			Assert.Equal("30|5551234567@sms.example.com", reminders.TimeoutPeriod + "|" + reminders.MobileAddress);
			DailyAppointmentOptions daily = new DailyAppointmentOptions();
			Assert.True(daily.Enabled && daily.SendAppointmentsForSameDay && daily.UseEmailAddress && !daily.UseMobileAddress);
			Assert.Equal("6:15 AM|me@example.com", daily.TimeToSendAppointments.ToShortTimeString() + "|" + daily.EmailAddress);
			ForwardingOptions forwarding = new ForwardingOptions();
			Assert.True(forwarding.Enabled && forwarding.TimeSpanEnabled && forwarding.SubjectWordsFilterEnabled);
			Assert.Equal("9:00 AM|5:30 PM|fwd@example.com", forwarding.StartingTimeSpan + "|" + forwarding.EndingTimeSpan + "|" + forwarding.EmailAddress);
			// The subject word saved in the rules dialog survives the later OK on preferences.
			Assert.Equal(new[] { "urgent" }, forwarding.SubjectFilterWords);
		}

		[Fact]
		public void PreferencesAfterExpiryStoreNothingWhenThePurchaseIsUnpaid()
		{
			AppMode mode = new AppMode { Expired = true };
			var seen = Ui.Run(() => new UserPreferences(null, ref mode).ShowDialog(), form =>
			{
				Set(form, "cbReminderEnabled", true);
				// After expiry, OK opens a purchase prompt, which the second step answers with
				// Yes; the form stays open because nothing was paid.
				Ui.Click(form, "OK");
				Assert.True(form.Visible);
				Ui.Click(form, "Cancel");
			}, Ui.Press("Yes"));
			// seen[1] is the caption of that prompt, the second dialog shown.
			Assert.Equal("Instantly Activate", seen[1]);
			Assert.False(mode.Licensed);
			Assert.False(new ReminderOptions().Enabled);
		}
	}
}
