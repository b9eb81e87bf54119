/*
 * STAND-IN for the host program, not Outlook itself: the parts of Outlook's object model
 * (Microsoft.Office.Interop.Outlook), of Office's command bars (Microsoft.Office.Core) and of the
 * add-in interface (Extensibility) that the add-in calls. It keeps mail, appointments and tasks in
 * memory in default folders, and raises Outlook's events when the host program in Host/ or a test
 * asks it to (FireReminder, ReceiveMail, Reminder.Snooze/Dismiss/Change, item Display and edits).
 * Nothing here is a COM object.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Extensibility
{
	public enum ext_ConnectMode { ext_cm_AfterStartup = 0, ext_cm_Startup = 1 }

	public enum ext_DisconnectMode { ext_dm_HostShutdown = 0, ext_dm_UserClosed = 1 }

	public interface IDTExtensibility2
	{
		void OnConnection(object application, ext_ConnectMode connectMode, object addInInst, ref Array custom);
		void OnDisconnection(ext_DisconnectMode disconnectMode, ref Array custom);
		void OnAddInsUpdate(ref Array custom);
		void OnStartupComplete(ref Array custom);
		void OnBeginShutdown(ref Array custom);
	}
}

namespace Microsoft.Office.Core
{
	public enum MsoControlType { msoControlButton = 1 }

	public delegate void CommandBarButtonClickHandler(CommandBarButton Ctrl, ref bool CancelDefault);

	/// <summary>
	/// The explorer's bars; the stand-in has only the "Standard" bar, which starts empty.
	/// </summary>
	public class CommandBars
	{
		private readonly List<CommandBar> bars = new List<CommandBar> { new CommandBar("Standard") };

		public CommandBar this[object name]
		{
			get { return bars.Find(bar => bar.Name == (string)name); }
		}

		/// <summary>
		/// The first control of that type and id on any bar, or null; tag and visibility are not kept.
		/// </summary>
		public CommandBarControl FindControl(object type, object id, object tag, object visible)
		{
			foreach (CommandBar bar in bars)
			{
				foreach (CommandBarControl control in bar.Controls)
				{
					if (type is MsoControlType && id is int && control.Id == (int)id)
					{
						return control;
					}
				}
			}
			return null;
		}
	}

	public class CommandBar
	{
		public readonly string Name;
		public readonly CommandBarControls Controls;

		public CommandBar(string name)
		{
			Name = name;
			Controls = new CommandBarControls();
		}
	}

	public class CommandBarControls : IEnumerable
	{
		private readonly List<CommandBarControl> controls = new List<CommandBarControl>();

		public int Count { get { return controls.Count; } }

		/// <summary>
		/// Adds a button at the end; an id that is not a number gives 1, the id of custom controls.
		/// </summary>
		public CommandBarControl Add(object type, object id, object parameter, object before, object temporary)
		{
			CommandBarButton button = new CommandBarButton(this, id is int ? (int)id : 1);
			controls.Add(button);
			return button;
		}

		/// <summary>
		/// The control with that caption, or null when there is none.
		/// </summary>
		public CommandBarControl this[object caption]
		{
			get { return controls.Find(control => control.Caption == (string)caption); }
		}

		internal void Remove(CommandBarControl control)
		{
			controls.Remove(control);
		}

		public IEnumerator GetEnumerator()
		{
			return controls.GetEnumerator();
		}
	}

	public class CommandBarControl
	{
		private readonly CommandBarControls owner;
		public readonly int Id;
		public string Caption = "";

		internal CommandBarControl(CommandBarControls owner, int id)
		{
			this.owner = owner;
			Id = id;
		}

		public void Delete()
		{
			owner.Remove(this);
		}
	}

	public class CommandBarButton : CommandBarControl
	{
		public event CommandBarButtonClickHandler Click;
		private System.Drawing.Image face;

		internal CommandBarButton(CommandBarControls owner, int id) : base(owner, id)
		{
		}

		/// <summary>
		/// Clicks the button: raises Click.
		/// </summary>
		public void Execute()
		{
			bool cancelDefault = false;
			if (Click != null)
			{
				Click(this, ref cancelDefault);
			}
		}

		/// <summary>
		/// Takes the face from the clipboard. Mono's clipboard carries no images, so under Mono the
		/// face stays as it was.
		/// </summary>
		public void PasteFace()
		{
			System.Drawing.Image image = System.Windows.Forms.Clipboard.GetImage();
			if (image != null)
			{
				face = image;
			}
		}
	}
}

namespace Microsoft.Office.Interop.Outlook
{
	public enum OlItemType { olMailItem = 0, olAppointmentItem = 1, olTaskItem = 3 }

	public enum OlDefaultFolders
	{
		olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6, olFolderCalendar = 9, olFolderTasks = 13, olFolderDrafts = 16
	}

	public delegate void ItemOpenHandler(ref bool Cancel);

	public class Application
	{
		public event Action<object> Reminder;
		public event Action NewMail;

		public readonly NameSpace Session;
		public readonly Reminders Reminders = new RemindersClass();
		private readonly Explorer explorer = new Explorer();

		public Application()
		{
			Session = new NameSpace();
		}

		public NameSpace GetNamespace(string type)
		{
			return Session;
		}

		public Explorer ActiveExplorer()
		{
			return explorer;
		}

		/// <summary>
		/// A new, unsaved item of that kind; Save puts it in its default folder.
		/// </summary>
		public object CreateItem(OlItemType type)
		{
			switch (type)
			{
				case OlItemType.olAppointmentItem:
					return new AppointmentItemClass(this);
				case OlItemType.olTaskItem:
					return new TaskItemClass(this);
				default:
					return new MailItem(this);
			}
		}

		/// <summary>
		/// Mail arriving from outside: it lands in the Inbox, received now, and NewMail is raised.
		/// </summary>
		public MailItem ReceiveMail(string senderName, string senderEmailAddress, string subject, string body)
		{
			MailItem mail = new MailItem(this);
			mail.SenderName = senderName;
			mail.SenderEmailAddress = senderEmailAddress;
			mail.Subject = subject;
			mail.Body = body;
			mail.ReceivedTime = DateTime.Now;
			mail.MoveTo(Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox));
			if (NewMail != null)
			{
				NewMail();
			}
			return mail;
		}

		/// <summary>
		/// A reminder coming due for the item: it joins Reminders, and Reminder is raised.
		/// </summary>
		public Reminder FireReminder(object item)
		{
			Reminder reminder = Reminders.Add(item);
			if (Reminder != null)
			{
				Reminder(item);
			}
			return reminder;
		}
	}

	public class Explorer
	{
		public readonly Microsoft.Office.Core.CommandBars CommandBars = new Microsoft.Office.Core.CommandBars();
	}

	/// <summary>
	/// The one store: a default folder of each kind.
	/// </summary>
	public class NameSpace
	{
		private readonly Dictionary<OlDefaultFolders, MAPIFolder> folders = new Dictionary<OlDefaultFolders, MAPIFolder>();

		internal NameSpace()
		{
			foreach (OlDefaultFolders kind in Enum.GetValues(typeof(OlDefaultFolders)))
			{
				folders[kind] = new MAPIFolder(kind.ToString().Substring(8));
			}
		}

		public MAPIFolder GetDefaultFolder(OlDefaultFolders folder)
		{
			return folders[folder];
		}

		/// <summary>
		/// The item with that entry ID in any folder; an unknown ID throws, as Outlook does.
		/// </summary>
		public object GetItemFromID(string entryID, object storeID = null)
		{
			foreach (MAPIFolder folder in folders.Values)
			{
				foreach (OutlookItem item in folder.Items)
				{
					if (item.EntryID == entryID)
					{
						return item;
					}
				}
			}
			throw new ArgumentException("The item could not be found: " + entryID);
		}
	}

	public class MAPIFolder
	{
		public readonly string Name;
		public readonly string StoreID = "STAND-IN STORE";
		public readonly Items Items = new Items();

		internal MAPIFolder(string name)
		{
			Name = name;
		}
	}

	/// <summary>
	/// A folder's items, oldest first; ItemAdd is raised for each item that comes in.
	/// </summary>
	public class Items : IEnumerable
	{
		public event Action<object> ItemAdd;
		private readonly List<OutlookItem> items = new List<OutlookItem>();

		public int Count { get { return items.Count; } }

		public object this[int index]
		{
			get { return items[index - 1]; }
		}

		internal void Add(OutlookItem item)
		{
			items.Add(item);
			if (ItemAdd != null)
			{
				ItemAdd(item);
			}
		}

		internal void Remove(OutlookItem item)
		{
			items.Remove(item);
		}

		public IEnumerator GetEnumerator()
		{
			return items.ToArray().GetEnumerator();
		}
	}

	/// <summary>
	/// What every item has: its own entry ID, a subject, the folder it is in, and the Open and
	/// PropertyChange events (Display opens it; setting Subject raises PropertyChange).
	/// </summary>
	public abstract class OutlookItem
	{
		public event ItemOpenHandler Open;
		public event Action<string> PropertyChange;

		public readonly Application Application;
		public readonly string EntryID = Guid.NewGuid().ToString("N").ToUpper();
		private readonly OlDefaultFolders defaultFolder;
		private MAPIFolder parent;
		private string subject = "";

		internal OutlookItem(Application application, OlDefaultFolders defaultFolder)
		{
			Application = application;
			this.defaultFolder = defaultFolder;
		}

		public string Subject
		{
			get { return subject; }
			set
			{
				subject = value;
				if (PropertyChange != null)
				{
					PropertyChange("Subject");
				}
			}
		}

		public void Save()
		{
			if (parent == null)
			{
				MoveTo(Application.Session.GetDefaultFolder(defaultFolder));
			}
		}

		public void Display()
		{
			bool cancel = false;
			if (Open != null)
			{
				Open(ref cancel);
			}
		}

		internal void MoveTo(MAPIFolder folder)
		{
			if (parent != null)
			{
				parent.Items.Remove(this);
			}
			parent = folder;
			folder.Items.Add(this);
		}
	}

	public class MailItem : OutlookItem
	{
		public string To = "";
		public string Body = "";
		public string SenderName = "";
		public string SenderEmailAddress = "";
		public DateTime ReceivedTime;
		public DateTime SentOn;

		internal MailItem(Application application) : base(application, OlDefaultFolders.olFolderDrafts)
		{
		}
	}

	public class AppointmentItem : OutlookItem
	{
		public DateTime Start;
		public DateTime End;
		public string Location = "";
		public bool IsRecurring;

		internal AppointmentItem(Application application) : base(application, OlDefaultFolders.olFolderCalendar)
		{
		}
	}

	public class AppointmentItemClass : AppointmentItem
	{
		internal AppointmentItemClass(Application application) : base(application)
		{
		}
	}

	public class TaskItem : OutlookItem
	{
		public DateTime DueDate;

		internal TaskItem(Application application) : base(application, OlDefaultFolders.olFolderTasks)
		{
		}
	}

	public class TaskItemClass : TaskItem
	{
		internal TaskItemClass(Application application) : base(application)
		{
		}
	}

	/// <summary>
	/// The reminders that are due; Snooze, ReminderChange and ReminderRemove are raised by the
	/// Reminder that is snoozed, changed or dismissed.
	/// </summary>
	public class Reminders
	{
		public event Action<Reminder> Snooze;
		public event Action<Reminder> ReminderChange;
		public event Action ReminderRemove;
		private readonly List<Reminder> reminders = new List<Reminder>();

		public int Count { get { return reminders.Count; } }

		internal Reminder Add(object item)
		{
			Reminder reminder = new Reminder(this, item);
			reminders.Add(reminder);
			return reminder;
		}

		internal void OnSnooze(Reminder reminder)
		{
			if (Snooze != null)
			{
				Snooze(reminder);
			}
		}

		internal void OnChange(Reminder reminder)
		{
			if (ReminderChange != null)
			{
				ReminderChange(reminder);
			}
		}

		/// <summary>
		/// Drops the reminder; ReminderRemove is raised only when it was still listed.
		/// </summary>
		internal void Remove(Reminder reminder)
		{
			if (reminders.Remove(reminder) && ReminderRemove != null)
			{
				ReminderRemove();
			}
		}
	}

	public class RemindersClass : Reminders
	{
	}

	public class Reminder
	{
		private readonly Reminders owner;
		public readonly object Item;

		internal Reminder(Reminders owner, object item)
		{
			this.owner = owner;
			Item = item;
		}

		public void Snooze()
		{
			owner.OnSnooze(this);
		}

		/// <summary>
		/// The user moves the reminder's time: raises ReminderChange.
		/// </summary>
		public void Change()
		{
			owner.OnChange(this);
		}

		public void Dismiss()
		{
			owner.Remove(this);
		}
	}
}
