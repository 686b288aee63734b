/*
 * After Start, polls every 500 ms on a timer thread to learn whether the foreground window belongs
 * to this process or to a process named terminal or terminal64, in any case. Only changes are
 * published: IsForeground is updated under the lock, and IsForegroundChanged is raised outside it,
 * on the timer thread. A poll that fails to resolve the window's process is skipped and keeps the
 * previous value.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using NLog;

namespace Client.GUI.Base.Hooking
{
    /// <summary>
    /// Tells whether the trading terminal or this client owns the foreground window, polling
    /// twice a second once started.
    /// </summary>
    public class ForegroundTracker
    {
        private static readonly Logger Logger = LogManager.GetLogger(nameof(ForegroundTracker));

        private static readonly string[] TerminalNames = { "terminal", "terminal64" };

        private readonly object _lock = new object();

        /// <summary>
        /// Null until Start. Holding the timer in a field keeps it from being garbage-collected
        /// while polling.
        /// </summary>
        private Timer _timer;

        private int _ownProcessId;

        public event Action<bool> IsForegroundChanged = b => { };

        public bool IsForeground { get; private set; }

        public void Start()
        {
            lock (_lock)
            {
                // A second Start call does nothing, so one instance runs at most one timer.
                if (_timer == null)
                {
                    _ownProcessId = Process.GetCurrentProcess().Id;
                    // A due time of 0 runs the first poll at once; later polls follow every 500
                    // ms.
                    _timer = new Timer(state => Poll(), null, 0, 500);
                }
            }
        }

        private void Poll()
        {
            bool isForeground;
            try
            {
                isForeground = IsTrackedWindowForeground();
            }
            catch (Exception e)
            {
                Logger.Debug(e, "Unable to find the foreground window's process");
                return;
            }

            lock (_lock)
            {
                if (isForeground == IsForeground)
                {
                    return;
                }

                IsForeground = isForeground;
            }

            // Raised outside the lock so that a slow handler does not hold up the next poll.
            IsForegroundChanged(isForeground);
        }

        private bool IsTrackedWindowForeground()
        {
            var window = GetForegroundWindow();
            if (window == IntPtr.Zero)
            {
                return false;
            }

            uint processId;
            GetWindowThreadProcessId(window, out processId);
            // The client's own windows count as tracked without looking up their process.
            if (processId == _ownProcessId)
            {
                return true;
            }

            // GetProcessById throws when the process has already exited; Poll catches that and
            // skips the tick.
            using (var process = Process.GetProcessById((int)processId))
            {
                return TerminalNames.Contains(process.ProcessName, StringComparer.OrdinalIgnoreCase);
            }
        }

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr window, out uint processId);
    }
}
