// Stand-in for what the WinUI XAML compiler generates for src/WinUI/App.xaml: the program's entry
// point and the App class's base type. Compiled into the app (src/LantaVia.csproj), not into this
// folder's library.
namespace LantaVia.WinUI;

public static class Program
{
    [STAThread]
    private static void Main(string[] args)
    {
        Microsoft.UI.Xaml.Application.Start(p => new App());
    }
}

public partial class App : Microsoft.Maui.MauiWinUIApplication
{
}
