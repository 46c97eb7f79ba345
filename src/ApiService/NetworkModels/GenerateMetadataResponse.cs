/*
 * Holds a generated metadata response as three strings, each exposed as a change-notifying
 * generated property.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels
{
    public partial class GenerateMetadataResponse : ObservableObject
    {
        [ObservableProperty] private string metadata;
        [ObservableProperty] private string iv;
        [ObservableProperty] private string spk;
    }
}
