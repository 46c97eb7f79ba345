/*
 * A content view that forwards its folder click to subscribers of its Clicked event.
 */
using LantaVia.ApiService.NetworkModels;
using System;

namespace LantaVia.Templates;

public partial class FolerTemplate : ContentView
{
    public event EventHandler? Clicked;

    public FolerTemplate()
    {
        InitializeComponent();
    }

    private void OnFolderClicked(object sender, EventArgs e)
    {
        // Passes on the inner sender unchanged, so handlers receive that element rather than this
        // view.
        Clicked?.Invoke(sender, e);
    }
}
