/*
 * Maps a subject's id and name from JSON; CourseModel holds a list of these.
 */
#nullable enable

using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;

namespace LantaVia.ApiService.NetworkModels;

public partial class SubjectList : ObservableObject
{
    [JsonProperty("id")]
    [ObservableProperty]
    public string id;
    
    [JsonProperty("name")]
    [ObservableProperty]
    public string name;
}
