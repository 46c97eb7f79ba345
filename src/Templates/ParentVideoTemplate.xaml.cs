/*
 * Re-raises button clicks from its XAML child controls as public play, delete, download and
 * request-access events so a hosting page can handle them, and exposes a two-way bindable nullable
 * Expiry flag.
 */
using Microsoft.Maui.Storage;
using System;
using LantaVia.ApiService.NetworkModels;
using LantaVia.Views.CorePages;

namespace LantaVia.Templates;
public partial class ParentVideoTemplate : ContentView
{
    /// <summary>
    /// Two-way binding lets a value set here flow back to the bound source; the default is null, so
    /// Expiry stays unset until bound or assigned.
    /// </summary>
    public static readonly BindableProperty ExpiryProperty =
        BindableProperty.Create(
            nameof(Expiry), typeof(bool?),
            typeof(ParentVideoTemplate),
            default(bool?),
            BindingMode.TwoWay);

    public bool? Expiry
    {
        get => (bool?)GetValue(ExpiryProperty);
        set => SetValue(ExpiryProperty, value);
    }
    public ParentVideoTemplate()
	{
		InitializeComponent();
    }

    public event EventHandler? DownloadClickedEvent;
    public event EventHandler? DeleteClickEvent;
    public event EventHandler? PlayClickEvent;
    private void PlayButton_PlayClicked(object? sender, EventArgs e)
    {
        PlayClickEvent?.Invoke(sender, e);
    }
    private void DeleteButton_DeleteClicked(object? sender, EventArgs e)
    {
        // Unlike the other forwarders, this passes the template itself as sender rather than the
        // originating button.
        DeleteClickEvent?.Invoke(this, e);
    }

    private void DownloadButton_DownloadClicked(object? sender, EventArgs e)
    {
        DownloadClickedEvent?.Invoke(sender, e);
    }

    public event EventHandler? RequestVideoAccessClicked;
    private void RequestVideoAccess_RequestVideoClicked(object? sender, EventArgs e)
    {
        RequestVideoAccessClicked?.Invoke(sender, e);
    }
}
