/*
 * Holds dashboard data as observable objects. A dashboard groups the user's courses, the popular
 * courses and the announcements, and OnlyAnnouncements carries announcements alone. Each
 * [ObservableProperty] field gets a generated property that raises change notifications when it is
 * set, so bound views update. That is why every class here must stay partial and derive from
 * ObservableObject. Ids and dates are kept as plain strings and are not parsed here.
 */
using CommunityToolkit.Mvvm.ComponentModel;



namespace LantaVia.ApiService.NetworkModels
{
    public partial class Dashboard_Data : ObservableObject
    {
        /// <summary>
        /// The three arrays start null until they are assigned, unlike the one in
        /// OnlyAnnouncements, so code that reads them must check for null before iterating.
        /// </summary>
        [ObservableProperty]
        public Your_Courses[] your_courses;
        [ObservableProperty]
        public Popular_Courses[] popular_courses;
        [ObservableProperty]
        public Announcements[] announcements;

    }
    public partial class OnlyAnnouncements : ObservableObject
    {
        /// <summary>
        /// Starts as an empty array, so code can iterate it before any announcements are assigned.
        /// </summary>
        [ObservableProperty]
        public Announcements[] announcements = Array.Empty<Announcements>();

    }

    public partial class Your_Courses : ObservableObject
    {
        [ObservableProperty]
        public string id;
        [ObservableProperty]
        public string title;
        [ObservableProperty]
        public string details;
        [ObservableProperty]
        public string pricing_model;
        [ObservableProperty]
        public string start_date_time;
        [ObservableProperty]
        public string expiry_date_time;
        [ObservableProperty]
        public string created_on;
        /// <summary>
        /// Starts at a fixed placeholder image address, so a course with no image assigned still
        /// has one to show.
        /// </summary>
        [ObservableProperty]
        public string image_url = "https://picsum.photos/200/300?image=0";
        [ObservableProperty]
        public string enrolled_on;
        [ObservableProperty]
        public string expires_on;
        [ObservableProperty]
        public double percentage_completed;

    }

    public partial class Announcements : ObservableObject
    {
        [ObservableProperty]
        public string id;
        [ObservableProperty]
        public string language;
        [ObservableProperty]
        public string title;
        [ObservableProperty]
        public string details;
        [ObservableProperty]
        public string start_date;
        [ObservableProperty]
        public string expiry_date;
        [ObservableProperty]
        public string published_on;
        [ObservableProperty]
        public string created_on;
    }

    public partial class Popular_Courses : ObservableObject
    {
       
        [ObservableProperty]
        public string id;
        [ObservableProperty]
        public string title;
        [ObservableProperty]
        public string details;
        [ObservableProperty]
        public string pricing_model;
        [ObservableProperty]
        public string created_on;
        /// <summary>
        /// Uses a different placeholder address from Your_Courses, so the two lists do not share
        /// the same default image.
        /// </summary>
        [ObservableProperty]
        public string image_url = "https://picsum.photos/200/300?image=1";

    }


}
