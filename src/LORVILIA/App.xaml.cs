using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using System;
using System.Diagnostics;
using System.Resources;
using System.Windows;
using System.Windows.Navigation;
using LORVILIA.Code.config;
using LORVILIA.Code.util;

namespace LORVILIA
{
	public partial class App : Application
	{
        public static ApplicationBar app = new ApplicationBar(); 
        /// <summary>
        /// Provides easy access to the root frame of the Phone Application.
        /// </summary>
        /// <returns>The root frame of the Phone Application.</returns>
        public PhoneApplicationFrame RootFrame { get; private set; }

		/// <summary>
		/// Constructor for the Application object.
		/// </summary>
		public App()
		{

            // Global handler for uncaught exceptions.             
            UnhandledException += Application_UnhandledException;

			// Standard Silverlight initialization
			InitializeComponent();

			// Phone-specific initialization
			InitializePhoneApplication();

			// Show graphics profiling information while debugging.
			if (Debugger.IsAttached)
			{
				// Display the current frame rate counters.
				Application.Current.Host.Settings.EnableFrameRateCounter = true;
                // Prevent the screen from turning off while under the debugger by disabling
                // the application's idle detection.
                // Caution:- Use this under debug mode only. Application that disables user idle detection will continue to run
                // and consume battery power when the user is not using the phone.
                Microsoft.Phone.Shell.PhoneApplicationService.Current.UserIdleDetectionMode = Microsoft.Phone.Shell.IdleDetectionMode.Disabled;
			}
		}

        //// Code to execute when the application is launching (eg, from Start)
        //// This code will not execute when the application is reactivated
        private void Application_Launching(object sender, LaunchingEventArgs e)
        {
            // APPLICATION_STATUES is true while the app is in the foreground and false once it is
            // deactivated or closing; all four lifecycle handlers keep it in step.
            MobileConfig.APPLICATION_STATUES = true;
        }

        //// Code to execute when the application is activated (brought to foreground)
        //// This code will not execute when the application is first launched
        private void Application_Activated(object sender, ActivatedEventArgs e)
        {
            MobileConfig.APPLICATION_STATUES = true;
        }

        //// Code to execute when the application is deactivated (sent to background)
        //// This code will not execute when the application is closing
        private void Application_Deactivated(object sender, DeactivatedEventArgs e)
        {
            // Set false on deactivation too, because a deactivated app may be tombstoned without
            // ever reaching Closing.
            MobileConfig.APPLICATION_STATUES = false;
        }

        //// Code to execute when the application is closing (eg, user hit Back)
        //// This code will not execute when the application is deactivated
        private void Application_Closing(object sender, ClosingEventArgs e)
        {
            MobileConfig.APPLICATION_STATUES = false;
        }

		// Code to execute if a navigation fails
		private void RootFrame_NavigationFailed(object sender, NavigationFailedEventArgs e)
		{
			if (Debugger.IsAttached)
			{
				// A navigation has failed; break into the debugger
				Debugger.Break();
			}
		}

		// Code to execute on Unhandled Exceptions
		private void Application_UnhandledException(object sender, ApplicationUnhandledExceptionEventArgs e)
		{
			if (Debugger.IsAttached)
			{
				// An unhandled exception has occurred; break into the debugger
				Debugger.Break();
			}
		}

        /// <summary>
        /// Ends the app by throwing a private exception type that no code outside App can catch by
        /// name, so it reaches Application_UnhandledException and the runtime shuts the app down.
        /// </summary>
        public static void Quit()
        {
            // Under the debugger this also stops at the Debugger.Break in
            // Application_UnhandledException before the app exits.
            throw new QuitException();
        }


        private class QuitException : Exception
        {
            public QuitException() { }
        }

		#region Phone application initialization

		// Avoid double-initialization
		private bool phoneApplicationInitialized = false;

		// Do not add any additional code to this method
		private void InitializePhoneApplication()
		{
			if (phoneApplicationInitialized)
				return;

			// Create the frame but don't set it as RootVisual yet; this allows the splash
			// screen to remain active until the application is ready to render.
			RootFrame = new PhoneApplicationFrame();
			// RootVisual is only set after the first navigation completes, so the splash screen
			// stays up until the first page is ready.
			RootFrame.Navigated += CompleteInitializePhoneApplication;

			// Handle navigation failures
			RootFrame.NavigationFailed += RootFrame_NavigationFailed;

			// Ensure we don't initialize again
			phoneApplicationInitialized = true;
		}

		// Do not add any additional code to this method
		private void CompleteInitializePhoneApplication(object sender, NavigationEventArgs e)
		{
			// Set the root visual to allow the application to render
			if (RootVisual != RootFrame)
				RootVisual = RootFrame;

			// Remove this handler since it is no longer needed
			RootFrame.Navigated -= CompleteInitializePhoneApplication;
		}

		#endregion

	}
}
