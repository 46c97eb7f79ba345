/*
 * Carries the id of a file to delete as an observable property.
 */
using CommunityToolkit.Mvvm.ComponentModel;



namespace LantaVia.ApiService.NetworkModels
{
    public partial class DeleteFileModel : ObservableObject
    {
        [ObservableProperty]
        public string file_id;

    }
}
