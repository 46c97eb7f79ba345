/*
 * Error model whose constructor pre-fills a generic message, an empty code and empty error data.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System.Text.Json.Serialization;

namespace LantaVia.ApiService.NetworkModels;

public partial class ErrorResponse : ObservableObject
{
    public ErrorResponse()
    {
        error_description = ["something went wrong!"];
        errors = new Errors() { __all__ = new() };
        code = "";
        data = new ErrorData();
    }

    [ObservableProperty]
    public List<string> error_description;

    /// <summary>
    /// System.Text.Json skips this property both ways, so it keeps the constructor's value.
    /// </summary>
    [JsonIgnore]
    public Errors errors { get; set; }

    [ObservableProperty]
    public string code;

    [ObservableProperty]
    public ErrorData data;
}
