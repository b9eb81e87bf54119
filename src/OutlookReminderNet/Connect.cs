/*
 * Connects to Outlook as a COM add-in and turns reminders the user leaves unanswered into outgoing
 * messages. When Outlook raises a reminder, the handler records the item in two hashtables keyed
 * by entry ID: one holds the alert and one holds the time it first fired. Any snooze, change,
 * removal, open or property change clears both tables, so only alerts the user has not touched
 * remain. A WinForms timer ticking every three seconds forwards entries older than the timeout and
 * removes them, and once a day at the chosen minute it sends the appointment list. New mail
 * received since the last check is forwarded when it passes the filters, and settings read through
 * SettingsUtil drive registration and a day-counted trial that can stop all sending.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.Collections;
using ReminderForwarding;

namespace OutlookReminderNet
{
	/// <summary>
    /// OutlookReminderNet.Connect
    /// </summary>
    [GuidAttribute("32141CAF-0FC0-4A1F-906F-A7DE57F57D12"), ProgId("OutlookReminderNet.Connect")]
	public class Connect : Object, Extensibility.IDTExtensibility2
	{
		#region Module level objects

        /// <summary>
        /// Length of the trial in days; GetAppMode uses it on first load, and GetSetDL uses it to
        /// count down and to cap the days left.
        /// </summary>
        private const int TRIAL_DAYS = 15;
        const String m_separator = ",";

        private System.Windows.Forms.Timer timer1;
        private System.ComponentModel.IContainer components;
        private Microsoft.Office.Core.CommandBarButton btnReminderForwarding;

        public static string m_appName = "Reminder Forwarding";
        private char[] m_delimiter;
        /// <summary>
        /// The three options objects start null and are built by RefreshMembers, so it must run
        /// before the timer or any event handler reads them.
        /// </summary>
        static ReminderOptions m_reminderOptions = null;
        static DailyAppointmentOptions m_dailyAppointmentOptions = null;
        static ForwardingOptions m_forwardingOptions = null;
        /// <summary>
        /// Passed by ref to the welcome, preferences and license forms, so changes they make to it
        /// are seen here.
        /// </summary>
        private static AppMode m_appMode;

        public static Microsoft.Office.Interop.Outlook.Application m_applicationObject;
        public static Microsoft.Office.Interop.Outlook.Reminders m_reminders;
        public static Microsoft.Office.Interop.Outlook.RemindersClass m_remindersClass;
        private static Microsoft.Office.Interop.Outlook.AppointmentItemClass m_lastAppointmentFired = null;
        private static Microsoft.Office.Interop.Outlook.TaskItemClass m_lastTaskFired = null;
        /// <summary>
        /// Pending alerts keyed by EntryID; each entry has a matching entry in
        /// m_alertedAppointmentByTime with the same key, and CheckForStaleMessages reads both.
        /// </summary>
        public static Hashtable m_alertedAppointmentList = null;
        /// <summary>
        /// Holds the time each pending alert first fired. A later reminder for the same EntryID
        /// does not overwrite it, so the timeout counts from the first firing.
        /// </summary>
        public static Hashtable m_alertedAppointmentByTime = null;
        /// <summary>
        /// Entry IDs already handled by the new-mail path, so an item returned by more than one
        /// check is forwarded only once.
        /// </summary>
        public static ArrayList m_processedMailEntryIds;
        public static object addInInstance;

        public static bool m_reminderForwardingEnabled = true;
        private static bool m_debug = false;
        private static string m_debugPath = null;
        /// <summary>
        /// Lower bound for the next new-mail lookup; updated after every NewMail run, including
        /// runs that fail.
        /// </summary>
        private static DateTime m_lastTimeMailWasChecked = DateTime.Now;

		#endregion

		#region Constructor, Destructor

		public Connect()
		{
        }
        #endregion

        #region Event, Function Handlers and Utility Methods

        /// <summary>
        /// Records a fired reminder as a pending alert without sending anything yet. The timer
        /// sends it later if nothing clears the tables first. Only kinds enabled in the options are
        /// recorded, and recurring appointments are dropped unless SendRecurringAppointments is
        /// set.
        /// </summary>
        public static void m_applicationObject_Reminder(object item)
        {
            Microsoft.Office.Interop.Outlook.AppointmentItem aitem = null;
            Microsoft.Office.Interop.Outlook.TaskItem titem = null;
            Microsoft.Office.Interop.Outlook.MailItem mailItem = null;

            try
            {
                if (m_reminderOptions.Enabled)
                {
                    AlertMessage alertMessage = null;
                    if (item is Microsoft.Office.Interop.Outlook.AppointmentItem && m_reminderOptions.SendAppointmentReminders)
                    {
                        aitem = item as Outlook.AppointmentItem;
                        if (aitem != null)
                        {
                            m_lastAppointmentFired = aitem as Outlook.AppointmentItemClass;
                            m_lastAppointmentFired.Open += m_lastAppointmentFired_Open;
                            m_lastAppointmentFired.PropertyChange += m_lastAppointmentFired_PropertyChange;
                            alertMessage = new AlertMessage(aitem, m_reminderOptions);
                            if (alertMessage.Recurring && !m_reminderOptions.SendRecurringAppointments)
                            {
                                // Setting the message to null here causes the recording step below
                                // to skip this recurring appointment.
                                alertMessage = null;
                            }
                        }
                    }
                    else if (item is Microsoft.Office.Interop.Outlook.TaskItem && m_reminderOptions.SendTaskReminders)
                    {
                        titem = item as Outlook.TaskItem;
                        if (titem != null)
                        {
                            m_lastTaskFired = titem as Outlook.TaskItemClass;
                            m_lastTaskFired.Open += m_lastTaskFired_Open;
                            m_lastTaskFired.PropertyChange += m_lastTaskFired_PropertyChange;
                            alertMessage = new AlertMessage(titem, m_reminderOptions);
                        }
                    }
                    else if (item is Microsoft.Office.Interop.Outlook.MailItem && m_reminderOptions.SendEmailFollowUpReminders)
                    {
                        mailItem = item as Outlook.MailItem;
                        if (mailItem != null)
                        {
                            alertMessage = new AlertMessage(mailItem, m_reminderOptions);
                        }
                    }

                    // Each table is checked on its own so that a duplicate EntryID keeps its first
                    // alert and first time, and Hashtable.Add never throws on a repeated key.
                    if (alertMessage != null)
                    {
                        if (!m_alertedAppointmentList.ContainsKey(alertMessage.EntryID))
                        {
                            m_alertedAppointmentList.Add(alertMessage.EntryID, alertMessage);
                        }
                        if (!m_alertedAppointmentByTime.ContainsKey(alertMessage.EntryID))
                        {
                            m_alertedAppointmentByTime.Add(alertMessage.EntryID, System.DateTime.Now);
                        }
                    }
                }
            }
            catch (Exception err)
            {
                String   s;
		        s = "An error has occurred in _Reminder: " + err.ToString();
		        MessageBox.Show(s, m_appName);
                if (m_debug) { TraceWrite(s); };
            }
            finally
            {
                aitem = null;
                titem = null;
            }
        }

        /// <summary>
        /// Stops the timer first so that no tick runs against fields that are being released.
        /// </summary>
        public void OnDisconnection(Extensibility.ext_DisconnectMode disconnectMode, ref Array custom)
        {
            try
            {
                timer1.Enabled = false;
                // On host shutdown Outlook calls OnBeginShutdown itself, so the button cleanup
                // runs here only for the other disconnect modes.
                if (disconnectMode != ext_DisconnectMode.ext_dm_HostShutdown)
                {
                    OnBeginShutdown(ref custom);
                }

                if (m_reminders != null && Marshal.IsComObject(m_reminders))
                {
                    Marshal.ReleaseComObject(m_reminders);
                }
                m_reminders = null;

                if (m_remindersClass != null && Marshal.IsComObject(m_remindersClass))
                {
                    Marshal.ReleaseComObject(m_remindersClass);
                }
                m_remindersClass = null;

                if (m_lastAppointmentFired != null && Marshal.IsComObject(m_lastAppointmentFired))
                {
                    Marshal.ReleaseComObject(m_lastAppointmentFired);
                }
                m_lastAppointmentFired = null;

                if (m_lastTaskFired != null && Marshal.IsComObject(m_lastTaskFired))
                {
                    Marshal.ReleaseComObject(m_lastTaskFired);
                }
                m_lastTaskFired = null;

                m_alertedAppointmentList = null;
                m_alertedAppointmentByTime = null;
                m_applicationObject = null;
                m_processedMailEntryIds = null;

                // Collecting and waiting for finalizers lets the runtime release COM wrappers that
                // are still held, after the explicit ReleaseComObject calls above.
                GC.Collect();
                GC.WaitForPendingFinalizers();

            }
            catch (Exception e)
            {
                string s = ("An error has occurred in OnDisconnect: " + e.ToString());
                System.Windows.Forms.MessageBox.Show(s, m_appName);
            }
        }

        /// <summary>
        /// Keeps Outlook's Application and this add-in's instance, creates the pending-alert tables,
        /// the app mode and the timer, and subscribes Outlook's reminder and new-mail events. When
        /// Outlook connects the add-in after its own start, the startup work follows at once.
        /// </summary>
        public void OnConnection(object application, Extensibility.ext_ConnectMode connectMode, object addInInst, ref System.Array custom)
        {
            m_applicationObject = (Outlook.Application)application;
            addInInstance = addInInst;
            m_alertedAppointmentList = new Hashtable();
            m_alertedAppointmentByTime = new Hashtable();
            m_processedMailEntryIds = new ArrayList();
            m_appMode = new AppMode();
            components = new System.ComponentModel.Container();
            timer1 = new System.Windows.Forms.Timer(components);
            timer1.Tick += new EventHandler(timer1_Tick);

            m_applicationObject.Reminder += m_applicationObject_Reminder;
            m_applicationObject.NewMail += m_applicationObject_NewMail;
            m_reminders = m_applicationObject.Reminders;
            m_remindersClass = (Outlook.RemindersClass)m_reminders;
            m_reminders.Snooze += m_reminders_Snooze;
            m_reminders.ReminderChange += m_reminders_ReminderChange;
            m_reminders.ReminderRemove += m_reminders_ReminderRemove;
            m_remindersClass.ReminderRemove += m_remindersClass_ReminderRemove;

            if (connectMode == ext_ConnectMode.ext_cm_AfterStartup)
            {
                OnStartupComplete(ref custom);
            }
        }

        /// <summary>
        /// Adds the add-in's button to the active explorer's Standard bar, then reads the app mode
        /// and runs the user's first-time flow and settings.
        /// </summary>
        public void OnStartupComplete(ref System.Array custom)
        {
            try
            {
                CommandBars cmdBars = m_applicationObject.ActiveExplorer().CommandBars;
                btnReminderForwarding = (CommandBarButton)cmdBars["Standard"].Controls.Add(MsoControlType.msoControlButton,
                    System.Reflection.Missing.Value, System.Reflection.Missing.Value, System.Reflection.Missing.Value, true);
                btnReminderForwarding.Caption = "ReminderForwarding";
                btnReminderForwarding.Click += btnReminderForwarding_Click;

                GetAppMode();
                InitializeUserSettings();
            }
            catch (Exception err)
            {
                string s = "An error has occurred in OnStartupComplete: " + err.ToString();
                MessageBox.Show(s, m_appName);
            }
        }

		public void OnAddInsUpdate(ref System.Array custom)
		{
		}

        /// <summary>
        /// Sets m_appMode from the "AM" key: "F" marks the copy as licensed, an empty value starts
        /// a new trial, and "L" computes the trial days left through GetSetDL. Any other value
        /// leaves m_appMode as it was.
        /// </summary>
        private void GetAppMode()
        {
            String am;
            am = SettingsUtil.GetAppModeKey("AM");
            if (am == "F")
            {
                //---- * FULL REGISTERED VERSION *
                m_appMode.Licensed = true;
                // A licensed copy is never marked expired, so the timer's Expired checks never
                // block it.
                m_appMode.Expired = false;
            }
            else if (am == "")
            {
                //------ * FIRST TIME LOADING *
                SettingsUtil.SetAppModeKey("AM", "L");
                // The "DL" key is stored with 257 added, so this first value reads back in
                // GetSetDL as 272 - 257 = 15, the full trial.
                SettingsUtil.SetAppModeKey("DL", "272");
                // "ID" holds the first-load date as a long date string, which GetSetDL parses back
                // as the install date.
                SettingsUtil.SetAppModeKey("ID", DateTime.Now.ToLongDateString());
                m_appMode.Licensed = false;
                m_appMode.Expired = false;
                m_appMode.TrialDaysLeft = TRIAL_DAYS;
            }
            else if (am == "L")
            {
                //------ * TRIAL VERSION *
                int dl;
                // When GetSetDL returns 0 the trial is over and Expired is set, which stops the
                // timer's sending and greys the button.
                dl = GetSetDL();
                m_appMode.Licensed = false;
                m_appMode.TrialDaysLeft = dl;
                if (dl > 0)
                {
                    //------ * TRIAL VERSION STILL VALID *
                    m_appMode.Expired = false;
                }
                else
                {
                    //------ * TRIAL VERSION EXPIRED *
                    m_appMode.Expired = true;
                }
            }
        }

        /// <summary>
        /// Returns the trial days left. The result is the smaller of the count from the install
        /// date and the value remembered from the last run, so setting the clock back cannot add
        /// days. Example: installed 5 days ago gives od = 5 and dl = 10; the stored 272 gives lsdl
        /// = 15, so dl stays 10 and 267 is written. If the clock is then set back 3 days, od = 2
        /// and dl = 13, but lsdl = 10, so dl = 10.
        /// </summary>
        private int GetSetDL()
        {
            int dl = 0;    //---- days left
            int od = 0;    //---- elapsed days

            try
            {
                //------- get install date
                DateTime installDate = DateTime.Parse(SettingsUtil.GetAppModeKey("ID"));

                //------- get days this copy has been running
                od = (int)DateDiff("d", DateTime.Now, installDate);
                // A negative elapsed count is treated as a used-up trial: od becomes TRIAL_DAYS
                // and dl becomes 0.
                if (od < 0)
                {
                    od = TRIAL_DAYS;
                }

                //------- calculate days left
                dl = TRIAL_DAYS - od;
                // dl is clamped at 0 so that a long-expired copy never stores or returns a
                // negative count.
                if (dl < 0)
                {
                    dl = 0;
                }

                //------- get days remembered last run
                int lsdl = 0;
                try
                {
                    lsdl = int.Parse(SettingsUtil.GetAppModeKey("DL"));
                    lsdl = lsdl - 257;
                }
                catch
                {
                    // A missing or unparsable "DL" value gives lsdl = 0, which forces dl to 0
                    // below and ends the trial.
                    lsdl = 0;
                }

                //------ is date changed backwards?
                if (dl > lsdl)
                {
                    dl = lsdl;
                }

                // The result is written back with the same +257 offset, so the next run reads
                // today's count as its lower bound.
                int vdl = dl + 257;
                SettingsUtil.SetAppModeKey("DL", vdl.ToString());
            }
            catch
            {
            }
            // If the install date cannot be read, the outer catch skips all writes and 0 is
            // returned, which GetAppMode treats as expired.
            return dl;
        }

        /// <summary>
        /// Runs the first-time flow when the user is not registered: Welcome, then the license
        /// screen, then Preferences. After that it loads the settings into the fields and starts
        /// the timer. Registration is read again after Welcome closes, and only a "UR" value of "9"
        /// enables reminders.
        /// </summary>
        private void InitializeUserSettings()
		{
            Boolean showLicenseScreen = false;
			try
			{
					RefreshMembers();
                    if (!UserHasRegistered())
                    {
                        // Resetting "UR" to "0" and "AM" to trial mode before Welcome means an
                        // unregistered user always starts from an unregistered trial state.
                        SettingsUtil.setUserPreference("UR", "0");
                        SettingsUtil.SetAppModeKey("AM", "L");
                        Welcome welcomeScreen = new Welcome();
                        welcomeScreen.ShowDialog();
                        welcomeScreen.Dispose();
                        welcomeScreen = null;
                        if (UserHasRegistered())
                        {
                            m_reminderOptions.Enabled = true;
                            m_reminderOptions.SaveSettings();

                            if (!m_appMode.Licensed)
                            {
                                ShowLicenseScreen();
                                // This flag prevents the license screen from opening a second time
                                // below during the same run.
                                showLicenseScreen = true;
                            }

                            UserPreferences preferencesScreen = new UserPreferences(m_applicationObject, ref m_appMode);
                            preferencesScreen.ShowDialog();
                            preferencesScreen.Dispose();
                            preferencesScreen = null;
                            // The preferences dialog saves its settings elsewhere, so the options
                            // objects are rebuilt here to pick up what the user chose.
                            RefreshMembers();
                        }
                        else
                        {
                            m_reminderOptions.Enabled = false;
                            m_reminderOptions.SaveSettings();
                        }
                    }
                ReadUserPreferencesToMembers();
                // The timer ticks every 3 seconds. This sets how soon a stale alert is sent after
                // its timeout passes, and lets the minute-based daily and midnight checks see each
                // minute.
                timer1.Interval = 3000;
                timer1.Enabled = true;
                // TraceWrite appends to debug.txt beside the add-in assembly. Until this path is
                // set, a trace write fails and shows an error box.
                m_debugPath = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location) + "\\debug.txt";
                if (!m_appMode.Licensed)
                {
                    if (showLicenseScreen == false)
                    {
                        ShowLicenseScreen();
                    }
                }

                return;
            }
            catch (Exception err)
            {
                String s;
                s = "An error has occurred in InitializeUserSettings: " + err.ToString();
                MessageBox.Show(s, m_appName);
            }
		}

        private void ShowLicenseScreen()
        {
            UserLicenseInfo screen = new UserLicenseInfo(ref m_appMode);
            screen.ShowDialog();
            screen = null;
        }
        
        /// <summary>
        /// Sets the toolbar button face to the enabled or the "disabled" icon from the
        /// ReminderForwarding.button resources. PasteFace reads the image from the clipboard, so
        /// this step replaces whatever the user had on the clipboard.
        /// </summary>
        private void SetButtonDisplayStatus(Boolean enabled)
        {
            String theDesiredResource = "ReminderForwarding";
            if (!enabled)
            {
                theDesiredResource = "disabled";
            }

            try
            {
                System.Resources.ResourceManager rm = new System.Resources.ResourceManager("ReminderForwarding.button", this.GetType().Assembly);
                System.Drawing.Icon btnimage = (System.Drawing.Icon)rm.GetObject(theDesiredResource);
                System.Drawing.Bitmap bm = btnimage.ToBitmap();

                Clipboard.SetDataObject(bm, true);
                btnReminderForwarding.PasteFace();
            }
            catch (Exception err)
            {
                string s;
                s = "An error has occurred in _Reminder: " + err.ToString();
                if (m_debug) { TraceWrite(s); };
            }
        }

        #region TraceWrite(string message)
        /// <summary>
        /// Opens the debug file in append mode for each line and closes it again, so each entry is
        /// written to disk before the method returns.
        /// </summary>
        public static void TraceWrite(string message)
        {
            System.IO.StreamWriter sw = null;
            try
            {
                sw = new System.IO.StreamWriter(m_debugPath, true);
                sw.WriteLine(System.DateTime.Now.ToString() + "    " + message);
                sw.Flush();
                sw.Close();
                sw = null;
            }
            catch (Exception err)
            {
                string s;
                s = "An error has occurred in TraceWrite: " + err.ToString();
                MessageBox.Show(s, m_appName);
            }
        }
        #endregion

        /// <summary>
        /// Removes the add-in's "ReminderForwarding" control from the active explorer's Standard
        /// command bar. If there is no active explorer, nothing is done.
        /// </summary>
        public void OnBeginShutdown(ref System.Array custom)
		{
            if (m_debug) { TraceWrite("OnBeginShutdown Started."); }
            try
            {
                if (m_applicationObject != null)
                {
                    Microsoft.Office.Interop.Outlook.Explorer expl = m_applicationObject.ActiveExplorer();
                    if (expl != null)
                    {
                        Microsoft.Office.Core.CommandBars cmdBars;
                        cmdBars = expl.CommandBars;
                        if (cmdBars != null)
                        {
                            //----delete Add-in created button
                            Microsoft.Office.Core.CommandBarControl c = cmdBars["Standard"].Controls["ReminderForwarding"];
                            if (c != null)
                            {
                                c.Delete();
                            }
                        }
                    }
                }
            }
            catch (Exception err)
            {
                string s;
                s = "An error has occurred in OnBeginShutdown: " + err.ToString();
                System.Windows.Forms.MessageBox.Show(s, m_appName);
                if (m_debug) { TraceWrite(s); };
            }
        }

        /// <summary>
        /// Opens Preferences when "UR" is "9". Otherwise it shows Welcome first and opens
        /// Preferences only if Welcome left the user registered. In either case it reloads all
        /// options afterwards, so changes take effect on the next timer tick.
        /// </summary>
        private void btnReminderForwarding_Click(Microsoft.Office.Core.CommandBarButton Ctrl, ref bool CancelDefault)
        {
            try
            {
                String strUserRegistered = SettingsUtil.getUserPreference("UR");
                if (strUserRegistered == "9")
                {
                    UserPreferences preferencesScreen = new UserPreferences(m_applicationObject, ref m_appMode);
                    preferencesScreen.ShowDialog();
                    preferencesScreen.Dispose();
                    preferencesScreen = null;
                }
                else
                {
                    Welcome welcomeScreen = new Welcome();
                    welcomeScreen.ShowDialog();
                    welcomeScreen.Dispose();
                    welcomeScreen = null;
                    strUserRegistered = SettingsUtil.getUserPreference("UR");
                    if (strUserRegistered == "9")
                    {
                        UserPreferences preferencesScreen = new UserPreferences(m_applicationObject, ref m_appMode);
                        preferencesScreen.ShowDialog();
                        preferencesScreen.Dispose();
                        preferencesScreen = null;
                    }
                }
                RefreshMembers();
                ReadUserPreferencesToMembers();
            }
            catch (Exception err)
            {
                String s;
                s = "An error has occurred in ButtonClick: " + err.ToString();
                System.Windows.Forms.MessageBox.Show(s, m_appName);
                if (m_debug) { TraceWrite(s); };
            }
        }

        /// <summary>
        /// Rebuilds the three options objects. All later reads of Enabled, addresses and filters go
        /// through these fresh instances.
        /// </summary>
        private void RefreshMembers()
        {
            m_reminderOptions = null;

            m_reminderOptions = new ReminderOptions();

            m_dailyAppointmentOptions = null;
            m_dailyAppointmentOptions = new DailyAppointmentOptions();

            m_forwardingOptions = null;
            m_forwardingOptions = new ForwardingOptions();
        }

        /// <summary>
        /// Applies the loaded settings. The "debug" value must be "true" or "false" in any case,
        /// and any other value leaves tracing unchanged. It also reloads the timeout and clears
        /// pending alerts when reminders are off. The button shows as enabled when the trial has
        /// not expired and at least one of the three features is on.
        /// </summary>
        private void ReadUserPreferencesToMembers()
        {
            try
            {
                string debugSetting = SettingsUtil.getUserPreference("debug");
                switch (debugSetting.ToLower())
                {
                    case "true":
                        m_debug = true;
                        break;
                    case "false":
                        m_debug = false;
                        break;
                }

                m_timeOut = GetExpirationTime();

                if (!m_reminderOptions.Enabled)
                {
                    //---- turned off - remove pending messages
                    ClearPendingAlerts();
                }

                if (!m_appMode.Expired)
                {
                    SetButtonDisplayStatus(m_reminderOptions.Enabled || m_dailyAppointmentOptions.Enabled || m_forwardingOptions.Enabled);
                }
                else
                {
                    SetButtonDisplayStatus(false);
                }

            }
            catch (Exception err)
            {
                String s;
                s = "An error has occurred in ReadUserPreferences: " + err.ToString();
                MessageBox.Show(s, m_appName);
                if (m_debug) { TraceWrite(s); };
            }
        
        }

        /// <summary>
        /// Sends the same subject and body to every enabled destination. With both the mobile and
        /// e-mail address enabled, two messages go out, and with neither enabled nothing is sent.
        /// </summary>
        private void SendReminder(string subject, string body)
        {
            EmailUtil emailUtil = new EmailUtil(m_applicationObject);

            if(m_reminderOptions.UseMobileAddress)
            {
                emailUtil.SendMail(subject, body, m_reminderOptions.MobileAddress);
            }
            if(m_reminderOptions.UseEmailAddress)
            {
                emailUtil.SendMail(subject, body, m_reminderOptions.EmailAddress);
            }
            emailUtil.Dispose();
            emailUtil = null;
        }

        /// <summary>
        /// Each flag is set during its own timer step so that a second tick cannot start the same
        /// work again, for example while an error message box is pumping messages.
        /// </summary>
        private Boolean m_checkingForStaleMessages = false;
        private Boolean m_sendingDailyAppointments = false;
        private DateTime m_dailyAppointmentsSentOn;
        /// <summary>
        /// Seconds an alert may stay unanswered before it is forwarded. It starts at 60 and is
        /// replaced by GetExpirationTime when preferences are read.
        /// </summary>
        private int m_timeOut = 60;

        /// <summary>
        /// Each tick first forwards stale reminder alerts, then sends the daily appointment list at
        /// most once a day. Neither step runs after the trial has expired.
        /// </summary>
        private void timer1_Tick(object sender, EventArgs e)
        {
            if (m_reminderOptions.Enabled && !m_appMode.Expired && !m_checkingForStaleMessages)
            {
                m_checkingForStaleMessages = true;
                CheckForStaleMessages();
                m_checkingForStaleMessages = false;
            }

            if (m_dailyAppointmentOptions.Enabled 
                && !m_appMode.Expired 
                && !m_sendingDailyAppointments 
                && IsTimeToSendDailyAppointments())
            {
                m_sendingDailyAppointments = true;
                try
                {
                    SendDailyAppointments();
                }
                finally
                {
                    // The sent flag is set even when there were no appointments or no address, or
                    // the send failed, so the daily list is tried only once per day.
                    m_dailyAppointmentOptions.AppointmentsHaveBeenSentToday = true;
                    m_dailyAppointmentsSentOn = System.DateTime.Today;
                    m_sendingDailyAppointments = false;
                }
            }
            // The first tick of a later day resets the daily flag, so that day's send time can
            // match again.
            if (m_dailyAppointmentsSentOn != System.DateTime.Today)
            {
                //---- reset at midnight
                m_dailyAppointmentOptions.AppointmentsHaveBeenSentToday = false;
            }
        }

        /// <summary>
        /// True only during the one minute whose short time string equals the configured send time,
        /// and only if the list has not yet been sent today. Example: a send time of 7:30 AM
        /// matches any tick from 7:30:00 to 7:30:59.
        /// </summary>
        private Boolean IsTimeToSendDailyAppointments()
        {
            Boolean status = false;
            if (!m_dailyAppointmentOptions.AppointmentsHaveBeenSentToday)
            {
                string timeToSend = m_dailyAppointmentOptions.TimeToSendAppointments.ToShortTimeString();
                string timeNow = System.DateTime.Now.ToShortTimeString();
                if (timeNow == timeToSend)
                {
                    status = true;
                }
                else
                {
                    status = false;
                }
            }
            return status;
        }

        /// <summary>
        /// Builds the appointment list for today or for tomorrow, according to
        /// SendAppointmentsForSameDay, and sends each appointment as its own message with the
        /// subject "Appointment on" followed by the weekday name. Each message goes to one address,
        /// the mobile address when it is enabled and otherwise the e-mail address, and the whole
        /// step is skipped when neither is enabled.
        /// </summary>
        private void SendDailyAppointments()
        {
            if (m_dailyAppointmentOptions.UseMobileAddress || m_dailyAppointmentOptions.UseEmailAddress)
            {
                DateTime searchDate;
                Boolean useSameDay = m_dailyAppointmentOptions.SendAppointmentsForSameDay;

                if (useSameDay)
                {
                    searchDate = System.DateTime.Today;
                }
                else
                {
                    searchDate = System.DateTime.Today.AddDays(1);
                };

                var util = new AppointmentUtil(m_applicationObject);
                ArrayList appointmentMessages = util.GetAppointmentsForDay(searchDate, m_dailyAppointmentOptions);

                // A null list sends nothing, but the AppointmentUtil is still disposed below.
                if (appointmentMessages != null)
                {
                    string forDayOfWeek;
                    if (useSameDay)
                    {
                        forDayOfWeek = System.DateTime.Today.DayOfWeek.ToString();
                    }
                    else
                    {
                        forDayOfWeek = System.DateTime.Today.AddDays(1).DayOfWeek.ToString();
                    }
                    string emailSubject = "Appointment on " + forDayOfWeek;

                    EmailUtil emailUtil = new EmailUtil(m_applicationObject);
                    for (int i = 0; i < appointmentMessages.Count; i++)
                    {
                        AlertMessage alertMessage = (AlertMessage)appointmentMessages[i];
                        if (alertMessage != null)
                        {
                            string sendToAddress = "";
                            if (m_dailyAppointmentOptions.UseMobileAddress)
                            {
                                sendToAddress = m_dailyAppointmentOptions.MobileAddress;
                            }
                            else if(m_dailyAppointmentOptions.UseEmailAddress)
                            {
                                sendToAddress = m_dailyAppointmentOptions.EmailAddress;
                            }
                            emailUtil.SendMail(emailSubject, alertMessage.Message, sendToAddress);
                        }
                    }
                    emailUtil.Dispose();
                    emailUtil = null;
                }

                util.Dispose();
                util = null;
                appointmentMessages = null;
            }
        }

        /// <summary>
        /// Returns startDate minus endDate in the unit named by the code: "m" minutes, "s" seconds,
        /// "t" ticks, "mm" milliseconds, and any unknown code gives days. Any exception returns -1.
        /// Example: "s" with a start of 10:01:05 and an end of 10:00:00 returns 65.
        /// </summary>
        private double DateDiff(string howtocompare, System.DateTime startDate, System.DateTime endDate)
        {
            double diff = 0;
            try
            {
                System.TimeSpan TS = new System.TimeSpan(startDate.Ticks - endDate.Ticks);
                switch (howtocompare.ToLower())
                {
                    case "m":
                        diff = System.Convert.ToDouble(TS.TotalMinutes);
                        break;
                    case "s":
                        diff = System.Convert.ToDouble(TS.TotalSeconds);
                        break;
                    case "t":
                        diff = System.Convert.ToDouble(TS.Ticks);
                        break;
                    case "mm":
                        diff = System.Convert.ToDouble(TS.TotalMilliseconds);
                        break;
                    case "yyyy":
                        diff = System.Convert.ToDouble(TS.TotalDays / 365);
                        break;
                    case "q":
                        diff = System.Convert.ToDouble((TS.TotalDays / 365) / 4);
                        break;
                    default:
                        diff = System.Convert.ToDouble(TS.TotalDays);
                        break;
                }
            }
            catch
            {
                diff = -1;
            }
            return diff;
        }

        /// <summary>
        /// Snoozing counts as an answer to the reminder, so every pending alert is dropped, not
        /// only the snoozed one.
        /// </summary>
        public static void m_reminders_Snooze(Microsoft.Office.Interop.Outlook.Reminder ReminderObject)
        {
            ClearPendingAlerts();
        }

        /// <summary>
        /// Forwards every pending alert whose first firing is more than m_timeOut seconds old, then
        /// removes it from both tables. Example: an alert recorded at 10:00:00 with a 60-second
        /// timeout is sent on the first tick after 10:01:00.
        /// </summary>
        private void CheckForStaleMessages()
        {
            try
            {
                if (m_debug) { TraceWrite("CheckForStaleMessages..."); }
                #region
                DateTime AppointmentExpiration;
                Double NumberOfSecondsElapsed = 0;
                Boolean removePending = false;

                // Expired keys are collected here and removed after the loop, because removing
                // entries from a Hashtable while enumerating its Keys would throw.
                ArrayList expiredMessages = new ArrayList();
                foreach (string key in m_alertedAppointmentList.Keys)
                {
                    // This cast assumes both tables hold the same keys. If a key exists only in
                    // the alert table, the cast throws and the error box is shown.
                    AppointmentExpiration = (DateTime)m_alertedAppointmentByTime[key];
                    NumberOfSecondsElapsed = DateDiff("s", DateTime.Now, AppointmentExpiration);

                    if (NumberOfSecondsElapsed > m_timeOut)
                    {
                        AlertMessage alertMessage;
                        alertMessage = (AlertMessage)m_alertedAppointmentList[key];

                        SendReminder("Reminder:" + alertMessage.Subject, alertMessage.Message);

                        if (!expiredMessages.Contains(alertMessage.EntryID))
                        {
                            expiredMessages.Add(alertMessage.EntryID);
                        }

                        removePending = true;
                    }
                }

                if (removePending)
                {
                    for (int i = 0; i < expiredMessages.Count; i++)
                    {
                        if (m_alertedAppointmentByTime.ContainsKey(expiredMessages[i]))
                        {
                            m_alertedAppointmentByTime.Remove(expiredMessages[i]);
                        }
                        if (m_alertedAppointmentList.ContainsKey(expiredMessages[i]))
                        {
                            m_alertedAppointmentList.Remove(expiredMessages[i]);
                        }
                    }
                    if (m_debug) { TraceWrite("CheckForStaleMessages: Alert(s) have been sent."); }
                }
                #endregion
            }
            catch (Exception err)
            {
                MessageBox.Show("An error has occurred: " + err.ToString(), m_appName);

		        if (m_debug) { TraceWrite("An error has occurred: in checkForStaleMessages :" + err.ToString()); }
	        }
        }

        /// <summary>
        /// Registration is stored as the "UR" preference, and only the exact string "9" counts as
        /// registered.
        /// </summary>
        private Boolean UserHasRegistered()
        {
            string strUserRegistered = SettingsUtil.getUserPreference("UR");
            Boolean blnUserRegistered = false;
            if (strUserRegistered == "9")
            {
                blnUserRegistered = true;
            }
            return blnUserRegistered;
        }

        /// <summary>
        /// Like the other Outlook item and reminder handlers below, this one treats any change as
        /// the user responding and clears all pending alerts.
        /// </summary>
        public static void m_reminders_ReminderChange(Microsoft.Office.Interop.Outlook.Reminder ReminderObject)
        {
            ClearPendingAlerts();
        }

        public static void m_reminders_ReminderRemove()
        {
            ClearPendingAlerts();
        }

        private void m_remindersClass_ReminderRemove()
        {
            ClearPendingAlerts();
        }

        private static void m_lastAppointmentFired_PropertyChange(string Name)
        {
            ClearPendingAlerts();
        }

        /// <summary>
        /// Each table is checked for null because handlers can fire after OnDisconnection has set
        /// the tables to null.
        /// </summary>
        public static void ClearPendingAlerts()
        {
            if (m_alertedAppointmentByTime != null)
            {
                m_alertedAppointmentByTime.Clear();
            }
            if (m_alertedAppointmentList != null)
            {
                m_alertedAppointmentList.Clear();
            }
        }

        private static void m_lastTaskFired_PropertyChange(string Name)
        {
            ClearPendingAlerts();
        }

        private static void m_lastAppointmentFired_Open(ref bool Cancel)
        {
            ClearPendingAlerts();
        }

        private static void m_lastTaskFired_Open(ref bool Cancel)
        {
            ClearPendingAlerts();
        }

        /// <summary>
        /// Reads TimeoutPeriod as whole seconds; an empty or non-numeric value gives the default of
        /// 60.
        /// </summary>
        private int GetExpirationTime()
        {
            int expirationTime = 60;
            try
            {
                expirationTime = Int32.Parse(m_reminderOptions.TimeoutPeriod);
            }
            catch
            {
            }
            return expirationTime;
        }

        /// <summary>
        /// Loads the mail item by entry ID from the Inbox's store and forwards it when the filters
        /// allow. The explicit cast throws if the entry is not a mail item, and the caller's catch
        /// then reports the error.
        /// </summary>
        private void ProcessEmailForwarding(string entryID)
        {
            var outlookNameSpace = m_applicationObject.GetNamespace("MAPI");

            Outlook.MAPIFolder inBox = m_applicationObject.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox);
            Outlook.MailItem mailItem;

            mailItem = (Outlook.MailItem)outlookNameSpace.GetItemFromID(entryID, inBox.StoreID);

            if (mailItem != null)
            {
                Redemption.SafeMailItem safeMail = new Redemption.SafeMailItemClass();
                safeMail.Item = mailItem;

                // This Redemption object has access to all properties of the currently selected email
                if (MailShouldBeForwarded(safeMail, mailItem))
                {
                    ForwardMail(safeMail, mailItem);
                }
                safeMail = null;
            }
            mailItem = null;
        }

        /// <summary>
        /// The subject names the sender, and the body starts with the original subject followed by
        /// the message body. The result is sent to each enabled forwarding address.
        /// </summary>
        private void ForwardMail(Redemption.SafeMailItem safeMail, Outlook.MailItem mailItem)
        {
            var subject = "Forwarded email from: " + safeMail.SenderName;
            var body = "Subject: " + mailItem.Subject + System.Environment.NewLine + safeMail.Body;

            var emailUtil = new EmailUtil(m_applicationObject);

            if (m_forwardingOptions.UseMobileAddress)
            {
                emailUtil.SendMail(subject, body, m_forwardingOptions.MobileAddress);
            }
            if (m_forwardingOptions.UseEmailAddress)
            {
                emailUtil.SendMail(subject, body, m_forwardingOptions.EmailAddress);
            }
            emailUtil.Dispose();
            emailUtil = null;
        }

        /// <summary>
        /// Returns false outside the configured time window. Every enabled filter must then match
        /// (subject words, sender address, body words), and mail is never forwarded when its sender
        /// is one of the forwarding destinations. Example: with a window from 9:00 to 17:00 and
        /// only the subject filter on, a message at 12:00 is forwarded only if
        /// SubjectWordMatchFound accepts its subject.
        /// </summary>
        private Boolean MailShouldBeForwarded(Redemption.SafeMailItem safeMail, Outlook.MailItem mailItem)
        {
            if (m_forwardingOptions.TimeSpanEnabled)
            {
                // Each time-only string parses to today's date at that time, and Now must fall
                // strictly between the two values, or, when the end is before the start, the window
                // runs past midnight and Now must be after the start or before the end. A message
                // arriving exactly at the start or end time is rejected.
                DateTime startTime = DateTime.Parse(m_forwardingOptions.StartingTimeSpan);
                DateTime endTime = DateTime.Parse(m_forwardingOptions.EndingTimeSpan);
                if (endTime < startTime
                    ? System.DateTime.Now > startTime || System.DateTime.Now < endTime
                    : System.DateTime.Now > startTime && System.DateTime.Now < endTime)
                {
                    //----- do nothing
                }
                else
                {
                    //----- return out of the method
                    return false;
                }
            }
            Boolean forwardEmail = true;

            if (m_forwardingOptions.SubjectWordsFilterEnabled)
            {
                if (!m_forwardingOptions.SubjectWordMatchFound(mailItem.Subject))
                {
                    forwardEmail = false;
                }
            }

            if (m_forwardingOptions.SenderAddressFilterEnabled)
            {
                if (!m_forwardingOptions.EmailAddressMatchFound(safeMail.SenderEmailAddress))
                {
                    forwardEmail = false;
                }
            }

            if (m_forwardingOptions.BodyWordsFilteredEnabled)
            {
                if (!m_forwardingOptions.BodyWordMatchFound(safeMail.Body))
                {
                    forwardEmail = false;
                }
            }

            // A sender equal to a destination address blocks forwarding, so mail from that address
            // is never sent back to it.
            if (m_forwardingOptions.UseEmailAddress)
            {
                if (safeMail.SenderEmailAddress == m_forwardingOptions.EmailAddress)
                {
                    forwardEmail = false;
                }
            }

            if (m_forwardingOptions.UseMobileAddress)
            {
                if (safeMail.SenderEmailAddress == m_forwardingOptions.MobileAddress)
                {
                    forwardEmail = false;
                }
            }
            return forwardEmail;
        }

        /// <summary>
        /// Handles Outlook's new-mail event by collecting the entry IDs received since the last
        /// check and forwarding each one not seen before. The ID is added to the processed list
        /// after each forward, so an item that failed is not retried on a later run.
        /// </summary>
        private void m_applicationObject_NewMail()
        {
            DateTime checkStarted = System.DateTime.Now;
            try
            {
                if (m_forwardingOptions.Enabled)
                {
                    var util = new EmailUtil(m_applicationObject);
                    //since there is no proactive event when mail REALLY arrives all we can do is retrieve a sorted collection of 
                    //new mail (since last time function ran) and process it
                    string[] entryIDs = util.GetNewEmailEntryIDs(m_lastTimeMailWasChecked);
                    util.Dispose();
                    util = null;
                    for (int i = 0; i < entryIDs.Length; i++)
                    {
                        string entryID = entryIDs[i];
                        if (!m_processedMailEntryIds.Contains(entryID))
                        {
                            ProcessEmailForwarding(entryID);
                            m_processedMailEntryIds.Add(entryID);
                        }
                    }

                }
            }
            catch (Exception err)
            {
                string s;
                s = "An error has occurred in _NewMail: " + err.ToString();
                MessageBox.Show(s, m_appName);
            }
            // The check time advances even after an error, so the next run looks only at mail
            // received since this run began.
            m_lastTimeMailWasChecked = checkStarted;
        }

        #endregion
    }
}
