/*
 * Holds one item's details, file list, playback counters, watermark settings and date range as a
 * bindable model; each [ObservableProperty] field makes the CommunityToolkit source generator emit
 * a matching property that raises change notifications when assigned, so bound views update.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using LantaVia.Converters;

namespace LantaVia.ApiService.NetworkModels
{
    public partial class Data : ObservableObject, IHasDateRange
    {
        [ObservableProperty]
        public string id;

        [ObservableProperty]
        public string title;

        [ObservableProperty]
        public int? total_chunks_count;

        [ObservableProperty]
        public string details;

        [ObservableProperty]
        public string created_on;

        /// <summary>
        /// Starts at 2, so a new instance has a thread count before any other value is assigned.
        /// </summary>
        [ObservableProperty]
        public int download_thread_count = 2;

        [ObservableProperty]
        public List<DownloadableFile> files;

        [ObservableProperty]
        public string last_played_on;

        [ObservableProperty]
        public string last_accessed;

        [ObservableProperty]
        public double opens_count;

        [ObservableProperty]
        public double size;
        
        [ObservableProperty]
        public int duration;

        [ObservableProperty]
        public int watch_duration_in_seconds;

        [ObservableProperty]
        public int max_watch_duration_in_minutes;

        [ObservableProperty]
        public int max_open_count;

        /// <summary>
        /// Nullable, yet initialised to 0 rather than null.
        /// </summary>
        [ObservableProperty]
        public float? downloadPercentage = 0;

        /// <summary>
        /// Stays null until watermark data is assigned.
        /// </summary>
        [ObservableProperty]
        public WmData wm_Data = null;

        [ObservableProperty]
        public DateTime? start_date_time;

        [ObservableProperty]
        public DateTime? expiry_date_time;

        [ObservableProperty]
        public bool? is_live_class_expired;
    }
}
