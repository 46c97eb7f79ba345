/*
 * One video activity log entry with every value as text; the toolkit generates a notifying
 * property per field, e.g. _course_id gives Course_id.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels
{
	public partial class VideoLogModel : ObservableObject
	{
		[ObservableProperty] string _activity_type;
		[ObservableProperty] string _course_id;
		[ObservableProperty] string _course_item_id;
		[ObservableProperty] string _video_id;
		[ObservableProperty] string _download_size;
		[ObservableProperty] string _activity_datetime;
	}
}
