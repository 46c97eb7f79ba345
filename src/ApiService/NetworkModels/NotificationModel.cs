/*
 * Notification data as observable objects, where the MVVM Toolkit generator turns each
 * [ObservableProperty] field into a property that raises change events, so bound views update when
 * values such as is_read change.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels;

public partial class NotificationsModel : ObservableObject
{
    [ObservableProperty] public Notification[] notifications;
}

public partial class Notification : ObservableObject
{
    [ObservableProperty] public string id;
    [ObservableProperty] public string language;
    [ObservableProperty] public string title;
    [ObservableProperty] public string details;
    [ObservableProperty] public bool is_read;
    /// <summary>
    /// Both dates are stored as raw strings, so this model does no date parsing.
    /// </summary>
    [ObservableProperty] public string published_on;
    [ObservableProperty] public string created_on;
}
