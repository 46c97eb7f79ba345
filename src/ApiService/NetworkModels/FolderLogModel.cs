/*
 * Describes one logged activity whose type defaults to "FOLDER_OPEN"; the date and time are a
 * plain string with no format check here.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels;

public partial class FolderLogModel : ObservableObject
{
    [ObservableProperty]
    private string activity_type = "FOLDER_OPEN";

    [ObservableProperty] private string course_id;
    [ObservableProperty] private string course_item_id;
    [ObservableProperty] private string activity_datetime;
}
