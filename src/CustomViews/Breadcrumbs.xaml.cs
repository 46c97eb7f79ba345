using LantaVia.ApiService.NetworkModels;

namespace LantaVia.CustomViews;

public partial class Breadcrumbs : ContentView
{
    // Declaring the BreadcrumbList property using BindableProperty
    public static readonly BindableProperty BreadcrumbListProperty =
        BindableProperty.Create(
            propertyName: "Items",
            returnType: typeof(BreadcrumbList),
            declaringType: typeof(Breadcrumbs),
            defaultValue: new BreadcrumbList
            {
                Breadcrumb_items = new System.Collections.ObjectModel.ObservableCollection<Breadcrumb>()
            },
            defaultBindingMode: BindingMode.TwoWay,
            propertyChanged: OnBreadCrumbChange);

    // Event handler for breadcrum click
    public event EventHandler OnBreadcrumbClick;

    // Property to hold the list of breadcrumbs
    public BreadcrumbList Items
    {
        // The property is registered under the name "Items", so the XAML binding to Items resolves
        // through this property. The default list is created once and shared by every Breadcrumbs
        // instance that never sets Items.
        get => (BreadcrumbList)GetValue(BreadcrumbListProperty); // Getter for the property
        set => SetValue(BreadcrumbListProperty, value); // Setter for the property
    }

    // Constructor initializing the component and binding context
    public Breadcrumbs()
	{
		// InitializeComponent must run first so the template's Clicked handler and bindings exist.
		InitializeComponent();
        // Pointing the binding context at this view lets the template bind to Items directly. A
        // context set from outside replaces it, which breaks that binding.
        BindingContext = this; // Set the binding context to this instance
	}

    // Event handler for breadcrumb click
    private void OnBreadcrumbClicked(object sender, EventArgs e)
    {
        // Invoke the custom event handler if it's not null
        OnBreadcrumbClick?.Invoke(this, e);
    }

    // Method to handle property change for Breadcrumbs
    private static void OnBreadCrumbChange(BindableObject bindable, object oldValue, object newValue)
    {
        // This method can be used to handle changes in the Breadcrumbs property
    }
}
