/*
 * Observable data models for course listings: CoursesModel holds one course's text, date and
 * progress fields; CoursesList groups courses with live classes; and DashboardModal wraps
 * dashboard data. Each field is marked so the MVVM toolkit generates a change-notifying property
 * for it.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Collections.ObjectModel;

namespace LantaVia.ApiService.NetworkModels;

public partial class CoursesModel : ObservableObject
{
    [ObservableProperty]
    public string? id = "";
    [ObservableProperty]
    public string? title;
    [ObservableProperty]
    public string? image_url;
    [ObservableProperty]
    public string? details;
    [ObservableProperty]
    public string? pricing_model;
    [ObservableProperty]
    public string? start_date_time;
    [ObservableProperty]
    public string? enrolled_on;
    [ObservableProperty]
    public string? expires_on;
    [ObservableProperty]
    public string expiry_date_time;
    [ObservableProperty]
    public string? created_on;
    [ObservableProperty]
    public double percentage_completed;
    [ObservableProperty]
    public string? tagline;

    /// <summary>
    /// Equality needs both Title and Id to match; an argument of another type is not equal, and
    /// a null Title or Id compares as a value.
    /// </summary>
    public override bool Equals(object? obj)
    {
        var value = obj as CoursesModel;
        return value != null && Title == value.Title && Id == value.Id;
    }

    /// <summary>
    /// Hashes on Id alone, and instances that Equals matches share an Id, so they hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return this.Id.GetHashCode();
    }

}

public partial class CoursesList : ObservableObject
{
    [ObservableProperty]
    public ObservableCollection<CoursesModel>? course_list;
    [ObservableProperty]
    public ObservableCollection<LiveClass>? live_class_list;
}

public partial class DashboardModal : ObservableObject
{
    [ObservableProperty]
    public Dashboard_Data? dashboard_data;
}
