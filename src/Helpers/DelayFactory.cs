/*
 * Runs an action once, after a delay, on the dispatcher of the calling thread.
 */
using System;
using System.Windows.Threading;

namespace MbusOpcServerInterface.Helpers
{
    public static class DelayFactory
    {
        public static void DelayAction(int millisecond, Action action)
        {
            var timer = new DispatcherTimer();
            timer.Tick += delegate (object s, EventArgs args)
            {
                // The action runs before Stop, so it fires on the first tick only.
                action.Invoke();
                timer.Stop();
            };

            timer.Interval = TimeSpan.FromMilliseconds(millisecond);
            timer.Start();

        }
    }
}
