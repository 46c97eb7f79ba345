/*
 * Re-raises delete and pause tap gestures as this view's own events, passing the view itself as
 * sender and the original tap arguments unchanged.
 */
using System;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace LantaVia.Templates;

public partial class StudyMaterialsDownloadingTemplate : ContentView
{

    public event EventHandler DeleteClickEvent;
    public event EventHandler PauesClickEvent;

    public StudyMaterialsDownloadingTemplate()
    {
        InitializeComponent();
    }
    public void OnDeleteClicked(object sender, TappedEventArgs e)
    {
        // Does nothing when no handler is subscribed.
        DeleteClickEvent?.Invoke(this, e);
    }
    public void OnPauseClicked(object sender, TappedEventArgs e)
    {
        PauesClickEvent?.Invoke(this, e);
    }
}
