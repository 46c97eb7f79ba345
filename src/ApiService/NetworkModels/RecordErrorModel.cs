/*
 * Error report as an observable object, where the toolkit generates a notifying public property
 * for each private field.
 */
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels;

public partial class RecordErrorModel : ObservableObject
{
    [ObservableProperty] private string mobile;
    [ObservableProperty] private string description;
    [ObservableProperty] private string error;
    [ObservableProperty] private string data;
}
