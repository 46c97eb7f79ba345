namespace LantaVia.ApiService.NetworkModels;

/// <summary>State of a request; the names are also the StateContainer keys the pages show.</summary>
public enum Status
{
    None,
    Loading,
    Success,
    Error,
}

/// <summary>State of a mains-practice answer copy upload.</summary>
public enum FileUploadStatus
{
    None,
    Uploading,
    Success,
    Failed,
}

/// <summary>State of a mains-practice submission.</summary>
public enum FormSubmissionStatus
{
    None,
    Uploading,
    Success,
    Failed,
}
