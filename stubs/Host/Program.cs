/*
 * STAND-IN for Outlook as the program that loads the add-in: it makes the stand-in Outlook
 * Application, creates the add-in from OutlookReminderNet.dll by its ProgId, connects it and
 * completes its start as Outlook does, and runs the WinForms message loop. Commands are read from
 * standard input, one a line, and run on the message loop's thread, also while a dialog is open;
 * arguments are separated by "|". The end of the input quits. Every message that is delivered is
 * printed at once. The commands are listed in README.md.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace OutlookHost
{
	/// <summary>
	/// Static fields hold the Outlook object, the add-in, a hidden control and the reminder fired
	/// last, and Main and every command share them. Main creates the control's handle before the
	/// reader thread starts, so that thread can queue each input line onto the UI thread with
	/// BeginInvoke, where it waits until a message loop pumps it. Run splits a line at its first
	/// space into a command name and "|"-separated arguments, and reports any exception as a
	/// failure instead of stopping. snooze, change and dismiss act on lastReminder, so they need an
	/// earlier remind. Dialog commands act on the form that was opened last.
	/// </summary>
	static class Program
	{
		private static Outlook.Application outlook;
		private static IDTExtensibility2 addIn;
		private static Control ui;
		private static Outlook.Reminder lastReminder;

		[STAThread]
		static void Main()
		{
			outlook = new Outlook.Application();
			Folder(Outlook.OlDefaultFolders.olFolderSentMail).Items.ItemAdd += item => Print((Outlook.MailItem)item);
			ui = new Control();
			IntPtr handle = ui.Handle;

			addIn = CreateAddIn("OutlookReminderNet.Connect");
			Array custom = new object[0];
			addIn.OnConnection(outlook, ext_ConnectMode.ext_cm_Startup, addIn, ref custom);
			new Thread(ReadCommands) { IsBackground = true }.Start();
			addIn.OnStartupComplete(ref custom);
			Application.Run();
		}

		/// <summary>
		/// Finds the class that carries the ProgId in the add-in's assembly, as Outlook finds a
		/// registered add-in, and creates it.
		/// </summary>
		private static IDTExtensibility2 CreateAddIn(string progId)
		{
			string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "OutlookReminderNet.dll");
			foreach (Type type in Assembly.LoadFrom(path).GetTypes())
			{
				ProgIdAttribute attribute = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
				if (attribute != null && attribute.Value == progId)
				{
					return (IDTExtensibility2)Activator.CreateInstance(type);
				}
			}
			throw new TypeLoadException("No class has the ProgId " + progId);
		}

		private static void ReadCommands()
		{
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string command = line.Trim();
				ui.BeginInvoke((Action)(() => Run(command)));
			}
			ui.BeginInvoke((Action)(() => Run("quit")));
		}

		private static void Run(string line)
		{
			int space = line.IndexOf(' ');
			string name = space < 0 ? line : line.Substring(0, space);
			string[] args = space < 0 ? new string[0] : line.Substring(space + 1).Split('|');
			try
			{
				switch (name)
				{
					case "":
						break;
					case "click":
						CommandBarButton button = (CommandBarButton)outlook.ActiveExplorer().CommandBars["Standard"].Controls["ReminderForwarding"];
						button.Execute();
						break;
					case "sent":
						foreach (Outlook.MailItem mail in Folder(Outlook.OlDefaultFolders.olFolderSentMail).Items)
						{
							Print(mail);
						}
						break;
					case "mail":
						Created(outlook.ReceiveMail(args[0], args[1], args[2], args[3]));
						break;
					case "appointment":
						Outlook.AppointmentItem appointment = (Outlook.AppointmentItem)outlook.CreateItem(Outlook.OlItemType.olAppointmentItem);
						appointment.Subject = args[0];
						appointment.Start = DateTime.Parse(args[1]);
						appointment.End = DateTime.Parse(args[2]);
						appointment.Location = args[3];
						appointment.IsRecurring = args.Length > 4 && args[4] == "recurring";
						appointment.Save();
						Created(appointment);
						break;
					case "task":
						Outlook.TaskItem task = (Outlook.TaskItem)outlook.CreateItem(Outlook.OlItemType.olTaskItem);
						task.Subject = args[0];
						task.DueDate = DateTime.Parse(args[1]);
						task.Save();
						Created(task);
						break;
					case "remind":
						lastReminder = outlook.FireReminder(outlook.Session.GetItemFromID(args[0]));
						break;
					case "snooze":
						lastReminder.Snooze();
						break;
					case "change":
						lastReminder.Change();
						break;
					case "dismiss":
						lastReminder.Dismiss();
						break;
					case "open":
						((Outlook.OutlookItem)outlook.Session.GetItemFromID(args[0])).Display();
						break;
					case "edit":
						((Outlook.OutlookItem)outlook.Session.GetItemFromID(args[0])).Subject = args[1];
						break;
					case "form":
						Console.WriteLine("[" + TopForm().Text + "]");
						ListControls(TopForm(), "  ");
						break;
					case "press":
						Press(TopForm(), args[0]);
						break;
					case "set":
						Set(TopForm(), args[0], args[1]);
						break;
					case "quit":
						Array custom = new object[0];
						addIn.OnBeginShutdown(ref custom);
						addIn.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
						Environment.Exit(0);
						break;
					default:
						Console.WriteLine("unknown command: " + name);
						break;
				}
			}
			catch (System.Exception err)
			{
				Console.WriteLine(name + " failed: " + err.Message);
			}
		}

		private static Outlook.MAPIFolder Folder(Outlook.OlDefaultFolders folder)
		{
			return outlook.Session.GetDefaultFolder(folder);
		}

		private static void Created(Outlook.OutlookItem item)
		{
			Console.WriteLine("created " + item.GetType().Name + " " + item.EntryID);
		}

		private static void Print(Outlook.MailItem mail)
		{
			Console.WriteLine("--- sent to: " + mail.To + Environment.NewLine + "Subject: " + mail.Subject + Environment.NewLine + mail.Body + Environment.NewLine + "---");
		}

		/// <summary>
		/// The dialog opened last, which is the one a modal loop is waiting for.
		/// </summary>
		private static Form TopForm()
		{
			if (Application.OpenForms.Count == 0)
			{
				throw new InvalidOperationException("no dialog is open");
			}
			return Application.OpenForms[Application.OpenForms.Count - 1];
		}

		private static void ListControls(Control parent, string indent)
		{
			foreach (Control control in parent.Controls)
			{
				CheckBox box = control as CheckBox;
				RadioButton radio = control as RadioButton;
				string value = box != null ? (box.Checked ? "on" : "off") : radio != null ? (radio.Checked ? "on" : "off") : control.Text;
				if (control.Name != "")
				{
					Console.WriteLine(indent + control.Name + " (" + control.GetType().Name + "): " + value);
				}
				ListControls(control, indent + "  ");
			}
		}

		private static void Press(Form form, string text)
		{
			Button button = FindButton(form, text);
			if (button == null)
			{
				throw new ArgumentException("no button " + text);
			}
			button.PerformClick();
		}

		private static Button FindButton(Control parent, string text)
		{
			foreach (Control control in parent.Controls)
			{
				if (control is Button && control.Text.Replace("&", "") == text)
				{
					return (Button)control;
				}
				Button inner = FindButton(control, text);
				if (inner != null)
				{
					return inner;
				}
			}
			return null;
		}

		private static void Set(Form form, string name, string value)
		{
			Control control = form.Controls.Find(name, true)[0];
			if (control is CheckBox)
			{
				((CheckBox)control).Checked = value == "on";
			}
			else if (control is RadioButton)
			{
				((RadioButton)control).Checked = value == "on";
			}
			else if (control is DateTimePicker)
			{
				((DateTimePicker)control).Value = DateTime.Parse(value);
			}
			else
			{
				control.Text = value;
			}
		}
	}
}
