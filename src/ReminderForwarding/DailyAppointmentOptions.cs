/*
 * Holds the daily appointment list's preferences under keys that start with "DailyAppointments_",
 * as ReminderOptions does. The send time is stored as short time text such as "7:00 AM"; only its
 * short time string is compared.
 */
using System;

namespace ReminderForwarding
{
	public class DailyAppointmentOptions : DestinationOptions
	{
		/// <summary>
		/// True sends today's appointments, false tomorrow's.
		/// </summary>
		public bool SendAppointmentsForSameDay;
		public DateTime TimeToSendAppointments;
		/// <summary>
		/// Kept in memory only: Connect sets it after sending and clears it on a later day.
		/// </summary>
		public bool AppointmentsHaveBeenSentToday;

		public DailyAppointmentOptions() : base("DailyAppointments")
		{
			SendAppointmentsForSameDay = Read("_same_day") == "1";
			TimeToSendAppointments = DateTime.Parse(Read("_time_to_send", "7:00 AM"));
		}

		public override void SaveSettings()
		{
			base.SaveSettings();
			Write("_same_day", SendAppointmentsForSameDay ? "1" : "0");
			Write("_time_to_send", TimeToSendAppointments.ToShortTimeString());
		}
	}
}
