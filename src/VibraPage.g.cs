// What the phone's build generates from VibraPage.xaml.
using System;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

namespace Vibra
{
    public partial class VibraPage : PhoneApplicationPage
    {
        internal Button startStopButton;
        internal Button doneButton;
        private bool _contentLoaded;

        public void InitializeComponent()
        {
            if (_contentLoaded)
            {
                return;
            }
            _contentLoaded = true;
            Application.LoadComponent(this, new Uri("/Vibra;component/VibraPage.xaml", UriKind.Relative));
            startStopButton = (Button)FindName("startStopButton");
            doneButton = (Button)FindName("doneButton");
        }
    }
}
