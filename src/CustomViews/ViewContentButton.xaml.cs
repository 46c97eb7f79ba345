/*
 * A tappable MAUI content view that raises ViewContnet with its current Paramerters value wrapped
 * in TappedEventArgs, so subscribers get the bound value on tap.
 */
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace LantaVia.CustomViews;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class ViewContentButton : ContentView
{
    /// <summary>
    /// Defaults to null and one-way binding, and routes changes to OnObjectChanged.
    /// </summary>
    public static readonly BindableProperty ParamertersProperty =
        BindableProperty.Create(nameof(Paramerters), typeof(object), typeof(ViewContentButton), null, BindingMode.OneWay, null, OnObjectChanged);

    public object Paramerters
    {
        get => GetValue(ParamertersProperty);
        set => SetValue(ParamertersProperty, value);
    }

    private static void OnObjectChanged(BindableObject bindable, object oldValue, object newValue)
    {

        var control = (ViewContentButton)bindable;
      
}

    public event EventHandler ViewContnet;
    public ViewContentButton()
    {
        InitializeComponent();

     
    }

    void OnViewContentClicked(object sender, TappedEventArgs a)
    {
        // Builds fresh args from Paramerters rather than forwarding the incoming ones, so handlers
        // cast EventArgs to TappedEventArgs and read Parameter.
        TappedEventArgs args = new TappedEventArgs(Paramerters);

        // With no subscribers the null-conditional skips the call.
        ViewContnet?.Invoke(this, args);
    }

  

}

/// <summary>
/// Carries a SubmissionList fixed at construction and exposed read-only.
/// </summary>
public class  ViewEvaluatedAnswerSheetEventArgs : EventArgs
{
    public LantaVia.ApiService.NetworkModels.SubmissionList model { get; }

    public ViewEvaluatedAnswerSheetEventArgs(LantaVia.ApiService.NetworkModels.SubmissionList vm)
    {
        model = vm;
    }
}
