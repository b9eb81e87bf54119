/*
 * One alert to be sent: the Outlook item's entry ID and subject, whether it is a recurring
 * appointment, and the plain text of the message, made from the item's own fields. The options
 * of the feature that sends it are handed in by every caller; the text reads the same for each.
 */
using System;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ReminderForwarding
{
	public class AlertMessage
	{
		public string EntryID;
		public string Subject;
		public bool Recurring;
		public string Message;

		public AlertMessage(Outlook.AppointmentItem item, DestinationOptions options)
		{
			EntryID = item.EntryID;
			Subject = item.Subject;
			Recurring = item.IsRecurring;
			Message = item.Subject + Environment.NewLine +
				"Start: " + item.Start.ToString("g") + Environment.NewLine +
				"End: " + item.End.ToString("g") + Environment.NewLine +
				"Location: " + item.Location;
		}

		public AlertMessage(Outlook.TaskItem item, DestinationOptions options)
		{
			EntryID = item.EntryID;
			Subject = item.Subject;
			Message = item.Subject + Environment.NewLine + "Due: " + item.DueDate.ToString("g");
		}

		public AlertMessage(Outlook.MailItem item, DestinationOptions options)
		{
			EntryID = item.EntryID;
			Subject = item.Subject;
			Message = item.Subject + Environment.NewLine +
				"From: " + item.SenderName + Environment.NewLine +
				"Received: " + item.ReceivedTime.ToString("g");
		}
	}
}
