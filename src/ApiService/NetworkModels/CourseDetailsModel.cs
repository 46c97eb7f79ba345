/*
 * Holds observable data for a course's details: the course, its list of folder entries and a
 * breadcrumb trail. Each field gets a generated property that raises change notifications when it
 * is set.
 */
using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;
using CommunityToolkit.Mvvm.ComponentModel;

namespace LantaVia.ApiService.NetworkModels
{
    public partial class CourseFolderItem : ObservableObject
    {
        /// <summary>
        /// The generator turns each field into a property by capitalizing only its first letter, so
        /// course_id becomes Course_id; writing the public field directly sends no notification.
        /// </summary>
        [ObservableProperty] public string? id;
        [ObservableProperty] public string? course_id;

        [ObservableProperty] public string? folder_name;
        [ObservableProperty] public string? item_type;
        [ObservableProperty] public string? item_content_id;
        [ObservableProperty] public bool? is_active;
        [ObservableProperty] public bool? is_download_paused;
        /// <summary>
        /// Starts as false rather than null, unlike is_active and is_download_paused.
        /// </summary>
        [ObservableProperty] public bool? is_downloaded = false;
        [ObservableProperty] public bool? is_partial_downloaded = false;
        [ObservableProperty] public DateTime? created_on;
        [ObservableProperty] public string? last_accessed;
        [ObservableProperty] public string? published_on;
        [ObservableProperty] public double percentage_completed;
        [ObservableProperty] public int watch_duration_in_seconds;
        [ObservableProperty] public int child_item_count;
        [ObservableProperty] public double opens_count;
        [ObservableProperty] public string? expiry_date;
        [ObservableProperty] public bool? has_expired;
        [ObservableProperty] public bool? expiry_extend_request_allowed;
        [ObservableProperty] public Data? data;
    }
    public partial class CourseItem : ObservableObject
    {
        [ObservableProperty] public List<CourseFolderItem>? item_list;
    }
    public partial class Breadcrumb : ObservableObject
    {
        /// <summary>
        /// These fields are private, so other code reaches them only through the generated
        /// properties.
        /// </summary>
        [ObservableProperty] string? id;
        [ObservableProperty] string? folder_name;
        [ObservableProperty] string? item_type;
    }

    public partial class CourseDetailsModel : ObservableObject
    {
        [ObservableProperty] public Course? course;
        [ObservableProperty] public CourseItem? course_item;
        /// <summary>
        /// Replacing this list notifies listeners, but adding or removing its items does not.
        /// </summary>
        [ObservableProperty] public List<Breadcrumb>? breadcrumb_list;
    }

    public partial class BreadcrumbList : ObservableObject
    {
        /// <summary>
        /// An ObservableCollection also raises events when items are added or removed.
        /// </summary>
        [ObservableProperty] public ObservableCollection<Breadcrumb>? breadcrumb_items;
    }
}
