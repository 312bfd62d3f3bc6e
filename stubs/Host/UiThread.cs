// Stands in for the phone platform: the phone's one UI (main) thread, with its message queue and
// its SynchronizationContext, on which Xamarin.Forms and the app run.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace meltetix.Host
{
    /// <summary>
    /// One thread that runs posted work in order; its SynchronizationContext posts to it, so
    /// awaits started on it continue on it, as on the phone's main thread.
    /// </summary>
    public sealed class UiThread : SynchronizationContext
    {
        readonly object _lock = new object();
        readonly Queue<(SendOrPostCallback callback, object state)> _queue = new Queue<(SendOrPostCallback, object)>();
        readonly Thread _thread;
        readonly Stopwatch _clock = Stopwatch.StartNew();
        bool _running;
        long _lastActivityMs;

        /// <summary>Called after each work item, on the UI thread (the host syncs the shown pages there).</summary>
        public Action AfterWork;

        /// <summary>Called with any exception a work item lets escape (on a phone the app would crash).</summary>
        public Action<Exception> Unhandled;

        public UiThread(CultureInfo culture)
        {
            _thread = new Thread(() => Loop(culture)) { IsBackground = true, Name = "UI" };
            _thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == _thread;

        /// <summary>True while nothing is queued or running.</summary>
        public bool IsIdle
        {
            get { lock (_lock) return _queue.Count == 0 && !_running; }
        }

        /// <summary>Milliseconds since the UI thread last finished a work item or was handed one.</summary>
        public long QuietMs
        {
            get { lock (_lock) return _clock.ElapsedMilliseconds - _lastActivityMs; }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            lock (_lock)
            {
                _queue.Enqueue((d, state));
                _lastActivityMs = _clock.ElapsedMilliseconds;
                Monitor.Pulse(_lock);
            }
        }

        public void Post(Action action)
        {
            Post(_ => action(), null);
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent)
                d(state);
            else
                Invoke(() => d(state));
        }

        public override SynchronizationContext CreateCopy()
        {
            return this;
        }

        /// <summary>Runs the function on the UI thread and waits for its result; exceptions come back to the caller.</summary>
        public T Invoke<T>(Func<T> func)
        {
            if (IsCurrent)
                return func();
            T result = default(T);
            Exception error = null;
            using (var done = new ManualResetEventSlim())
            {
                Post(() =>
                {
                    try { result = func(); }
                    catch (Exception ex) { error = ex; }
                    finally { done.Set(); }
                });
                done.Wait();
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
            return result;
        }

        public void Invoke(Action action)
        {
            Invoke<object>(() => { action(); return null; });
        }

        void Loop(CultureInfo culture)
        {
            Thread.CurrentThread.CurrentCulture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
            SetSynchronizationContext(this);
            while (true)
            {
                (SendOrPostCallback callback, object state) work;
                lock (_lock)
                {
                    while (_queue.Count == 0)
                        Monitor.Wait(_lock);
                    work = _queue.Dequeue();
                    _running = true;
                }
                try
                {
                    work.callback(work.state);
                }
                catch (Exception ex)
                {
                    Unhandled?.Invoke(ex);
                }
                try
                {
                    AfterWork?.Invoke();
                }
                catch (Exception ex)
                {
                    Unhandled?.Invoke(ex);
                }
                lock (_lock)
                {
                    _running = false;
                    _lastActivityMs = _clock.ElapsedMilliseconds;
                }
            }
        }
    }
}
