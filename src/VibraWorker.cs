/*
 * Runs the vibration on a background thread controlled by two manual-reset events: pauseEvent
 * gates each pass of the loop and shutdownEvent ends it. Start creates the thread, and Pause and
 * Resume clear and set the gate. Stop sets both events, so a paused thread wakes, sees the
 * shutdown and exits before Join returns.
 */
using System;
using System.Linq;
using System.Threading;
using Microsoft.Devices;

namespace Vibra
{
    public class VibraWorker
    {
        Thread theThread = null;
        ManualResetEvent shutdownEvent = new ManualResetEvent(false);
        /// <summary>
        /// Created signalled so the loop vibrates as soon as Start runs the thread.
        /// </summary>
        ManualResetEvent pauseEvent = new ManualResetEvent(true);
        VibrateController vc = VibrateController.Default;

        public VibraWorker()
        {
            // no-op
        }
        
        public void Start()
        {
            theThread = new Thread(this.DoWork);
            theThread.Start();
        }
        
        public void Pause()
        {
            pauseEvent.Reset();
        }

        public void Resume()
        {
            pauseEvent.Set();
        }

        public void Stop()
        {
            shutdownEvent.Set();
            pauseEvent.Set();
            if (theThread != null)
            {
                theThread.Join();
            }
        }

        public void DoWork()
        {
            // Holds a one-second duration, which is passed on each loop pass to
            // VibrateController.Start.
            TimeSpan oneSec = new TimeSpan(0, 0, 1);

            do
            {
                pauseEvent.WaitOne(Timeout.Infinite);
                if (shutdownEvent.WaitOne(0))
                {
                    break;
                }
                vc.Start(oneSec);
            }
            while (true);
        }
    }
}
