/*
 * Observable models for a course item's expiry extension: CourseItemExpiryExtensionStatus wraps a
 * detail with expiry flags and request counts, and that detail holds the latest extension request
 * with its status, message and timestamps.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace LantaVia.ApiService.NetworkModels;
public partial class ExpiryExtendRequest : ObservableObject
{

    [ObservableProperty]
    private string? status;


    [ObservableProperty]
    private string? message;

    [ObservableProperty]
    private string? title;

    /// <summary>
    /// The timestamps are nullable, so a date that is absent stays null instead of taking a default
    /// value.
    /// </summary>
    [ObservableProperty]
    private DateTime? created_on;

    [ObservableProperty]
    private DateTime? updated_on;
}

public partial class ExtendExpiryRequestDetail : ObservableObject
{
    [ObservableProperty]
    bool has_expired;

    [ObservableProperty]
    bool expiry_extend_request_allowed;

    [ObservableProperty]
    bool has_expiry_extend_request_exhausted;

    [ObservableProperty]
    int max_expiry_extend_request_count;

    [ObservableProperty]
    int remaining_expiry_extend_request_count;


    /// <summary>
    /// The nested request object is not marked nullable, unlike the fields of the request itself.
    /// </summary>
    [ObservableProperty]
    ExpiryExtendRequest expiry_extend_request;
}

public partial class CourseItemExpiryExtensionStatus : ObservableObject
{
    [ObservableProperty]
    private ExtendExpiryRequestDetail expiry_extend_request_detail;
}
