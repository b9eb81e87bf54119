/*
 * The ReminderForwarding library on its own, with the stand-in Outlook: sending mail, the options
 * classes, alert messages, the day's appointments, new mail, and the forwarding rules dialog.
 */
using System;
using System.Collections;
using System.Linq;
using System.Windows.Forms;
using ReminderForwarding;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookReminderNet.Tests
{
	public class LibraryTests : CleanSettings
	{
		/// <summary>
		/// A new Outlook application is made for each test, since xUnit builds a fresh instance of
		/// the class each time.
		/// </summary>
		private readonly Outlook.Application outlook = new Outlook.Application();

		private string[] Folder(Outlook.OlDefaultFolders folder)
		{
			// Lists a folder as "To|Subject|Body".
			return outlook.Session.GetDefaultFolder(folder).Items.Cast<Outlook.MailItem>().Select(m => m.To + "|" + m.Subject + "|" + m.Body).ToArray();
		}

		[Fact]
		public void SendMailDeliversEachMessageAndSkipsAShortAddressSilently()
		{
			EmailUtil util = new EmailUtil(outlook);
			Ui.Run(() =>
			{
				util.SendMail("Hello", "First body", "5551234567@sms.example.com");
				util.SendMail("Second", "Other body", "me@example.com");
				// The address "ab" gets no message and no error is raised.
				util.SendMail("Nothing", "x", "ab");
			});
			Assert.Equal(new[] { "5551234567@sms.example.com|Hello|First body", "me@example.com|Second|Other body" }, Folder(Outlook.OlDefaultFolders.olFolderSentMail));
			// Send queues each message in the Outbox and DeliverNow moves it to Sent Items, so an
			// empty Outbox shows every queued message was delivered.
			Assert.Empty(Folder(Outlook.OlDefaultFolders.olFolderOutbox));
		}

		[Fact]
		public void ForwardingOptionsReadBackWhatWasSaved()
		{
			ForwardingOptions options = new ForwardingOptions();
			// Default before anything is saved.
			Assert.Equal("8:00 AM", options.StartingTimeSpan);
			options.Enabled = options.TimeSpanEnabled = options.UseMobileAddress = options.SubjectWordsFilterEnabled = true;
			options.StartingTimeSpan = "7:30 AM";
			options.EndingTimeSpan = "6:00 PM";
			options.PhoneNumber = "5551234567";
			options.MobileEmailSuffix = "@sms.example.com";
			options.EmailAddress = "me@example.com";
			options.EmailAddressFilterWords = new[] { "boss@example.com", "hr@" };
			options.SubjectFilterWords = new[] { "urgent" };
			options.SaveSettings();

			ForwardingOptions read = new ForwardingOptions();
			Assert.True(read.Enabled && read.TimeSpanEnabled && read.UseMobileAddress && read.SubjectWordsFilterEnabled);
			// Flags never set read back false.
			Assert.False(read.UseEmailAddress || read.SenderAddressFilterEnabled || read.BodyWordsFilteredEnabled);
			Assert.Equal("7:30 AM|6:00 PM|me@example.com", read.StartingTimeSpan + "|" + read.EndingTimeSpan + "|" + read.EmailAddress);
			Assert.Equal("5551234567@sms.example.com", read.MobileAddress);
			Assert.Equal(new[] { "boss@example.com", "hr@" }, read.EmailAddressFilterWords);
			Assert.Equal(new[] { "urgent" }, read.SubjectFilterWords);
			// A word list never set reads back as an empty array.
			Assert.Empty(read.BodyFilterWords);
		}

		[Fact]
		public void MatchFoundIsACaseInsensitiveSubstringSearchAndAnEmptyListMatchesNothing()
		{
			ForwardingOptions options = new ForwardingOptions();
			options.EmailAddressFilterWords = new[] { "Boss@Example.com" };
			options.SubjectFilterWords = new[] { "zzz", "budget" };
			Assert.True(options.EmailAddressMatchFound("The.boss@example.COM"));
			Assert.False(options.EmailAddressMatchFound("someone@example.com"));
			// A match on any word in the list is enough: "zzz" misses but "budget" hits.
			Assert.True(options.SubjectWordMatchFound("Q3 BUDGET review"));
			Assert.False(options.SubjectWordMatchFound("Lunch"));
			// BodyFilterWords was never set, so it is empty and matches nothing.
			Assert.False(options.BodyWordMatchFound("anything at all"));
		}

		[Fact]
		public void ReminderAndDailyOptionsReadBackWhatWasSaved()
		{
			ReminderOptions reminders = new ReminderOptions();
			DailyAppointmentOptions daily = new DailyAppointmentOptions();
			// Defaults: a TimeoutPeriod of "60" and a daily send at 7:00 AM.
			Assert.Equal("60", reminders.TimeoutPeriod);
			Assert.Equal("7:00 AM", daily.TimeToSendAppointments.ToShortTimeString());
			reminders.Enabled = reminders.SendTaskReminders = reminders.SendRecurringAppointments = reminders.UseMobileAddress = true;
			reminders.TimeoutPeriod = "90";
			reminders.PhoneNumber = "5551234567";
			reminders.MobileEmailSuffix = "@sms.example.com";
			reminders.SaveSettings();
			daily.SendAppointmentsForSameDay = daily.UseEmailAddress = true;
			daily.EmailAddress = "me@example.com";
			daily.TimeToSendAppointments = DateTime.Parse("6:45 PM");
			daily.SaveSettings();

			reminders = new ReminderOptions();
			Assert.True(reminders.Enabled && reminders.SendTaskReminders && reminders.SendRecurringAppointments && reminders.UseMobileAddress);
			Assert.False(reminders.SendAppointmentReminders || reminders.SendEmailFollowUpReminders || reminders.UseEmailAddress);
			Assert.Equal("90", reminders.TimeoutPeriod);
			Assert.Equal("5551234567@sms.example.com", reminders.MobileAddress);
			daily = new DailyAppointmentOptions();
			Assert.True(daily.SendAppointmentsForSameDay && daily.UseEmailAddress);
			// Daily Enabled was not set, so it reads back false.
			Assert.False(daily.Enabled || daily.UseMobileAddress);
			Assert.Equal("me@example.com|6:45 PM", daily.EmailAddress + "|" + daily.TimeToSendAppointments.ToShortTimeString());
		}

		private Outlook.AppointmentItem Appointment(string subject, DateTime start, bool recurring = false)
		{
			return OutlookItems.Appointment(outlook, subject, start, recurring);
		}

		[Fact]
		public void AlertMessagesCarryTheirItemsIdSubjectAndTime()
		{
			// The expected strings below use month/day/year with a 12-hour clock.
			DateTime when = new DateTime(2026, 3, 4, 14, 30, 0);
			Outlook.AppointmentItem appointment = Appointment("Dentist", when, true);
			Outlook.TaskItem task = (Outlook.TaskItem)outlook.CreateItem(Outlook.OlItemType.olTaskItem);
			task.Subject = "Taxes";
			task.DueDate = when;
			Outlook.MailItem mail = outlook.ReceiveMail("Ann", "ann@example.com", "Call me", "body");
			mail.ReceivedTime = when;
			ReminderOptions options = new ReminderOptions();

			AlertMessage fromAppointment = new AlertMessage(appointment, options);
			AlertMessage fromTask = new AlertMessage(task, options);
			AlertMessage fromMail = new AlertMessage(mail, options);
			// The appointment is built as recurring, so Recurring reads True; the task reads
			// False.
			Assert.Equal(appointment.EntryID + "|Dentist|True", fromAppointment.EntryID + "|" + fromAppointment.Subject + "|" + fromAppointment.Recurring);
			Assert.Contains("3/4/2026 2:30 PM", fromAppointment.Message);
			Assert.Contains("Room 4", fromAppointment.Message);
			Assert.Equal(task.EntryID + "|Taxes|False", fromTask.EntryID + "|" + fromTask.Subject + "|" + fromTask.Recurring);
			Assert.Contains("3/4/2026 2:30 PM", fromTask.Message);
			Assert.Equal(mail.EntryID + "|Call me", fromMail.EntryID + "|" + fromMail.Subject);
			Assert.Contains("Ann", fromMail.Message);
			Assert.Contains("3/4/2026 2:30 PM", fromMail.Message);
		}

		[Fact]
		public void GetAppointmentsForDayReturnsThatDaysAppointmentsInStartOrder()
		{
			DateTime day = new DateTime(2026, 5, 6);
			Appointment("Late", day.AddHours(16));
			// One minute before the day starts and exactly midnight at its end both fall outside
			// the day, so only Early and Late are returned.
			Appointment("Before", day.AddMinutes(-1));
			Appointment("Early", day.AddHours(8));
			Appointment("After", day.AddDays(1));
			ArrayList messages = new AppointmentUtil(outlook).GetAppointmentsForDay(day, new DailyAppointmentOptions());
			// Results follow start time, not the order the appointments were created.
			Assert.Equal(new[] { "Early", "Late" }, messages.Cast<AlertMessage>().Select(m => m.Subject));
		}

		[Fact]
		public void GetNewEmailEntryIDsReturnsMailReceivedAfterTheTimeOldestFirst()
		{
			Outlook.MailItem old = outlook.ReceiveMail("A", "a@example.com", "old", "");
			Outlook.MailItem second = outlook.ReceiveMail("B", "b@example.com", "second", "");
			Outlook.MailItem first = outlook.ReceiveMail("C", "c@example.com", "first", "");
			// Times are set after the mails exist. Old lies 5 minutes before since; first and
			// second lie 1 and 2 minutes after.
			DateTime since = DateTime.Now;
			old.ReceivedTime = since.AddMinutes(-5);
			second.ReceivedTime = since.AddMinutes(2);
			first.ReceivedTime = since.AddMinutes(1);
			// Only mail received after since is returned, ordered by ReceivedTime rather than
			// arrival.
			Assert.Equal(new[] { first.EntryID, second.EntryID }, new EmailUtil(outlook).GetNewEmailEntryIDs(since));
		}

		/// <summary>
		/// Stores two sender addresses with the sender filter left off, and subject and body
		/// filters on.
		/// </summary>
		private static void StoreFilters()
		{
			ForwardingOptions options = new ForwardingOptions();
			options.Enabled = options.UseEmailAddress = options.SubjectWordsFilterEnabled = options.BodyWordsFilteredEnabled = true;
			options.EmailAddress = "me@example.com";
			options.EmailAddressFilterWords = new[] { "boss@example.com", "hr@example.com" };
			options.SubjectFilterWords = new[] { "urgent" };
			options.BodyFilterWords = new[] { "invoice" };
			options.SaveSettings();
		}

		[Fact]
		public void ForwardingRulesShowEditAndSaveOnlyTheFilters()
		{
			StoreFilters();
			AppMode mode = new AppMode();
			Ui.Run(() => new CustomForwardingRules(ref mode).ShowDialog(), form =>
			{
				Assert.False(Ui.Find<CheckBox>(form, "cbSendAddressFilterEnabled").Checked);
				Assert.True(Ui.Find<CheckBox>(form, "cbSubjectWordsFilterEnabled").Checked);
				ListBox subjects = Ui.Find<ListBox>(form, "lstSubject");
				TextBox subject = Ui.Find<TextBox>(form, "txtSubjectWord");
				// A blank entry is rejected, "urgent" is already in the list and is not added
				// twice, and "Budget" is added with its case kept; the text box is cleared each
				// time.
				foreach (string text in new[] { "  ", "urgent", "Budget" })
				{
					subject.Text = text;
					Ui.Click(form, "cmdAddSubjectWord");
					Assert.Equal("", subject.Text);
				}
				Assert.Equal(new[] { "urgent", "Budget" }, subjects.Items.Cast<string>());
				ListBox senders = Ui.Find<ListBox>(form, "lstEmailAddress");
				Assert.Equal(new[] { "boss@example.com", "hr@example.com" }, senders.Items.Cast<string>());
				senders.SelectedIndex = 0;
				Ui.Click(form, "cmdRemoveEmailAddress");
				Ui.Find<CheckBox>(form, "cbSendAddressFilterEnabled").Checked = true;
				Ui.Find<CheckBox>(form, "cbBodyWordsFilteredEnabled").Checked = false;
				Ui.Click(form, "Save");
			});
			ForwardingOptions read = new ForwardingOptions();
			Assert.True(read.SenderAddressFilterEnabled && read.SubjectWordsFilterEnabled && !read.BodyWordsFilteredEnabled);
			Assert.Equal(new[] { "hr@example.com" }, read.EmailAddressFilterWords);
			Assert.Equal(new[] { "urgent", "Budget" }, read.SubjectFilterWords);
			Assert.Equal(new[] { "invoice" }, read.BodyFilterWords);
			// Saving the rules leaves Enabled, UseEmailAddress and the forwarding address as they
			// were stored.
			Assert.True(read.Enabled && read.UseEmailAddress);
			Assert.Equal("me@example.com", read.EmailAddress);
		}

		[Fact]
		public void ForwardingRulesAfterExpiryOfferAPurchaseAndStoreNothingWhenUnpaid()
		{
			StoreFilters();
			AppMode mode = new AppMode { Expired = true };
			var seen = Ui.Run(() => new CustomForwardingRules(ref mode).ShowDialog(), form =>
			{
				Ui.Find<CheckBox>(form, "cbSendAddressFilterEnabled").Checked = true;
				// After expiry, Save opens the purchase prompt, answered Yes; unpaid, the dialog
				// stays open and Cancel then closes it.
				Ui.Click(form, "Save");
				Assert.True(form.Visible);
				Ui.Click(form, "Cancel");
			}, Ui.Press("Yes"));
			Assert.Equal("Instantly Activate", seen[1]);
			Assert.True(mode.Expired && !mode.Licensed);
			// The sender filter ticked before Save was not stored.
			Assert.False(new ForwardingOptions().SenderAddressFilterEnabled);
		}
	}
}
