using Microsoft.Maui.Controls;
using System.Security.Permissions;
using CommunityToolkit.Mvvm.Input;
using System.Security.Policy;
using LantaVia.Utils;
using LantaVia.Constants;
#pragma warning disable
#if WINDOWS
using WinRT.Interop;
using Microsoft.UI.Windowing;
using System;
using System.Linq;
using Windows.Graphics.Capture;
using Windows.Graphics.DirectX;
using Windows.Graphics.DirectX.Direct3D11;
using Windows.UI.Input.Preview.Injection;
using Windows.UI.ViewManagement;
using Windows.UI.WindowManagement;
using LantaVia.Constants;
using Microsoft.UI.Xaml.Controls;
using Microsoft.Extensions.DependencyInjection;
using LantaVia.Storage.Db;
#endif

namespace LantaVia.Utils;
public class CustomWindow : Window
{
    // Constructor
    public CustomWindow(Page page) : base(page)
    {

    }
    protected override void OnHandlerChanged()
    {
        base.OnHandlerChanged();
        if (Handler != null && Handler.PlatformView != null)
        {
            var windowPlatformView = Handler.PlatformView as Microsoft.UI.Xaml.Window;
            if (windowPlatformView != null)
            {
                windowPlatformView.Closed -= OnWindowClosing;
                windowPlatformView.Closed += OnWindowClosing;
            }
        }
    }

    private void OnWindowClosing(object sender, Microsoft.UI.Xaml.WindowEventArgs e)
    {
        e.Handled = true;
        e.Handled = false;   
        if (Microsoft.Maui.Controls.Application.Current != null)
        { 
            CloseChildProcesses();
            Microsoft.Maui.Controls.Application.Current.Quit();           
        }
    }

    public void CloseChildProcesses()
    {
        try
        {
            var player_Viewers = System.Diagnostics.Process.GetProcessesByName(AppConstants.VIEWER_NAME);
            if(player_Viewers.Length > 0)
            {
                foreach (var p in player_Viewers)
                {
                    p.Kill();
                }
            }

            var player_Plays = System.Diagnostics.Process.GetProcessesByName(AppConstants.PLAYER_NAME);
            if (player_Plays.Length > 0)
            {
                foreach (var v in player_Plays)
                {
                    v.Kill();
                    v.WaitForExit();
                }
            }
            var allProcesses = System.Diagnostics.Process.GetProcesses();
            var livestreamProcesses = allProcesses.Where(e => e.ProcessName.Contains(AppConstants.LIVE_CLASS_NAME)).ToArray();
            if (livestreamProcesses.Length > 0)
            {
                var process = livestreamProcesses.First();
                process.Kill();
            }
        }
        catch (Exception ex)
        {

        }
    }
}
