/*
 * Exposes the PhoneNumber passed in through Shell query navigation as a bindable property.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ViewModels
{
    [QueryProperty("PhoneNumber", "PhoneNumber")]
    public partial class PdfViewerViewModel : ObservableObject
    {
        [ObservableProperty]
        public string phoneNumber;
    }
}
