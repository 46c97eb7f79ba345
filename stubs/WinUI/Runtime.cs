// The headless host's platform parts: the UI thread's loop and dispatcher, the stand-in handler
// every window, Shell and page shown gets, and the services the window's context adds (the
// answers to alerts, action sheets and prompts).
using System.Collections.Concurrent;
using Microsoft.Maui.Controls.Internals;

namespace HeadlessHost;

/// <summary>The UI thread: runs posted work in order on the thread that called Run.</summary>
internal sealed class UiLoop : SynchronizationContext
{
    private readonly BlockingCollection<Action> queue = new();
    private Thread? thread;

    public bool IsUiThread => Thread.CurrentThread == thread;

    public void Post(Action action)
    {
        if (!queue.IsAddingCompleted)
            queue.Add(action);
    }

    public override void Post(SendOrPostCallback d, object? state) => Post(() => d(state));

    public override void Send(SendOrPostCallback d, object? state)
    {
        if (IsUiThread)
        {
            d(state);
            return;
        }
        using var done = new ManualResetEventSlim();
        Post(() => { try { d(state); } finally { done.Set(); } });
        done.Wait();
    }

    public void Run()
    {
        thread = Thread.CurrentThread;
        SetSynchronizationContext(this);
        foreach (var action in queue.GetConsumingEnumerable())
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Host.Print($"unhandled: {e}");
            }
        }
    }

    public void Stop() => queue.CompleteAdding();
}

internal sealed class HostDispatcherProvider(UiLoop loop) : IDispatcherProvider
{
    private readonly HostDispatcher dispatcher = new(loop);

    /// <summary>
    /// Returns the one dispatcher on whatever thread asks, unlike MAUI, which gives null on a
    /// thread that has no dispatcher of its own.
    /// </summary>
    public IDispatcher? GetForCurrentThread() => dispatcher;
}

internal sealed class HostDispatcher(UiLoop loop) : IDispatcher
{
    public bool IsDispatchRequired => !loop.IsUiThread;

    public bool Dispatch(Action action)
    {
        loop.Post(action);
        return true;
    }

    public bool DispatchDelayed(TimeSpan delay, Action action)
    {
        _ = Task.Delay(delay).ContinueWith(_ => loop.Post(action));
        return true;
    }

    public IDispatcherTimer CreateTimer() => new HostTimer(loop);
}

internal sealed class HostTimer(UiLoop loop) : IDispatcherTimer
{
    private Timer? timer;

    public TimeSpan Interval { get; set; }

    public bool IsRepeating { get; set; } = true;

    public bool IsRunning { get; private set; }

    public event EventHandler? Tick;

    public void Start()
    {
        Stop();
        IsRunning = true;
        timer = new Timer(_ => loop.Post(OnTick), null, Interval, IsRepeating ? Interval : Timeout.InfiniteTimeSpan);
    }

    public void Stop()
    {
        IsRunning = false;
        timer?.Dispose();
        timer = null;
    }

    private void OnTick()
    {
        if (!IsRunning)
            return;
        if (!IsRepeating)
            Stop();
        Tick?.Invoke(this, EventArgs.Empty);
    }
}

/// <summary>
/// A handler with no native view behind it (the window's is the stand-in native window): it keeps
/// its element and context, so the element counts as shown; commands go to the given callback.
/// </summary>
internal sealed class StandInHandler(IMauiContext context, Action<string, object?>? commands = null, object? platformView = null)
    : IViewHandler, Microsoft.Maui.Handlers.IWindowHandler
{
    public object? PlatformView => platformView;

    public IElement? VirtualView { get; private set; }

    public IMauiContext? MauiContext { get; private set; } = context;

    public bool HasContainer { get; set; }

    public object? ContainerView => null;

    IView? IViewHandler.VirtualView => VirtualView as IView;

    IWindow Microsoft.Maui.Handlers.IWindowHandler.VirtualView => (IWindow)VirtualView!;

    object Microsoft.Maui.Handlers.IWindowHandler.PlatformView => platformView!;

    public void SetMauiContext(IMauiContext mauiContext) => MauiContext = mauiContext;

    public void SetVirtualView(IElement view) => VirtualView = view;

    /// <summary>
    /// Ignores the property, whereas MAUI handlers run their mapper for it to update the native
    /// view.
    /// </summary>
    public void UpdateValue(string property)
    {
    }

    public void Invoke(string command, object? args = null) => commands?.Invoke(command, args);

    public void DisconnectHandler() => VirtualView = null;

    /// <summary>
    /// Always measures as zero because no native view is behind it; MAUI handlers return the
    /// measured size of their native view.
    /// </summary>
    public Size GetDesiredSize(double widthConstraint, double heightConstraint) => Size.Zero;

    public void PlatformArrange(Rect frame)
    {
    }
}

/// <summary>The app's services plus the alert, action sheet and prompt answers a window's pages ask for.</summary>
internal sealed class HostServices(IServiceProvider inner) : IServiceProvider, IKeyedServiceProvider
{
    private readonly Dictionary<string, object> keyed = new()
    {
        ["Microsoft.Maui.Controls.DisplayAlert"] = new Func<Page, AlertArguments, Task<bool>>(Host.Alert),
        ["Microsoft.Maui.Controls.DisplayActionSheet"] = new Func<Page, ActionSheetArguments, Task<string>>(Host.ActionSheet),
        ["Microsoft.Maui.Controls.DisplayPrompt"] = new Func<Page, PromptArguments, Task<string>>(Host.Prompt),
    };

    public object? GetService(Type serviceType) => inner.GetService(serviceType);

    public object? GetKeyedService(Type serviceType, object? serviceKey) =>
        serviceKey is string key && keyed.TryGetValue(key, out var value) && serviceType.IsInstanceOfType(value)
            ? value
            : (inner as IKeyedServiceProvider)?.GetKeyedService(serviceType, serviceKey);

    public object GetRequiredKeyedService(Type serviceType, object? serviceKey) =>
        GetKeyedService(serviceType, serviceKey) ?? throw new InvalidOperationException($"no service {serviceType} keyed {serviceKey}");
}
