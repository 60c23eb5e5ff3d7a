// Phone stand-in: the phone's UI thread. One thread runs all of the app's work in order, as a
// SynchronizationContext (so async continuations come back to it) and as MAUI's IDispatcher.
using System.Diagnostics.Metrics;
using Microsoft.Maui.Dispatching;

namespace Device;

sealed class PhoneLoop : SynchronizationContext, IDispatcher, IDispatcherProvider
{
    readonly Queue<Action> work = new();
    readonly AutoResetEvent signal = new(false);
    readonly Thread mainThread = Thread.CurrentThread;
    readonly MeterListener httpMeter = new();
    long activeRequests;

    public PhoneLoop()
    {
        // Counts the app's HTTP requests under way, so that settling waits for their answers.
        httpMeter.InstrumentPublished = (instrument, listener) =>
        {
            if (instrument.Meter.Name == "System.Net.Http" && instrument.Name == "http.client.active_requests")
                listener.EnableMeasurementEvents(instrument);
        };
        httpMeter.SetMeasurementEventCallback<long>((_, value, _, _) => Interlocked.Add(ref activeRequests, value));
        httpMeter.Start();
    }

    public void Wake() => signal.Set();

    public void Enqueue(Action action)
    {
        lock (work) work.Enqueue(action);
        signal.Set();
    }

    public override void Post(SendOrPostCallback d, object? state) => Enqueue(() => d(state));

    public override SynchronizationContext CreateCopy() => this;

    /// <summary>Runs one queued work item; false when there was none.</summary>
    public bool RunOne()
    {
        Action? next;
        lock (work) if (!work.TryDequeue(out next)) return false;
        try { next(); }
        catch (Exception ex) { Console.WriteLine($"[crash] {ex}"); }
        return true;
    }

    /// <summary>Runs the app's work until it has been idle for quietMs (and no HTTP request is under way), at most maxMs.</summary>
    public void Settle(int quietMs = 300, int maxMs = 10000)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        long lastWork = 0;
        while (clock.ElapsedMilliseconds < maxMs)
        {
            if (RunOne()) { lastWork = clock.ElapsedMilliseconds; continue; }
            long idle = clock.ElapsedMilliseconds - lastWork;
            if (idle >= quietMs && Interlocked.Read(ref activeRequests) <= 0) return;
            signal.WaitOne(TimeSpan.FromMilliseconds(Math.Max(10, quietMs - idle)));
        }
    }

    /// <summary>Runs the app's work while waiting for wanted() to give something.</summary>
    public T WaitFor<T>(Func<T?> wanted) where T : class
    {
        while (true)
        {
            while (RunOne()) { }
            if (wanted() is { } found) return found;
            signal.WaitOne(200);
        }
    }

    // IDispatcher / IDispatcherProvider: everything runs on this loop's thread.
    public bool IsDispatchRequired => Thread.CurrentThread != mainThread;
    public bool Dispatch(Action action) { Enqueue(action); return true; }
    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        Task.Delay(delay).ContinueWith(_ => Enqueue(action), TaskScheduler.Default);
        return true;
    }
    public IDispatcherTimer CreateTimer() => new LoopTimer(this);
    public IDispatcher? GetForCurrentThread() => Thread.CurrentThread == mainThread ? this : null;

    sealed class LoopTimer(PhoneLoop loop) : IDispatcherTimer
    {
        Timer? timer;
        public TimeSpan Interval { get; set; } = TimeSpan.FromMilliseconds(100);
        public bool IsRepeating { get; set; } = true;
        public bool IsRunning => timer != null;
        public event EventHandler? Tick;

        public void Start()
        {
            Stop();
            timer = new Timer(_ => loop.Enqueue(OnTick), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
        }

        public void Stop() { timer?.Dispose(); timer = null; }

        void OnTick()
        {
            if (timer == null) return;
            if (!IsRepeating) Stop();
            Tick?.Invoke(this, EventArgs.Empty);
        }
    }
}
