/*
 * Builds the data template for video items, creating a video view for each one and routing its
 * delete, download, play and access-request events to this page's handlers.
 */
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.Logging;
using LantaVia.ApiService.NetworkModels;
using LantaVia.Constants;
using LantaVia.Templates;
using LantaVia.ViewModels;
using System.Text.Json;

namespace LantaVia.Views.CorePages.CourseDetails;

public partial class CourseDetails : ContentPage
{
	private DataTemplate CreateVideoItemTemplate()
	{
		// The factory runs for each item the template creates, so every view subscribes its own
		// events to these page handlers.
		return new DataTemplate( () =>
		{
			var videoTemplate = new ParentVideoTemplate();
			videoTemplate.DeleteClickEvent += OnDeleteButtonClicked;
			videoTemplate.DownloadClickedEvent += OnDownloadButtonClicked;
			// This relative path resolves against whatever BindingContext the created view
			// receives.
			videoTemplate.SetBinding( ParentVideoTemplate.ExpiryProperty, new Binding( "CourseDetail.Expiry_extend_request_allowed" ) );
			videoTemplate.PlayClickEvent += OnPlayButtonClicked;
			videoTemplate.RequestVideoAccessClicked += OnRequestVideoAccessClicked;
			return videoTemplate;
		} );
	}
}
