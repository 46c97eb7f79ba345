/*
 * Pairs a nested CourseModel with the user's remaining mains-practice allowances, both read from a
 * single JSON object.
 */
#nullable enable

using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;

namespace LantaVia.ApiService.NetworkModels;

public partial class MainsTestPracticeModel : ObservableObject
{
    [JsonProperty("course")]
    [ObservableProperty]
    public CourseModel course;
    
    /// <summary>
    /// Null means the key was absent, which is different from zero remaining.
    /// </summary>
    [JsonProperty("mains_practice_remaining_no_of_question")]
    [ObservableProperty]
    public int? mains_practice_remaining_no_of_question;
    
    [JsonProperty("mains_practice_remaining_submission_per_day")]
    [ObservableProperty]
    public int? mains_practice_remaining_submission_per_day;
}
