/*
 * Submission record for Newtonsoft.Json: the property: target places each JsonProperty attribute
 * on the toolkit-generated property, so JSON keys bind to notifying properties rather than to the
 * raw fields.
 */
using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;
using System.Text.Json.Serialization;

using CommunityToolkit.Mvvm.ComponentModel;


namespace LantaVia.ApiService.NetworkModels;
public partial class SubmissionList : ObservableObject
{
    [ObservableProperty]
    [property: JsonProperty("status")]
    public string status;

    [ObservableProperty]
    [property: JsonProperty("id")]
    public string id;

    /// <summary>
    /// Nullable, so a missing or null count stays null instead of reading as zero.
    /// </summary>
    [ObservableProperty]
    [property: JsonProperty("no_of_questions")]
    public int? no_of_questions;

    /// <summary>
    /// The "N/A" default survives only when the key is absent, because Newtonsoft by default writes
    /// an explicit JSON null over it.
    /// </summary>
    [ObservableProperty]
    [property: JsonProperty("rejection_reason")]
    public string rejection_reason = "N/A";

    /// <summary>
    /// Typed as object, so any JSON value shape is accepted and callers must inspect what arrives.
    /// </summary>
    [ObservableProperty]
    [property: JsonProperty("reason")]
    public object reason;

    [ObservableProperty]
    [property: JsonProperty("subject_name")]
    public string subject_name;

    [ObservableProperty]
    [property: JsonProperty("submitted_on")]
    public DateTime? submitted_on;

    [ObservableProperty]
    [property: JsonProperty("evaluation_id")]
    public object evaluation_id;

    [ObservableProperty]
    [property: JsonProperty("marks")]
    public double? marks;

    [ObservableProperty]
    [property: JsonProperty("maximum_marks")]
    public double? maximum_marks;

    [ObservableProperty]
    [property: JsonProperty("comments")]
    public string comments = "N/A";

    [ObservableProperty]
    [property: JsonProperty("evaluated_answer_sheet_url")]
    public string evaluated_answer_sheet_url;

    [ObservableProperty]
    [property: JsonProperty("answer_sheet_url")]
    public string answer_sheet_url;
}
