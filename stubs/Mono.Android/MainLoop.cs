// Stand-in for Android's main (UI) thread and its Looper, part of the Xamarin.Forms.Platform.Android stand-in.
// One dedicated thread runs posted callbacks in order and delayed ones when due, under its own
// SynchronizationContext (so `await` on it comes back to it). The host drives the app through Run and WaitUntilIdle.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;

namespace Xamarin.Forms.Platform.Android
{
    public static class MainLoop
    {
        sealed class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => MainLoop.Post(() => d(state));
            public override void Send(SendOrPostCallback d, object state) => Run(() => d(state));
            public override SynchronizationContext CreateCopy() => this;
        }

        static readonly object gate = new object();
        static readonly Queue<Action> queue = new Queue<Action>();
        static readonly List<(long due, long seq, Action action)> timers = new List<(long, long, Action)>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static readonly List<Exception> errors = new List<Exception>();
        static Thread thread;
        static bool busy;
        static long executed, seq, idleSeen;

        /// <summary>The loop's context (what SynchronizationContext.Current is on the loop thread).</summary>
        public static SynchronizationContext Context { get; } = new LoopContext();
        public static bool IsRunning => thread != null;
        public static bool IsMainThread => Thread.CurrentThread == thread;

        /// <summary>Exceptions that escaped a callback (Android would crash; here they are printed and kept).</summary>
        public static IReadOnlyList<Exception> UnhandledExceptions { get { lock (errors) return errors.ToArray(); } }

        /// <summary>Runs on the loop each time its queue drains after some work (used to find new views and pages).</summary>
        internal static event Action Idle;

        /// <summary>Starts the loop thread (once).</summary>
        public static void Start()
        {
            lock (gate)
            {
                if (thread != null) return;
                thread = new Thread(Loop) { IsBackground = true, Name = "main" };
                thread.Start();
            }
        }

        public static void Post(Action action)
        {
            Start();
            lock (gate) { queue.Enqueue(action); Monitor.PulseAll(gate); }
        }

        public static void PostDelayed(TimeSpan delay, Action action)
        {
            Start();
            lock (gate)
            {
                timers.Add((clock.ElapsedTicks + (long)(delay.TotalSeconds * Stopwatch.Frequency), seq++, action));
                Monitor.PulseAll(gate);
            }
        }

        /// <summary>Runs <paramref name="action"/> on the loop and waits for it (inline when already on the loop).</summary>
        public static void Run(Action action) => Run<object>(() => { action(); return null; });

        public static T Run<T>(Func<T> func)
        {
            if (typeof(Task).IsAssignableFrom(typeof(T))) throw new ArgumentException("Use MainLoop.Invoke for async work");
            if (IsMainThread) return func();
            return Invoke(() => Task.FromResult(func()));
        }

        /// <summary>Starts <paramref name="func"/> on the loop and waits until its task ends (its awaits continue on the loop).</summary>
        public static void Invoke(Func<Task> func, TimeSpan? timeout = null) =>
            Invoke<object>(async () => { await func(); return null; }, timeout);

        public static T Invoke<T>(Func<Task<T>> func, TimeSpan? timeout = null)
        {
            if (IsMainThread) throw new InvalidOperationException("MainLoop.Invoke would block the loop it waits for");
            var started = new TaskCompletionSource<Task<T>>(TaskCreationOptions.RunContinuationsAsynchronously);
            Post(() => { try { started.SetResult(func()); } catch (Exception e) { started.SetException(e); } });
            var task = started.Task.Unwrap();
            if (!((IAsyncResult)task).AsyncWaitHandle.WaitOne(timeout ?? TimeSpan.FromSeconds(60)))
                throw new TimeoutException("The main loop did not finish the work in time");
            return task.GetAwaiter().GetResult();
        }

        /// <summary>
        /// Waits until the app settles: nothing queued or running on the loop and no timer due within
        /// <paramref name="quiet"/> (default 300 ms), continuously for that long. Work running off the loop (HTTP) is not
        /// seen until it posts back. False when <paramref name="timeout"/> (default 30 s) passes first.
        /// </summary>
        public static bool WaitUntilIdle(TimeSpan? quiet = null, TimeSpan? timeout = null)
        {
            if (IsMainThread) throw new InvalidOperationException("WaitUntilIdle is for the host, not the loop");
            var window = quiet ?? TimeSpan.FromMilliseconds(300);
            var end = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(30));
            long lastCount = -1;
            DateTime since = DateTime.MaxValue;
            while (DateTime.UtcNow < end)
            {
                bool idle;
                long count;
                lock (gate)
                {
                    long horizon = clock.ElapsedTicks + (long)(window.TotalSeconds * Stopwatch.Frequency);
                    idle = thread != null && !busy && queue.Count == 0 && timers.TrueForAll(t => t.due > horizon) && idleSeen == executed;
                    count = executed;
                }
                if (!idle) since = DateTime.MaxValue;
                else if (since == DateTime.MaxValue || count != lastCount) { since = DateTime.UtcNow; lastCount = count; }
                else if (DateTime.UtcNow - since >= window) return true;
                Thread.Sleep(10);
            }
            return false;
        }

        static void Loop()
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            while (true)
            {
                Action next = null;
                bool idle = false;
                lock (gate)
                {
                    while (next == null && !idle)
                    {
                        long now = clock.ElapsedTicks;
                        int t = -1;
                        for (int i = 0; i < timers.Count; i++)
                            if (t < 0 || timers[i].due < timers[t].due || (timers[i].due == timers[t].due && timers[i].seq < timers[t].seq)) t = i;
                        if (t >= 0 && timers[t].due <= now) { next = timers[t].action; timers.RemoveAt(t); }
                        else if (queue.Count > 0) next = queue.Dequeue();
                        else if (idleSeen != executed) idle = true;
                        else Monitor.Wait(gate, t < 0 ? Timeout.Infinite : (int)Math.Max(1, (timers[t].due - now) * 1000 / Stopwatch.Frequency + 1));
                    }
                    busy = true;
                }
                long ran = executed;
                try
                {
                    if (idle) Idle?.Invoke(); else next();
                }
                catch (Exception e)
                {
                    lock (errors) errors.Add(e);
                    Console.Error.WriteLine("[MainLoop] excepción no controlada: " + e);
                }
                finally
                {
                    lock (gate)
                    {
                        busy = false;
                        if (idle) idleSeen = ran; else executed++;
                    }
                }
            }
        }
    }
}
