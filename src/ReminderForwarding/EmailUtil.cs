/*
 * Sends a message through the running Outlook application by wrapping a new mail item in
 * Redemption's SafeMailItem and then having MAPIUtils deliver the queued mail at once. The class
 * keeps only the application reference, which Dispose drops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Reflection;
using Microsoft.Office.Interop.Outlook;
using Redemption;
using System.Windows.Forms;



namespace ReminderForwarding
{
	public class EmailUtil : IDisposable
	{
		private bool disposed = false;
		private Microsoft.Office.Interop.Outlook.Application m_applicationObject;
		private string m_appName = "Reminder Forwarding";

		public EmailUtil(Microsoft.Office.Interop.Outlook.Application applicationObject)
		{
			m_applicationObject = applicationObject;
		}

		/// <summary>
		/// sends an email through Outlook to live unread in the mailbox. no WARNING displayed.
		/// </summary>
		/// <param name="address"> 
		/// recipient mail address
		/// </param>
		public void SendMail(string subject, string body, string address)
		{
			SafeMailItem	outMail	= new SafeMailItem();
			MAPIUtils		util	= new MAPIUtils();// to send quickly in background w/o alert
			MailItem		item = null;
			Microsoft.Office.Core.CommandBarButton sendButton = null;

			try
			{
				// An address of two characters or fewer is skipped silently, and nothing is sent.
				if (address.Length > 2)
				{
					item = m_applicationObject.CreateItem(OlItemType.olMailItem) as MailItem;
					item.Subject	= subject; // email subject
					item.To	= address;
					item.Body		= body;
					item.Save();
					outMail.Item = item;	// assign outlook item to secured item
					outMail.Send();			// not sent until MAPIUtils sends it
					util.DeliverNow(0,0);
					util.Cleanup();

					// Looks up a built-in button by its fixed ID on the active explorer's command
					// bars and runs it if it is found; if it is not found, nothing more happens.
					sendButton = (Microsoft.Office.Core.CommandBarButton)m_applicationObject.ActiveExplorer().CommandBars.FindControl(
					Microsoft.Office.Core.MsoControlType.msoControlButton, 
					7095, 
					System.Reflection.Missing.Value, 
					System.Reflection.Missing.Value );

					if (sendButton != null)
					{	
						sendButton.Execute();
					}
				}
			}
			catch(System.Exception ex)
			{
				// Any failure, including one in the button lookup, is shown to the user in a
				// message box and is not rethrown.
				string strMessage = "An error has occurred in SendMail: " + ex.ToString();
				MessageBox.Show(strMessage, m_appName);
			}

			finally
			{
				// Releases the COM wrappers created here whether or not sending succeeded.
				if( util != null && System.Runtime.InteropServices.Marshal.IsComObject( util ) )
					System.Runtime.InteropServices.Marshal.ReleaseComObject( util );
				if( outMail != null && System.Runtime.InteropServices.Marshal.IsComObject( outMail ) )
					System.Runtime.InteropServices.Marshal.ReleaseComObject( outMail );
				if(sendButton != null && System.Runtime.InteropServices.Marshal.IsComObject(sendButton))
					System.Runtime.InteropServices.Marshal.ReleaseComObject( sendButton );
				if(item != null && System.Runtime.InteropServices.Marshal.IsComObject(item))
					System.Runtime.InteropServices.Marshal.ReleaseComObject( item );
			}

		}

		/// <summary>
		/// The entry IDs of the mail in the default Inbox received after the given time, oldest
		/// first.
		/// </summary>
		public string[] GetNewEmailEntryIDs(DateTime since)
		{
			MAPIFolder inbox = m_applicationObject.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
			List<MailItem> received = new List<MailItem>();
			foreach (object item in inbox.Items)
			{
				MailItem mail = item as MailItem;
				if (mail != null && mail.ReceivedTime > since)
				{
					received.Add(mail);
				}
			}
			return received.OrderBy(mail => mail.ReceivedTime).Select(mail => mail.EntryID).ToArray();
		}

		~EmailUtil()
		{ 
			Dispose(false);
		}



		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only drops the application reference. The disposed flag makes any later call, including
		/// the finalizer's, do nothing.
		/// </summary>
		protected virtual void Dispose(bool disposeManagedResources)
		{
			if(!this.disposed)
			{		
				// return managed objects to the garbage collector
				m_applicationObject = null;				

				this.disposed = true;
			}
		}
	}
}
