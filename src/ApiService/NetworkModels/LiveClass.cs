/*
 * Models live class entries and their list wrapper; fields become generated change-notifying
 * properties, and entries compare equal by Id alone.
 */
using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using LantaVia.Converters;

namespace LantaVia.ApiService.NetworkModels
{
    public partial class LiveClass: ObservableObject, IHasDateRange
    {
        [ObservableProperty] public bool ext_live_class;
        [ObservableProperty] public string id;
        [ObservableProperty] public string title;
        [ObservableProperty] public string details;
        [ObservableProperty] public DateTime? start_date_time;
        [ObservableProperty] public DateTime? expiry_date_time;
        [ObservableProperty] public string subject_name;
        [ObservableProperty] public string teacher_name;
        
        public override bool Equals(object obj)
        {
            LiveClass liveClass = obj as LiveClass;
            // A null or non-LiveClass argument gives a null Id, so the result is false; this
            // instance's Id must be non-null.
            return Id.Equals(liveClass?.Id);
        }
        
        public override int GetHashCode()
        {
            // Hashes only Id, which keeps hash-based sets consistent with Equals.
            return Id.GetHashCode();
        }
    }

    public partial class LiveClassList: ObservableObject
    {
        [ObservableProperty] public List<LiveClass> live_class_list;
    }
}
