/*
 * Loads the user's notifications through the home page API service and splits them into unread and
 * read collections for binding. Once the server confirms a notification was marked read, it moves
 * that one notification from the unread collection to the read one. GetNotifications must run
 * before MarkNotificationAsRead, because the move works on the collections that GetNotifications
 * builds. Error messages appear in an alert unless ShouldMaskError says to mask them.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using LantaVia.ApiService.NetworkModels;
using LantaVia.ApiService.NetworkServices;
using LantaVia.Extenstions;

namespace LantaVia.ViewModels
{
    public partial class NotificationsViewModel : ObservableObject
    {
        /// <summary>
        /// Supplies both the notification list and the mark-as-read call, and is injected through
        /// the constructor.
        /// </summary>
        private readonly HomePageApiService homePageApiService;

        [ObservableProperty]
        public NotificationsModel notifications;

        [ObservableProperty]
        public ObservableCollection<Notification> readNotifications;

        [ObservableProperty]
        public ObservableCollection<Notification> unreadNotifications;

        /// <summary>
        /// Set to true for as long as GetNotifications is waiting on the service, and cleared at
        /// the end whatever the outcome.
        /// </summary>
        [ObservableProperty]
        public bool isPageLoading;
        public NotificationsViewModel(HomePageApiService homePageService)
        {
            homePageApiService = homePageService;
            IsPageLoading = false;
        }

        public async Task GetNotifications()
        {
            IsPageLoading = true;
            var response = await homePageApiService.GetNotifications();
            if(response.Status == Status.Success && response.Data != null)
            {
                Notifications = response.Data;
                // Splits the list by Is_read: items flagged false go to unread and items flagged
                // true go to read. For example, items flagged false, true, false give two unread
                // and one read.
                UnreadNotifications = new ObservableCollection<Notification>(Notifications.Notifications.Where(e => e.Is_read == false));
                ReadNotifications = new ObservableCollection<Notification>(Notifications.Notifications.Where(e => e.Is_read == true));
                OnPropertyChanged("UnreadNotifications");
                OnPropertyChanged("ReadNotifications");
                IsPageLoading = false;
            }
            else if(response.Status == Status.Error)
            {
                // Only unmasked errors are shown to the user; a masked error ends silently.
                if(!response.Message.ShouldMaskError())
                {
                    await Shell.Current.DisplayAlert("Error", response.Message, "OK");
                    IsPageLoading = false;
                }
            }
            // Cleared whatever the answer, a masked error or any other status included.
            IsPageLoading = false;
        }

        /// <summary>
        /// The item is moved locally only when the status is Success and Data is non-null; on any
        /// other result both collections stay unchanged.
        /// </summary>
        public async Task MarkNotificationAsRead(string NotificaitonId)
        {
            var response = await homePageApiService.MarkNotificationRead(NotificaitonId);
            if(response.Status == Status.Success)
            {
                if (response.Data != null)
                {
                    MoveNotificationFromUnReadToRead(NotificaitonId);
                }
            }
        }
        /// <summary>
        /// Finds the first unread item whose Id equals the given id, removes it from
        /// UnreadNotifications and appends it to the end of ReadNotifications. If no id matches,
        /// index stays -1 and neither collection changes.
        /// </summary>
        private void MoveNotificationFromUnReadToRead(string NotificationId)
        {
            int index = -1;
            Notification notificationToMove = null;

            for (int i = 0; i < UnreadNotifications.Count; i++)
            {
                if (UnreadNotifications[i].Id.Equals(NotificationId))
                {
                    index = i;
                    break;
                }
            }

            // This check keeps RemoveAt from running when the search found no match.
            if (index >= 0 && index < UnreadNotifications.Count)
            {
                notificationToMove = UnreadNotifications[index];
                UnreadNotifications.RemoveAt(index);

                OnPropertyChanged("UnreadNotifications");
            }

            if (notificationToMove != null)
            { 
                ReadNotifications.Add(notificationToMove);                
                OnPropertyChanged("ReadNotifications");
            }
        }
    }
}
