/*
 * Observable data models for a course and its tabs: the toolkit's source generator turns each
 * [ObservableProperty] field into a property that raises change notifications, so bound views
 * refresh when values are set.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Text.Json.Serialization;

namespace LantaVia.ApiService.NetworkModels
{
    public partial class Course : ObservableObject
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
        public DateTime start_date_time;

        [ObservableProperty]
        public DateTime expiry_date_time;

        /// <summary>
        /// Nullable, unlike the start and expiry times, so it can stay unset instead of defaulting
        /// to DateTime.MinValue.
        /// </summary>
        [ObservableProperty]
        public DateTime? created_on;

        [ObservableProperty]
        public bool? expiry_extend_request_allowed;

        /// <summary>
        /// Replacing the whole list raises a property change, while adding or removing tabs raises
        /// the collection's own change events.
        /// </summary>
        [ObservableProperty]
        public System.Collections.ObjectModel.ObservableCollection<TabModel> tab_list;
    }

    public partial class TabModel : ObservableObject
    {
        [ObservableProperty]
        public int index = 0;

        [ObservableProperty]
        public bool enabled;

        [ObservableProperty]
        public string tab_content_type;

        [ObservableProperty]
        public string title;
    }
}
