/*
 * Drives VibraPage through the stub phone frame by navigating to URIs, tapping named buttons and
 * pressing the back key, then checks each button's Content, Visibility and IsEnabled. xUnit builds
 * a new instance for each test, so the frame and the captured output start fresh. Console.SetOut,
 * ProdTestData.nTestResults and Application.Current.Resources are static and outlive a test.
 * Output goes to a synchronized writer, so lines printed from any thread can be counted.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;
using Xunit;

namespace Vibra.Tests
{
    public class VibraPageTests
    {
        private const string Sequence = "/Vibra;component/VibraPage.xaml?context=CareTestSequence";
        private const string Other = "/CareTestSequence;component/PassFailPage.xaml";
        private readonly PhoneApplicationFrame frame = new PhoneApplicationFrame();
        private readonly StringWriter output = new StringWriter();

        public VibraPageTests()
        {
            Console.SetOut(TextWriter.Synchronized(output));
        }

        private void Go(string uri)
        {
            frame.Navigate(new Uri(uri, UriKind.Relative));
        }

        private Button Button(string name)
        {
            return (Button)frame.Content.FindName(name);
        }

        // The motor runs one second past its last Start; a Start that finds it off prints a line.
        private bool MotorTurnsOnAfter(string tap)
        {
            // Sleeping 1100 ms puts the clock past the stub's offAt: after a one-second Start at t
            // = 0, offAt is 1.0 s, so a Start at 1.1 s finds the motor off and prints.
            Thread.Sleep(1100);
            int lines = output.ToString().Length;
            frame.Tap(tap);
            // Any growth of the output within 500 ms counts, not only the motor line; false means
            // nothing was printed in time.
            return SpinWait.SpinUntil(() => output.ToString().Length > lines, 500);
        }

        [Fact]
        public void FirstTapStartsTheMotorAndEnablesDone()
        {
            Go(Sequence);
            Assert.Equal(Visibility.Visible, Button("doneButton").Visibility);
            Assert.False(Button("doneButton").IsEnabled);
            // Done is still disabled, so the stub's Tap drops this click and VibraPage stays on
            // screen for the lookups below.
            frame.Tap("doneButton");
            Assert.True(MotorTurnsOnAfter("startStopButton"));
            Assert.Equal("Stop", Button("startStopButton").Content);
            Assert.True(Button("doneButton").IsEnabled);
            frame.Tap("startStopButton");
        }

        [Fact]
        public void LaterTapsPauseAndResumeTheMotor()
        {
            Go(Sequence);
            frame.Tap("startStopButton");
            frame.Tap("startStopButton");
            Assert.Equal("Start", Button("startStopButton").Content);
            Assert.True(MotorTurnsOnAfter("startStopButton"));
            Assert.Equal("Stop", Button("startStopButton").Content);
            frame.Tap("startStopButton");
        }

        [Fact]
        public void DoneInTheSequenceShowsPassFail()
        {
            Go(Other);
            Go(Sequence);
            frame.Tap("startStopButton");
            frame.Tap("doneButton");
            // PassFailPage has no named elements, so Screen returns the bare URI, including the
            // query that Done added.
            Assert.Equal(Other + "?id=Vibra Test", frame.Screen());
        }

        [Fact]
        public void DirectLaunchKeepsDoneHidden()
        {
            Go("/Vibra;component/VibraPage.xaml");
            frame.Tap("startStopButton");
            frame.Tap("doneButton");
            Assert.Equal(Visibility.Collapsed, Button("doneButton").Visibility);
            frame.Tap("startStopButton");
            Assert.Equal("Start", Button("startStopButton").Content);
        }

        [Fact]
        public void LeavingWhileRunningPausesUntilATapOnReturn()
        {
            Go(Sequence);
            frame.Tap("startStopButton");
            // The stub keeps the same VibraPage instance on the back stack, so the back key
            // returns to it with its state rather than to a new page.
            Go(Other);
            frame.PressBackKey();
            Assert.Equal("Start", Button("startStopButton").Content);
            Assert.True(MotorTurnsOnAfter("startStopButton"));
            Assert.Equal("Stop", Button("startStopButton").Content);
            frame.Tap("startStopButton");
        }

        [Fact]
        public void LeavingBeforeStartOrWhilePausedKeepsTheNextTap()
        {
            Go(Sequence);
            Go(Other);
            frame.PressBackKey();
            frame.Tap("startStopButton");
            Assert.Equal("Stop", Button("startStopButton").Content);
            frame.Tap("startStopButton");
            Go(Other);
            frame.PressBackKey();
            frame.Tap("startStopButton");
            Assert.Equal("Stop", Button("startStopButton").Content);
            frame.Tap("startStopButton");
        }

        [Fact]
        public void BackKeyFailsTheTestAndCanBePressedAgain()
        {
            // Both static values are set first, so the asserts below see only what the back key
            // wrote.
            CareTestSequence.ProdTestData.nTestResults = 1;
            Application.Current.Resources.Remove("TestSequenceBack");
            Go(Sequence);
            // After the first back key, the second can leave Content null only if the lower page
            // is showing with an empty back stack and does not cancel.
            Go(Sequence);
            frame.PressBackKey();
            Assert.Equal(0, CareTestSequence.ProdTestData.nTestResults);
            Assert.Equal(true, Application.Current.Resources["TestSequenceBack"]);
            frame.PressBackKey();
            Assert.Null(frame.Content);
        }
    }
}
