/*
 * Observable model with one url field, exposed as a generated Url property.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels
{
	public partial class UploadZipPresignedResponse:ObservableObject
	{
		[ObservableProperty]
		private string url;
    }
}
