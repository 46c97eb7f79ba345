/*
 * Tab descriptor bound by Newtonsoft.Json to generated properties; enabled is nullable, so an
 * absent flag stays null rather than false.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;
using CommunityToolkit.Mvvm.ComponentModel;


namespace LantaVia.ApiService.NetworkModels;
public partial class TabList : ObservableObject
{
    [ObservableProperty]
    [property: JsonProperty("tab_content_type")]
    public string tab_content_type;

    [ObservableProperty]
    [property: JsonProperty("title")]
    public string title;

    [ObservableProperty]
    [property: JsonProperty("enabled")]
    public bool? enabled;
}
