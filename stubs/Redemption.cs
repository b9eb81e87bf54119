/*
 * STAND-IN for the Redemption library, which can't be had here: SafeMailItem wraps an Outlook mail
 * item and sends it without Outlook's security prompt; MAPIUtils delivers what was sent. Send
 * queues the wrapped item in the Outbox of the stand-in Outlook, and DeliverNow moves every queued
 * item into Sent Items, where it can be read back.
 */
using System;
using System.Collections.Generic;
using Microsoft.Office.Interop.Outlook;

namespace Redemption
{
	public class SafeMailItem
	{
		internal static readonly List<MailItem> Queued = new List<MailItem>();

		public object Item;

		private MailItem Mail { get { return (MailItem)Item; } }

		public string Body { get { return Mail.Body; } }

		public string SenderName { get { return Mail.SenderName; } }

		public string SenderEmailAddress { get { return Mail.SenderEmailAddress; } }

		public void Send()
		{
			Mail.MoveTo(Mail.Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderOutbox));
			Queued.Add(Mail);
		}
	}

	public class SafeMailItemClass : SafeMailItem
	{
	}

	public class MAPIUtils
	{
		public void DeliverNow(int flags, int parentWindowHandle)
		{
			foreach (MailItem mail in SafeMailItem.Queued.ToArray())
			{
				SafeMailItem.Queued.Remove(mail);
				mail.SentOn = DateTime.Now;
				mail.MoveTo(mail.Application.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail));
			}
		}

		public void Cleanup()
		{
		}
	}
}
