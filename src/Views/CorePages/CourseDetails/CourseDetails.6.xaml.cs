using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Maui.Core;
using Microsoft.Extensions.Logging;
using LantaVia.ApiService.NetworkModels;
using LantaVia.ApiService.NetworkServices.VideoNetworkService;
using LantaVia.Constants;
using LantaVia.Resources.Fonts;
using LantaVia.Services;
using LantaVia.Services.PopupService.VideoAccessRequestPopup;
using LantaVia.Templates;
using LantaVia.UserControls;
using LantaVia.ViewModels;
using LantaVia.Views.App_ModalPages;
using System.Text.Json;

namespace LantaVia.Views.CorePages.CourseDetails;

[QueryProperty( nameof(ItemId), "ItemId" )]
public partial class CourseDetails : ContentPage
{
	public CourseDetails()
	{
		InitializeComponent();
		_viewModel = ViewModelService.CourseDetails;
		BindingContext = _viewModel;
		// Download progress arrives through the static VideoDownloadTask events, so the page
		// subscribes once per instance, before any row exists.
		VideoDownloadTask.DownloadStarted += OnVideoDownloadStarted;
		VideoDownloadTask.DownloadPaused += OnVideoDownloadPaused;
		VideoDownloadTask.DownloadResumed += OnVideoDownloadResumed;
		VideoDownloadTask.DownloadedSuccessfully += OnVideoDownloadCompleted;
		VideoDownloadTask.DownloadStatusUpdated += OnVideoDownloadUpdated;
		VideoDownloadTask.DownloadFailed += OnVideoDownloadFailed;
	}

	/// <summary>
	/// The delegate runs for every row the list creates, so each row gets its own handlers pointing
	/// back to this page.
	/// </summary>
	private DataTemplate CreateVideoItemTemplate()
	{
		return new DataTemplate( () =>
		{
			var videoTemplate = new ParentVideoTemplate();
			videoTemplate.DeleteClickEvent += OnDeleteButtonClicked;
			videoTemplate.DownloadClickedEvent += OnDownloadButtonClicked;
			// This path resolves against each row's binding context, not the page's view model.
			videoTemplate.SetBinding( ParentVideoTemplate.ExpiryProperty, new Binding( "CourseDetail.Expiry_extend_request_allowed" ) );
			videoTemplate.PlayClickEvent += OnPlayButtonClicked;
			videoTemplate.RequestVideoAccessClicked += OnRequestVideoAccessClicked;
			return videoTemplate;
		} );
	}
}
