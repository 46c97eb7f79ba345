// The headless host: stands in for the WinUI platform that runs the MAUI app on Windows. It runs
// the app's UI thread, gives the window, the Shell and every page shown a stand-in handler, creates
// the current ShellContent page through DI, answers alerts, prompts, action sheets, popups and
// dialogs, and prints one line per thing a screen would show. Answers that a person would give
// (button texts, prompt texts, file paths) are queued by a test or driver and taken in order;
// without one, an alert takes its accept button.
using System.Collections.Concurrent;
using System.Reflection;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls.Internals;
using Microsoft.Maui.LifecycleEvents;

namespace HeadlessHost;

public static class Host
{
    private static readonly ConcurrentQueue<string> answers = new();
    private static readonly List<string> lines = new();
    private static readonly List<Popup> popups = new();
    private static readonly TaskCompletionSource ready = new(TaskCreationOptions.RunContinuationsAsynchronously);
    private static UiLoop? loop;
    private static MauiContext? context;
    private static string lastLocation = "";
    private static bool closed;

    /// <summary>Completes once the window is open on its first page.</summary>
    public static Task Ready => ready.Task;

    public static IServiceProvider Services => context?.Services ?? throw new InvalidOperationException("not launched");

    public static Microsoft.Maui.Controls.Application? App { get; private set; }

    public static Window? Window { get; private set; }

    /// <summary>The app's open windows, the first one included.</summary>
    public static IReadOnlyList<Window> Windows => App?.Windows.ToList() ?? [];

    /// <summary>The native window the app's lifecycle callbacks received.</summary>
    public static Microsoft.UI.Xaml.Window? NativeWindow { get; private set; }

    public static Page? CurrentPage => Shell.Current?.CurrentPage ?? Window?.Page;

    public static IReadOnlyList<Popup> OpenPopups
    {
        get { lock (popups) return popups.ToList(); }
    }

    /// <summary>Every line printed so far.</summary>
    public static IReadOnlyList<string> Lines
    {
        get { lock (lines) return lines.ToList(); }
    }

    /// <summary>Queues answers, taken in order by alerts, prompts, action sheets, file pickers and dialogs;
    /// an alert takes the next one only when it names one of its buttons.</summary>
    public static void QueueAnswers(params string[] values)
    {
        foreach (var value in values)
            answers.Enqueue(value);
    }

    public static string? TakeAnswer(Func<string, bool>? fits = null) =>
        (fits == null || answers.TryPeek(out var next) && fits(next)) && answers.TryDequeue(out var answer) ? answer : null;

    public static void Print(string line)
    {
        lock (lines)
            lines.Add(line);
        Console.WriteLine(line);
    }

    /// <summary>Runs work on the app's UI thread and waits for it.</summary>
    public static Task<T> InvokeAsync<T>(Func<Task<T>> work)
    {
        var done = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);
        Loop.Post(async () =>
        {
            try { done.SetResult(await work()); }
            catch (Exception e) { done.SetException(e); }
        });
        return done.Task;
    }

    public static Task InvokeAsync(Func<Task> work) => InvokeAsync(async () => { await work(); return true; });

    public static Task<T> InvokeAsync<T>(Func<T> work) => InvokeAsync(() => Task.FromResult(work()));

    public static Task InvokeAsync(Action work) => InvokeAsync(() => { work(); return true; });

    /// <summary>Waits until the condition, checked on the UI thread, holds.</summary>
    public static async Task WaitFor(Func<bool> condition, TimeSpan? timeout = null, string? what = null)
    {
        var until = DateTime.UtcNow + (timeout ?? TimeSpan.FromSeconds(15));
        while (!await InvokeAsync(condition))
        {
            if (DateTime.UtcNow > until)
                throw new TimeoutException("waited for " + (what ?? "a condition") + "\n" + string.Join("\n", Lines.TakeLast(30)));
            await Task.Delay(50);
        }
    }

    /// <summary>
    /// The views a list shows for its items, made from its item template as a platform list
    /// makes them when they scroll into view (placed under the list, each bound to its item).
    /// </summary>
    public static IReadOnlyList<View> Realize(ItemsView list)
    {
        var views = new List<View>();
        foreach (var item in list.ItemsSource ?? Array.Empty<object>())
        {
            var template = list.ItemTemplate is DataTemplateSelector selector ? selector.SelectTemplate(item, list) : list.ItemTemplate;
            if (template?.CreateContent() is not View view)
                continue;
            view.BindingContext = item;
            view.Parent = list;
            SendLoaded(view);
            views.Add(view);
        }
        return views;
    }

    private static UiLoop Loop => loop ?? throw new InvalidOperationException("the host is not running");

    internal static void Run(Action launch)
    {
        loop = new UiLoop();
        Essentials.Install();
        MachineFontResolver.Install();
        DispatcherProvider.SetCurrent(new HostDispatcherProvider(loop));
        loop.Post(launch);
        loop.Run();
    }

    internal static void Launch(MauiApp mauiApp, IApplication application)
    {
        App = (Microsoft.Maui.Controls.Application)application;
        context = new MauiContext(new HostServices(mauiApp.Services));
        PopupHost.Presenter = ShowPopup;
        PopupHost.Dismissed = ClosePopup;
        App.Handler = new StandInHandler(context, OnApplicationCommand);
        Window = OpenWindow(new ActivationState(context));
        WatchChildProcesses();
        ready.TrySetResult();
    }

    private static Window OpenWindow(IActivationState state)
    {
        var window = (Window)((IApplication)App!).CreateWindow(state);
        var others = App.Windows.Where(w => w != window).ToArray();
        var native = new Microsoft.UI.Xaml.Window();
        native.Closed += (_, e) =>
        {
            if (!e.Handled && window == Window)
                Loop.Post(Quit);
        };
        NativeWindow ??= native;
        window.Handler = new StandInHandler(context!, platformView: native);
        native.Title = window.TitleBar is TitleBar bar ? bar.Title : window.Title ?? window.Page?.Title ?? "";
        Print($"window: {native.Title}");
        Services.GetService<ILifecycleEventService>()?
            .InvokeEvents<WindowsLifecycle.OnWindowCreated>(nameof(WindowsLifecycle.OnWindowCreated), del => del(native));
        // The new window has the focus, as on the desktop.
        foreach (var other in others)
            ((IWindow)other).Deactivated();
        ((IWindow)window).Activated();
        if (window.Page is Shell shell)
        {
            shell.Handler = new StandInHandler(context!);
            shell.PropertyChanged += (_, e) =>
            {
                if (e.PropertyName is nameof(Shell.CurrentItem) or nameof(Shell.CurrentState))
                    ShowCurrentPage(shell);
            };
            shell.Navigated += (_, _) => ShowCurrentPage(shell);
            ShowCurrentPage(shell);
        }
        else if (window.Page != null)
        {
            ShowPage(window.Page);
            Print($"page: {window.Page.GetType().Name}");
        }
        return window;
    }

    private static void OnApplicationCommand(string command, object? args)
    {
        if (command == "OpenWindow" && args is Microsoft.Maui.Handlers.OpenWindowRequest request)
            OpenWindow(new ActivationState(context!, request.State ?? new PersistedState()));
        else if (command == "CloseWindow" && args is Window window)
            CloseWindow(window);
        else if (command == "Terminate")
            Quit();
    }

    private static void CloseWindow(Window window)
    {
        ((IWindow)window).Deactivated();
        ((IWindow)window).Destroying();
        Print($"window closed: {window.Page?.GetType().Name}");
        if (window == Window)
            Quit();
        else
            ((IWindow)Window!).Activated();
    }

    private static void Quit()
    {
        if (closed)
            return;
        closed = true;
        Print("app closed");
        Loop.Stop();
    }

    private static void ShowCurrentPage(Shell shell)
    {
        if (shell.CurrentItem?.CurrentItem?.CurrentItem is IShellContentController content)
            ShowPage(content.GetOrCreateContent());
        if (shell.CurrentPage != null)
            ShowPage(shell.CurrentPage);
        var location = shell.CurrentState?.Location?.OriginalString ?? "";
        if (location != lastLocation && shell.CurrentPage != null)
        {
            lastLocation = location;
            Print($"navigated: {location} -> {shell.CurrentPage.GetType().Name}");
        }
    }

    private static void ShowPage(Page page)
    {
        if (page.Handler != null)
            return;
        page.Handler = new StandInHandler(context!);
        // On screen once the navigation, with its Appearing, is done.
        Loop.Post(() => SendLoaded(page));
    }

    /// <summary>Raises Loaded on the element and its descendants, as a platform does once they are on screen.</summary>
    internal static void SendLoaded(Element element)
    {
        if (element is VisualElement visual && !visual.IsLoaded)
            typeof(VisualElement).GetMethod("SendLoaded", BindingFlags.Instance | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(visual, null);
        foreach (var child in ((IVisualTreeElement)element).GetVisualChildren().OfType<Element>().ToList())
            SendLoaded(child);
    }

    private static void ShowPopup(Page page, Popup popup)
    {
        lock (popups)
            popups.Add(popup);
        if (popup.Parent == null)
            popup.Parent = page;
        popup.Handler ??= new StandInHandler(context!);
        Print($"popup: {popup.GetType().Name}");
    }

    private static void ClosePopup(Popup popup)
    {
        lock (popups)
            popups.Remove(popup);
        Print($"popup closed: {popup.GetType().Name}");
    }

    internal static Task<bool> Alert(Page page, AlertArguments args)
    {
        var answer = TakeAnswer(a => a == args.Accept || a == args.Cancel);
        var result = answer == null ? args.Accept != null : answer == args.Accept;
        Print($"alert: {args.Title}: {args.Message} [{args.Accept}/{args.Cancel}] -> {(result ? args.Accept : args.Cancel)}");
        return Task.FromResult(result);
    }

    internal static Task<string> ActionSheet(Page page, ActionSheetArguments args)
    {
        var answer = TakeAnswer() ?? args.Buttons.FirstOrDefault() ?? args.Cancel;
        Print($"action sheet: {args.Title} [{string.Join("/", args.Buttons)}] -> {answer}");
        return Task.FromResult(answer);
    }

    internal static Task<string> Prompt(Page page, PromptArguments args)
    {
        var answer = TakeAnswer();
        Print($"prompt: {args.Title}: {args.Message} -> {answer ?? "(cancelled)"}");
        return Task.FromResult(answer!);
    }

    /// <summary>Prints each program this app starts, as it appears among its child processes.</summary>
    private static void WatchChildProcesses()
    {
        if (!OperatingSystem.IsLinux())
            return;
        var self = Environment.ProcessId.ToString();
        var seen = new HashSet<string>();
        var thread = new Thread(() =>
        {
            while (true)
            {
                foreach (var dir in Directory.GetDirectories("/proc"))
                {
                    try
                    {
                        var stat = File.ReadAllText(Path.Combine(dir, "stat"));
                        var close = stat.LastIndexOf(')');
                        var fields = stat[(close + 2)..].Split(' ');
                        if (fields[1] == self && seen.Add(Path.GetFileName(dir)))
                        {
                            var command = File.ReadAllText(Path.Combine(dir, "cmdline")).Split('\0', StringSplitOptions.RemoveEmptyEntries);
                            Print($"process started: {string.Join(" ", command.Take(2))}");
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                Thread.Sleep(200);
            }
        }) { IsBackground = true, Name = "process watch" };
        thread.Start();
    }
}
