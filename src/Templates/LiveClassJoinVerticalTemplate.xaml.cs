/*
 * A content view that holds a LiveClass through a bindable property and turns its attend button's
 * click into an AttendClicked event carrying that class.
 */
using CommunityToolkit.Maui.Behaviors;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;
using System;
using LantaVia.ApiService.NetworkModels;
using LantaVia.Converters;

namespace LantaVia.Templates;

public partial class LiveClassJoinVerticalTemplate : ContentView
{
    public static readonly BindableProperty LiveClassProperty =
        BindableProperty.Create("Data", typeof(LiveClass), typeof(LiveClassJoinHorizontalTemplate));


    /// <summary>
    /// Reads and writes go through the bindable property, so a binding can set the class.
    /// </summary>
    public LiveClass LiveClass
    {
        get { return (LiveClass)GetValue(LiveClassProperty); }
        set { SetValue(LiveClassProperty, value); }
    }

    public event EventHandler<LiveClass> AttendClicked;

    public LiveClassJoinVerticalTemplate()
    {

        InitializeComponent();

    }


    /// <summary>
    /// Subscribers get the event only when a LiveClass is set, so they never receive null.
    /// </summary>
    private void AttendButton_AttendClicked(object sender, EventArgs e)
    {
        if (LiveClass != null)
        {
            AttendClicked?.Invoke(this, LiveClass);
        }
    }

}
