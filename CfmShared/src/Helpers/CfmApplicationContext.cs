/*
 * Base application context for a Windows Forms program that owns one replaceable main form and
 * ends the thread's message loop, through ApplicationContext.OnMainFormClosed, when that form is
 * closed. Subclasses supply the form through CreateMainForm, and LoadMainForm or
 * SetUILanguageAndLoadMainForm create and show it. The exitApplicationAfterFormClosed flag stops
 * the replacement of an old form from ending the application. OnExitApplication arms a one-shot
 * timer that kills the whole process if it is still alive after the wait, and ends helper
 * processes matched by name. Static helpers hide or show the taskbar windows.
 */
namespace CfmShared.Helpers {
	using System;
	using System.Diagnostics;
	using System.Globalization;
	using System.Threading;
	using System.Windows.Forms;
	using System.Runtime;
	using NLog;
	using ZalrorioWinApiHelpers;

	public abstract class CfmApplicationContext : ApplicationContext {
		private static Logger log = LogManager.GetCurrentClassLogger();
		/// <summary>
		/// Seconds the killer timer waits after OnExitApplication before ending the process.
		/// </summary>
		const int WAIT_BEFORE_KILL_SEC = 120;

		/// <summary>
		/// MainForm is the main window of our application. When this form closes, the application stops.
		/// It's created and opened in LoadMainForm.
		/// </summary>
		
		private Form mainForm;
		private System.Threading.Timer killerTimer;

		/// <summary>
		/// Create the main form and return it
		/// </summary>
		/// <returns>Main form</returns>
		protected abstract Form CreateMainForm();

		/// <summary>
		/// Cleared while LoadMainForm swaps forms and set again once the new form is shown. If
		/// CreateMainForm or Show throws, it stays false, and closing a form then no longer exits.
		/// </summary>
		private Boolean exitApplicationAfterFormClosed = true;

		public CfmApplicationContext()
		{
		}

		/// <summary>
		/// Initializes the main form /window and displays it to the user.
		/// </summary>
		public void LoadMainForm()
		{
			exitApplicationAfterFormClosed = false;	// Prevent exitApplicationAfterFormClosed from behaving

			// Close existing form, if needed
			if(mainForm != null)
			{
				// Closing raises FormClosed on the old form; its handler sees the flag false and
				// so does not call OnMainFormClosed.
				mainForm.Close();
				mainForm = null;
			}

			// Create the main form
			mainForm = CreateMainForm();
			mainForm.FormClosed += new FormClosedEventHandler(mainForm_Closed);
			// Show main form
			mainForm.Show();

			// if we get this far, create ok and show ok...re-enable
			exitApplicationAfterFormClosed = true;
		}

		private void mainForm_Closed(Object sender, EventArgs e)
		{
			if(exitApplicationAfterFormClosed)
			{
				OnMainFormClosed(sender, e);
			}
		}

		public virtual void OnInitializeApplication(CultureInfo cultureInfo)
		{
		}

		/// <summary>
		/// Creates a timer that fires once, because a period of -1 ms disables repeats, after
		/// WAIT_BEFORE_KILL_SEC, and then ends the process from KillerTimerCallback whatever the
		/// remaining shutdown does. It then lists all processes and kills those matched by name; a
		/// failure to list or to kill one is logged and skipped.
		/// </summary>
		public virtual void OnExitApplication()
		{
			//
			// There's a random issue that prevents the application from closing
			// or stops a new version from being installed, so we're going to make
			// a timer that will forcibly kill the application if things take more
			// than X seconds after we ask to close.
			//
			killerTimer = new System.Threading.Timer( KillerTimerCallback, null, TimeSpan.FromSeconds(WAIT_BEFORE_KILL_SEC), TimeSpan.FromMilliseconds(-1) );

			//Trying to terminate Hpmuport holder process that opens port through wdh_lib
			Process[] allProc = null;
			try
			{
				allProc = Process.GetProcesses();
			}
			catch(Exception ex)
			{
				log.LogException( LogLevel.Error, "Couldn't obtain list of processes on exit", ex );
			}

			if(allProc != null)
			{
				string pName;
				foreach(Process proc in allProc)
				{
					//Terminate only hpmup procesess port holders
					pName = proc.ProcessName.ToLower();
					// Names are lowercased first, so the prefix and suffix match regardless of
					// case.
					if(pName.StartsWith("hpmup") && pName.EndsWith(".bin"))
					{
						try
						{
							proc.Kill();
						}
						catch(Exception ex)
						{
							log.LogException( LogLevel.Error, String.Format( "Couldn't terminate hp port holder process {0} " , pName), ex );
						}
					}
				}
			}
		}

		/// <summary>
		/// Runs on a thread-pool thread. It logs the IDs of this process's threads for diagnosis,
		/// then kills the current process.
		/// </summary>
		private void KillerTimerCallback( object state )
		{
			log.Debug( "++++++++++++++++++++++++++++++++++++++++++++++++++++++++++Killer entries+++++++++++++++++++++++++++++++++++++++" );

			Process procCurrent = Process.GetCurrentProcess();
			// log all the running threads for information
			foreach( ProcessThread t in procCurrent.Threads )
			{
				log.Debug( "Running thread id: {0}", t.Id );
			}

			log.Debug( "++++++++++++++++++++++++++++++++++++++++++++++++++++++++++Killer leaves+++++++++++++++++++++++++++++++++++++++" );

			log.Debug( "Killing the whole process" );
			procCurrent.Kill();

			killerTimer.Dispose();
		}

		/// <summary>
		/// Set the default culture and load main form
		/// </summary>
		/// <param name="newCulture"></param>
		public void SetUILanguageAndLoadMainForm(CultureInfo newCulture)
		{
			// Both cultures are set on the current thread, the same thread LoadMainForm then
			// builds the form on, so resources and formatting follow the new language.
			Thread.CurrentThread.CurrentUICulture = newCulture;
			Thread.CurrentThread.CurrentCulture = newCulture;
			// Only for Simplified Chinese: if no installed input language has the same culture
			// name, the user is told to add one, and the form still loads.
			if (string.Equals(Thread.CurrentThread.CurrentUICulture.Name, "zh-CN"))
			{
				// search all of the installed ime's to see if the chinese one is installed
				bool ch_keyboard_found = false;
				foreach (InputLanguage il in InputLanguage.InstalledInputLanguages)
				{
					if (String.Equals(il.Culture.Name, Thread.CurrentThread.CurrentUICulture.Name))
					{
						ch_keyboard_found = true;
						break;
					}
				}

				if (!ch_keyboard_found)
				{
					MessageBox.Show("The Chinese keyboard needs to be installed. To install, please exit to Desktop, navigate to Control Panel->Regional Settings and add the Chinese Simplified (PRC) keyboard Microsoft Pinyin.", "Missing keyboard!");
				}
			}
			// redundant but required
			InputLanguage.CurrentInputLanguage = InputLanguage.FromCulture(Thread.CurrentThread.CurrentUICulture);
			LoadMainForm();
		}

		private static int TrayWndHandle
		{
			get
			{
				// Finds the taskbar window by its window class name.
				return ZalrorioWinApiHelpers.WinApi.FindWindow("Shell_TrayWnd", "");
			}
		}
		private static int StartWndHandle
		{
			get
			{
				// Finds the separate start button window by its class and caption.
				return ZalrorioWinApiHelpers.WinApi.FindWindow("Button", "Start");
			}
		}

		/// <summary>
		/// Despite the name, true for any OS version with a major number of 6 or higher.
		/// </summary>
		private static bool IsWin7
		{
			get
			{
				OperatingSystem osInfo = System.Environment.OSVersion;
				return osInfo.Version.Major >= 6;
			}
		}

		/// <summary>
		/// Hides the tray window and, on those versions, the separate start button as well;
		/// ShowTaskbar reverses both.
		/// </summary>
		public static void HideTaskbar()
		{
			ZalrorioWinApiHelpers.WinApi.ShowWindow(TrayWndHandle, (int)ZalrorioWinApiHelpers.WinApi.ShowWindowCmdValue.SW_HIDE);
			if(IsWin7)
			{
				ZalrorioWinApiHelpers.WinApi.ShowWindow(StartWndHandle, (int)ZalrorioWinApiHelpers.WinApi.ShowWindowCmdValue.SW_HIDE);
			}
		}
		public static void ShowTaskbar()
		{
			ZalrorioWinApiHelpers.WinApi.ShowWindow(TrayWndHandle, (int)ZalrorioWinApiHelpers.WinApi.ShowWindowCmdValue.SW_SHOWNORMAL);
			if(IsWin7)
			{
				ZalrorioWinApiHelpers.WinApi.ShowWindow(StartWndHandle, (int)ZalrorioWinApiHelpers.WinApi.ShowWindowCmdValue.SW_SHOWNORMAL);
			}
		}
	}
}
