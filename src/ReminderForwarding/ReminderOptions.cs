/*
 * Holds the reminder-forwarding preferences under keys that start with "ReminderForwarding_": the
 * constructor loads everything and SaveSettings writes every field back, as ForwardingOptions does.
 */
namespace ReminderForwarding
{
	public class ReminderOptions : DestinationOptions
	{
		public bool SendAppointmentReminders;
		public bool SendRecurringAppointments;
		public bool SendTaskReminders;
		public bool SendEmailFollowUpReminders;
		/// <summary>
		/// Whole seconds an alert may stay unanswered, as text; Connect parses it.
		/// </summary>
		public string TimeoutPeriod = "";

		public ReminderOptions() : base("ReminderForwarding")
		{
			SendAppointmentReminders = Read("_appointments") == "1";
			SendRecurringAppointments = Read("_recurring_appointments") == "1";
			SendTaskReminders = Read("_tasks") == "1";
			SendEmailFollowUpReminders = Read("_email_follow_ups") == "1";
			TimeoutPeriod = Read("_timeout_period", "60");
		}

		public override void SaveSettings()
		{
			base.SaveSettings();
			Write("_appointments", SendAppointmentReminders ? "1" : "0");
			Write("_recurring_appointments", SendRecurringAppointments ? "1" : "0");
			Write("_tasks", SendTaskReminders ? "1" : "0");
			Write("_email_follow_ups", SendEmailFollowUpReminders ? "1" : "0");
			Write("_timeout_period", TimeoutPeriod);
		}
	}
}
