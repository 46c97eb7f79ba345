/*
 * Observable upload result holding a file id, url and message, plus a file name and size that
 * start empty and zero.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels
{
    public partial class UploadMainsPracticeResponse : ObservableObject
    {
        [ObservableProperty]
        public string file_id;

		[ObservableProperty]
		public string file_url;

		[ObservableProperty]
		public string message;

        [ObservableProperty] public string fileName = "";

        [ObservableProperty] private double fileSize=0;
	}
}
