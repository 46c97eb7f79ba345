/*
 * Holds a LiveClass in a bindable property and, when its attend handler runs, passes that
 * LiveClass to AttendClicked subscribers.
 */
using System;
using LantaVia.ApiService.NetworkModels;
using LantaVia.Converters;
using LantaVia.CustomViews;

namespace LantaVia.Templates;

public partial class LiveClassJoinHorizontalTemplate : ContentView
{
    public static readonly BindableProperty LiveClassProperty =
        BindableProperty.Create(
            "Data",
            typeof(LiveClass),
            typeof(LiveClassJoinHorizontalTemplate),
            default(LiveClass));

    public LiveClass LiveClass
    {
        get => (LiveClass)GetValue(LiveClassProperty);
        set => SetValue(LiveClassProperty, value);
    }

    /// <summary>
    /// Subscribers receive the currently bound LiveClass as the event argument, not a copy.
    /// </summary>
    public event EventHandler<LiveClass>? AttendClicked;
    public LiveClassJoinHorizontalTemplate()
	{
		InitializeComponent();
	}

    /// <summary>
    /// With no LiveClass bound, a click is dropped and no event is raised.
    /// </summary>
    private void AttendButton_AttendClicked(object? sender, EventArgs e)
    {
        if (LiveClass != null)
        {
            AttendClicked?.Invoke(this, LiveClass);
        }
    }
}
