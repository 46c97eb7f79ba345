/*
 * Holds one course as it arrives in JSON. Newtonsoft.Json maps each snake_case key named in
 * JsonProperty onto the matching public field. The toolkit's ObservableProperty generator adds a
 * property for each field that raises change notifications for bindings. Deserialization writes
 * the fields directly, so it raises no notifications.
 */
#nullable enable

using CommunityToolkit.Mvvm.ComponentModel;
using Newtonsoft.Json;

namespace LantaVia.ApiService.NetworkModels;

public partial class CourseModel : ObservableObject
{
    [JsonProperty("id")]
    [ObservableProperty]
    public string id;
    
    [JsonProperty("title")]
    [ObservableProperty]
    public string title;
    
    /// <summary>
    /// These nullable flags stay null when the key is missing or null, which lets code tell "not
    /// sent" apart from false.
    /// </summary>
    [JsonProperty("course_content")]
    [ObservableProperty]
    public bool? course_content;
    
    [JsonProperty("live_class")]
    [ObservableProperty]
    public bool? live_class;
    
    [JsonProperty("subjective_test")]
    [ObservableProperty]
    public bool? subjective_test;
    
    [JsonProperty("mcq_test")]
    [ObservableProperty]
    public bool? mcq_test;
    
    /// <summary>
    /// Tab identifiers in display order; the list stays null if the key is absent.
    /// </summary>
    [JsonProperty("course_tab_order")]
    [ObservableProperty]
    public List<string> course_tab_order;
   
    [JsonProperty("mains_practice")]
    [ObservableProperty]
    public bool? mains_practice;
   
    [JsonProperty("tagline")]
    [ObservableProperty]
    public string tagline;
    
    [JsonProperty("details")]
    [ObservableProperty]
    public string details;
    
    [JsonProperty("pricing_model")]
    [ObservableProperty]
    public string pricing_model;
    
    /// <summary>
    /// Course-wide mains-practice limits; a user's remaining counts arrive separately in
    /// MainsTestPracticeModel.
    /// </summary>
    [JsonProperty("mains_practice_max_no_of_question")]
    [ObservableProperty]
    public int? mains_practice_max_no_of_question;
    
    [JsonProperty("mains_practice_max_submission_per_day")]
    [ObservableProperty]
    public int? mains_practice_max_submission_per_day;
    
    [JsonProperty("tab_list")]
    [ObservableProperty]
    public List<TabList> tab_list;
    
    /// <summary>
    /// Held as double so fractional megabyte limits such as 2.5 survive deserialization.
    /// </summary>
    [JsonProperty("mains_practice_answer_file_size_limit_in_mb")]
    [ObservableProperty]
    public double? mains_practice_answer_file_size_limit_in_mb;
    
    [JsonProperty("mains_practice_answer_file_page_count_limit")] 
    [ObservableProperty]
    public int? mains_practice_answer_file_page_count_limit;
    
    [JsonProperty("subject_list")]
    [ObservableProperty]
    public List<SubjectList> subject_list;
    
    [JsonProperty("submission_list")]
    [ObservableProperty]
    public List<SubmissionList> submission_list;
}
