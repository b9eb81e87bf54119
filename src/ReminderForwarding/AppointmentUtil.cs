/*
 * Reads the appointments of one day from Outlook's default Calendar folder, as alert messages in
 * order of start. Like EmailUtil it keeps only the application reference, which Dispose drops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ReminderForwarding
{
	public class AppointmentUtil : IDisposable
	{
		private Outlook.Application m_applicationObject;

		public AppointmentUtil(Outlook.Application applicationObject)
		{
			m_applicationObject = applicationObject;
		}

		/// <summary>
		/// One AlertMessage for each appointment that starts on the given day, earliest first.
		/// </summary>
		public ArrayList GetAppointmentsForDay(DateTime day, DailyAppointmentOptions options)
		{
			Outlook.MAPIFolder calendar = m_applicationObject.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderCalendar);
			List<Outlook.AppointmentItem> appointments = new List<Outlook.AppointmentItem>();
			foreach (object item in calendar.Items)
			{
				Outlook.AppointmentItem appointment = item as Outlook.AppointmentItem;
				if (appointment != null && appointment.Start.Date == day.Date)
				{
					appointments.Add(appointment);
				}
			}
			ArrayList messages = new ArrayList();
			foreach (Outlook.AppointmentItem appointment in appointments.OrderBy(a => a.Start))
			{
				messages.Add(new AlertMessage(appointment, options));
			}
			return messages;
		}

		public void Dispose()
		{
			m_applicationObject = null;
		}
	}
}
