/*
 * Runs the vibration test screen. The first Start click creates the VibraWorker thread; later
 * clicks switch it between paused and running, and the button label flips between Start and Stop
 * to match. bFirstStart and bPaused together track whether the motor is not yet started, running
 * or paused. The "context" query value decides whether Done is shown and where it leads, and only
 * CareTestSequence gets the pass/fail page. Navigation overrides adjust the worker and flags when
 * leaving and returning, and a back exit writes a zero result and sets a shared application
 * resource flag.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using Microsoft.Phone.Controls;

namespace Vibra
{
    public partial class VibraPage : PhoneApplicationPage
    {

        /// <summary>
        /// Stays true until the first Start click. While it is true no worker thread exists, so
        /// starting must go through vibraWorker.Start rather than Resume.
        /// </summary>
        private bool bFirstStart = true;
        private bool bPaused = true;
        VibraWorker vibraWorker = new VibraWorker();

        public VibraPage()
        {
            InitializeComponent();
            // Done stays disabled until the motor has been started at least once, which
            // StartStopButton_Click enables.
            doneButton.IsEnabled = false;
        }

        protected override void OnNavigatingFrom(System.Windows.Navigation.NavigatingCancelEventArgs e)
        {
            if (e.NavigationMode == System.Windows.Navigation.NavigationMode.Back)
            {
                CareTestSequence.ProdTestData.nTestResults = 0; // failed, operator exit via back button
            }
            // vibrate stops automatically when nav'ing away - ensure pause state reflected
            if (!bPaused)
            {
                vibraWorker.Pause();
                bPaused = true;
                bFirstStart = false;
                startStopButton.Content = "Start";
            }
            else if (bPaused)
            {
                // Paused after having run: the worker is paused again and bPaused is cleared, so
                // OnNavigatedTo sets it back to true on return.
                if (bFirstStart == false)
                {
                    vibraWorker.Pause();
                    bPaused = false;
                }
                else if (bFirstStart == true)
                {
                    // Before any start this only signals the pause event, because no thread exists
                    // yet for it to release.
                    vibraWorker.Resume();
                }
            }
            base.OnNavigatingFrom(e);
        }

        protected override void OnNavigatedTo(System.Windows.Navigation.NavigationEventArgs e)
        {
            if (bPaused == true)
            {
                if (bFirstStart == true)
                {
                    vibraWorker.Resume();
                }
            }
            else
            {
                bPaused = true;
            }
            base.OnNavigatedTo(e);
        }

        protected override void OnBackKeyPress(CancelEventArgs e)
        {
            base.OnBackKeyPress(e);
            // ResourceDictionary.Add throws when the key already exists, so the old entry is
            // removed first to allow repeated back presses.
            Application.Current.Resources.Remove("TestSequenceBack");
            Application.Current.Resources.Add("TestSequenceBack", true);
        }

        private void StartStopButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                doneButton.IsEnabled = true;
                if (bFirstStart)
                {
                    bFirstStart = false;
                    bPaused = false;
                    startStopButton.Content = "Stop";
                    vibraWorker.Start();
                }
                else
                {
                    if (bPaused)
                    {
                        bPaused = false;
                        startStopButton.Content = "Stop";
                        vibraWorker.Resume();
                    }
                    else // running
                    {
                        bPaused = true;
                        startStopButton.Content = "Start";
                        vibraWorker.Pause();
                    }
                }
            }
            catch (Exception)
            {
                // no-op
            }
        }

        private void DoneButton_Click(object sender, RoutedEventArgs e)
        {
            string navString = null;

            // once started, whether vibrating or paused, stop first
            if (bFirstStart == false)
            {
                // Stop sets the shutdown event and waits for the worker thread to finish before
                // navigation continues.
                vibraWorker.Stop();
                bPaused = true; // required to distinguish state when enter from various entry points
            }
            navString = GetExitNavString();
            // An empty string means the page was not opened by the test sequence, so no forward
            // navigation happens and the page goes back instead; a GoBack requested after the
            // Navigate would replace it.
            if (navString.Length > 0)
            {
                NavigationService.Navigate(new Uri(navString, UriKind.Relative));
            }
            else if (NavigationService.CanGoBack == true)
            {
                NavigationService.GoBack();
            }
        }

        private string GetExitNavString()
        {
            string navString = "";

            if (GetRunContext() == "CareTestSequence")
            {
                navString = "/CareTestSequence;component/PassFailPage.xaml?id=Vibra Test";
            }
            return navString;
        }

        private string GetRunContext()
        {
            string runContext = "";

            // Returns an empty string when no context parameter was passed, for example on a
            // direct launch.
            if (NavigationContext.QueryString.ContainsKey("context"))
            {
                runContext = NavigationContext.QueryString["context"];
            }
            return runContext;
        }

        private void PhoneApplicationPage_Loaded(object sender, RoutedEventArgs e)
        {
            if (GetRunContext() == "CareTestSequence")
            {
                doneButton.Visibility = Visibility.Visible;
            }
        }

    }
}
