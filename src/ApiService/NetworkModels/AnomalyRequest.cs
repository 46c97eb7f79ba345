/*
 * The request body for anomaly reports, where the toolkit's source generator turns each annotated
 * private field into an observable public property.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels;

public partial class AnomalyRequest : ObservableObject
{
    [ObservableProperty]
    private string at;

    [ObservableProperty]
    private string @event;

    [ObservableProperty]
    private string data;
}
