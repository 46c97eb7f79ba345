/*
 * Carries the identifiers for a video metadata request; each private field becomes a generated
 * public property that raises change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels
{
    public partial class GenerateVideoMetadataRequest : ObservableObject
    {
        [ObservableProperty] private string course_id;
        [ObservableProperty] private string p;
        [ObservableProperty] private string video_id;
        [ObservableProperty] private string course_item_id;
    }
}
