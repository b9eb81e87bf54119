/*
 * Test helpers: a clean registry for each test, and a user at the screen. Ui.Run runs code that
 * opens modal dialogs and answers each dialog that comes on top with the next step; Ui.PumpUntil
 * lets the WinForms timers tick. OutlookItems saves an appointment in the stand-in's Calendar.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.Win32;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace OutlookReminderNet.Tests
{
	public abstract class CleanSettings
	{
		protected CleanSettings()
		{
			Registry.CurrentUser.DeleteSubKeyTree("Software\\ReminderForwarding", false);
		}
	}

	public static class OutlookItems
	{
		public static Outlook.AppointmentItem Appointment(Outlook.Application outlook, string subject, DateTime start, bool recurring = false)
		{
			Outlook.AppointmentItem item = (Outlook.AppointmentItem)outlook.CreateItem(Outlook.OlItemType.olAppointmentItem);
			item.Subject = subject;
			item.Start = start;
			item.End = start.AddHours(1);
			item.Location = "Room 4";
			item.IsRecurring = recurring;
			item.Save();
			return item;
		}
	}

	public static class Ui
	{
		/// <summary>
		/// Runs the action; each dialog that comes on top meanwhile gets the next step (a step may
		/// open a nested dialog, which gets the step after it). Returns the titles of the dialogs
		/// seen, in order. Fails when a step is left over or a dialog has no step.
		/// </summary>
		public static List<string> Run(Action action, params Action<Form>[] steps)
		{
			List<string> seen = new List<string>();
			HashSet<Form> handled = new HashSet<Form>();
			Exception failure = null;
			int next = 0;
			Timer timer = new Timer { Interval = 50 };
			Stopwatch watch = Stopwatch.StartNew();
			timer.Tick += delegate
			{
				if (Application.OpenForms.Count == 0) return;
				Form top = Application.OpenForms[Application.OpenForms.Count - 1];
				if (watch.Elapsed.TotalSeconds > 60)
				{
					failure = failure ?? new TimeoutException("dialog left open: " + top.Text);
					top.Close();
				}
				if (!top.Visible || !handled.Add(top)) return;
				seen.Add(top.Text);
				// The step runs from the message queue, not inside this tick, so that the timer
				// goes on ticking in a dialog that the step opens.
				top.BeginInvoke((Action)delegate
				{
					try
					{
						if (next >= steps.Length) throw new InvalidOperationException("no step for dialog " + top.Text);
						steps[next++](top);
					}
					catch (Exception err)
					{
						failure = failure ?? err;
						top.Close();
					}
				});
			};
			timer.Start();
			try
			{
				action();
			}
			finally
			{
				timer.Dispose();
			}
			if (failure != null) throw new Exception("step failed", failure);
			Assert.True(next == steps.Length, "dialogs seen: " + string.Join(", ", seen));
			return seen;
		}

		public static Action<Form> Press(string text)
		{
			return form => Click(form, text);
		}

		public static void Click(Control parent, string text)
		{
			Button button = Find<Button>(parent, text);
			Assert.True(button != null, "no button " + text + " on " + parent.Text);
			button.PerformClick();
		}

		/// <summary>
		/// The control with that name, or else the first of that type whose text is the given text.
		/// </summary>
		public static T Find<T>(Control parent, string nameOrText) where T : Control
		{
			foreach (Control control in parent.Controls)
			{
				if (control is T && (control.Name == nameOrText || control.Text.Replace("&", "") == nameOrText)) return (T)control;
				T inner = Find<T>(control, nameOrText);
				if (inner != null) return inner;
			}
			return null;
		}

		public static bool PumpUntil(Func<bool> condition, double seconds)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!condition())
			{
				if (watch.Elapsed.TotalSeconds > seconds) return false;
				Application.DoEvents();
				System.Threading.Thread.Sleep(20);
			}
			return true;
		}
	}
}
