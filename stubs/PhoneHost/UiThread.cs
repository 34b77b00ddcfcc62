// Stand-in for the phone platform that hosts the MAUI app: its main (UI) thread, with a
// SynchronizationContext for await continuations and the dispatcher that MAUI and MainThread use.
using System.Collections.Concurrent;
using System.Diagnostics.Metrics;
using Microsoft.Maui.Dispatching;

namespace PhoneHost
{
    /// <summary>One thread that runs every queued piece of UI work in order, like a phone's main looper.</summary>
    public sealed class UiThread : SynchronizationContext, IDisposable
    {
        readonly BlockingCollection<(SendOrPostCallback Callback, object State)> queue = new();
        readonly Thread thread;
        volatile bool busy;
        long lastWorkTicks = DateTime.UtcNow.Ticks;

        /// <summary>Exceptions that escaped UI work (an async void handler that threw): a phone would crash here.</summary>
        public List<Exception> Errors { get; } = new();

        public UiThread()
        {
            thread = new Thread(Run) { IsBackground = true, Name = "phone-ui" };
            thread.Start();
        }

        public bool IsCurrent => Thread.CurrentThread == thread;

        void Run()
        {
            SetSynchronizationContext(this);
            foreach (var (callback, state) in queue.GetConsumingEnumerable())
            {
                busy = true;
                try { callback(state); }
                catch (Exception e)
                {
                    lock (Errors) Errors.Add(e);
                    Console.Error.WriteLine("UNHANDLED on UI thread: " + e);
                }
                finally
                {
                    busy = false;
                    Interlocked.Exchange(ref lastWorkTicks, DateTime.UtcNow.Ticks);
                }
            }
        }

        public override void Post(SendOrPostCallback d, object state)
        {
            try { queue.Add((d, state)); } catch (InvalidOperationException) { /* stopped */ }
        }

        public override void Send(SendOrPostCallback d, object state)
        {
            if (IsCurrent) { d(state); return; }
            Exception error = null;
            using var done = new ManualResetEventSlim();
            Post(_ => { try { d(state); } catch (Exception e) { error = e; } finally { done.Set(); } }, null);
            done.Wait();
            if (error != null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>True when no UI work is queued or running and none has run for the given time.</summary>
        public bool IsIdleFor(TimeSpan time) =>
            queue.Count == 0 && !busy && DateTime.UtcNow.Ticks - Interlocked.Read(ref lastWorkTicks) >= time.Ticks;

        public void Touch() => Interlocked.Exchange(ref lastWorkTicks, DateTime.UtcNow.Ticks);

        public void Dispose()
        {
            queue.CompleteAdding();
            if (!IsCurrent) thread.Join(2000);
        }
    }

    /// <summary>The dispatcher of the UI thread: no dispatch needed on it, posts to it from any other thread.</summary>
    sealed class HostDispatcher : IDispatcher
    {
        readonly UiThread ui;
        public HostDispatcher(UiThread ui) { this.ui = ui; }
        public bool IsDispatchRequired => !ui.IsCurrent;
        public bool Dispatch(Action action) { ui.Post(_ => action(), null); return true; }
        public bool DispatchDelayed(TimeSpan delay, Action action)
        {
            Task.Delay(delay).ContinueWith(_ => Dispatch(action));
            return true;
        }
        public IDispatcherTimer CreateTimer() => new HostTimer(this);
    }

    sealed class HostTimer : IDispatcherTimer
    {
        readonly HostDispatcher dispatcher;
        Timer timer;
        public HostTimer(HostDispatcher dispatcher) { this.dispatcher = dispatcher; }
        public TimeSpan Interval { get; set; }
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler Tick;
        public void Start()
        {
            Stop();
            timer = new Timer(_ => dispatcher.Dispatch(() =>
            {
                if (!IsRunning) return;
                if (!IsRepeating) Stop();
                Tick?.Invoke(this, EventArgs.Empty);
            }), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }
        public void Stop() { timer?.Dispose(); timer = null; }
    }

    /// <summary>Process-wide provider: hands out the dispatcher of the phone that runs now.</summary>
    sealed class HostDispatcherProvider : IDispatcherProvider
    {
        public static readonly HostDispatcherProvider Instance = new();
        public IDispatcher Current { get; set; }
        public IDispatcher GetForCurrentThread() => Current;
    }

    /// <summary>Counts the HTTP requests in flight in this process (the runtime's own HttpClient meter).</summary>
    static class HttpInFlight
    {
        static long active;
        static MeterListener listener;
        public static long Count => Interlocked.Read(ref active);

        public static void Start()
        {
            if (listener != null) return;
            listener = new MeterListener();
            listener.InstrumentPublished = (instrument, l) =>
            {
                if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests")
                    l.EnableMeasurementEvents(instrument);
            };
            listener.SetMeasurementEventCallback<long>((i, value, tags, state) => Interlocked.Add(ref active, value));
            listener.Start();
        }
    }
}
