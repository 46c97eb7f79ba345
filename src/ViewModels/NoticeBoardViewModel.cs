/*
 * Loads notice board announcements through HomePageApiService and exposes them as a bindable
 * collection.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using LantaVia.ApiService.NetworkModels;
using LantaVia.ApiService.NetworkServices;

namespace LantaVia.ViewModels
{
    public partial class NoticeBoardViewModel : ObservableObject
    {
        private HomePageApiService homeApiService;

        public NoticeBoardViewModel(HomePageApiService homeApiService) => this.homeApiService = homeApiService;

        [ObservableProperty]
        public ObservableCollection<Announcements> announcementsData;
        /// <summary>
        /// Because this is async void, callers cannot await it. Errors only reach the console, and
        /// on failure or empty data the previous list is kept.
        /// </summary>
        public async void FetchAnnouncements()
        {
            try
            {
                Resource<OnlyAnnouncements> response = await homeApiService.GetAnnouncementData();
                if (response.Status == Status.Success && response.Data != null)
                {
                    // Replacing the collection makes the generated property raise a change
                    // notification for bindings.
                    AnnouncementsData = new ObservableCollection<Announcements>(response.Data.Announcements);
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
            }
        }
    }
}
