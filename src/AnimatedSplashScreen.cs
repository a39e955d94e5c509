using System;
using System.Linq;
using System.Threading;


namespace SeqEdit
{
    /// <summary>
    /// This class will create a thread that will play the fly-in animation on the splash screen.
    /// </summary>
    internal sealed class AnimatedSplashScreen
    {

        #region Private Data Members

        private SplashScreen mSplashScreen;
        private Thread _mUpdatingSplashScreenThread;
        private readonly ManualResetEvent _mSplashShown = new ManualResetEvent(false);
        #endregion


        /// <summary>
        /// Constructor is private to force the user to create this object with the Create() static method.
        /// </summary>
        private AnimatedSplashScreen()
        {
        }

        /// <summary>
        /// This static method will create an AnimatedSplashScreen object and start the splash screen animation.
        /// </summary>
        /// <returns></returns>
        public static AnimatedSplashScreen Create()
        {
            AnimatedSplashScreen animatedSplash = new AnimatedSplashScreen();
            // Start the updating splash screen thread.

            Thread workerThread = new Thread(AnimatedSplashScreen.UpdatingSplashScreenThread);
            // The splash screen is a Windows Forms dialog, so its thread needs a single-threaded
            // apartment.
            workerThread.SetApartmentState(ApartmentState.STA);
            // As a background thread it cannot keep the process alive if Cleanup is never called.
            workerThread.IsBackground = true;
            workerThread.Start(animatedSplash);
            return animatedSplash;
        }

        /// <summary>
        /// This method will close the splash screen and wait for its thread to finish.
        /// </summary>
        public void Cleanup()
        {
            // Close must be marshalled with BeginInvoke because the form belongs to the splash
            // thread, not the caller.
            // Wait until the worker thread has set its fields and shown the form.
            _mSplashShown.WaitOne();
            CloseSplashScreenOnUIThread();
            // The wait above ensures the worker thread has already set this field and created
            // the form.
            _mUpdatingSplashScreenThread.Join();
        }

        private static void UpdatingSplashScreenThread(object screenUpdater)
        {
            // Get our AnimatedSplashScreen so that the non-static
            // fields can be accessed from this static method.
            AnimatedSplashScreen updater = (AnimatedSplashScreen)screenUpdater;
            // Recorded from inside the worker so Cleanup can join the very thread that owns the
            // form.
            updater._mUpdatingSplashScreenThread = Thread.CurrentThread;
            // Create the splashscreen that will animate.
            updater.mSplashScreen = new SplashScreen(false);
            if (updater.mSplashScreen == null)
            {
                updater._mSplashShown.Set();
                return;
            }
            updater.mSplashScreen.Shown += (sender, e) => updater._mSplashShown.Set();
            // Show the dialog.  This call will block until 
            // the splash screen is closed.
            updater.mSplashScreen.ShowDialog();
            updater._mSplashShown.Set();

        }

        private void CloseSplashScreenOnUIThread()
        {
            // BeginInvoke does not wait for Close, so the Join in Cleanup is what waits for the
            // dialog to go away.
            mSplashScreen.BeginInvoke(new Action(() =>
            {
                mSplashScreen.Close();
            }));
        }
    }
}
