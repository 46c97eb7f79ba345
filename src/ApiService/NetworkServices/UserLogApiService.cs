/*
 * Sends client activity logs, error records and anomaly reports to the API as JSON, and uploads a
 * local ZIP log archive to a given URL. The posting methods share one HttpClient and follow the
 * same flow. Each serialises its model and POSTs it. On a non-success status it reads an
 * ErrorResponse and awaits HandlePreconditionFailed on it. Every exception is caught inside the
 * method. GetFileUploadPresignedUrl wraps its outcome in a Resource, and UploadLogFiles PUTs a
 * file with a separate client.
 */
using System.Net.Http.Headers;
using System.Net.Http.Json;
using LantaVia.ApiService.NetworkModels;
using LantaVia.Extenstions;
using static System.Text.Json.JsonElement;

namespace LantaVia.ApiService.NetworkServices;

public class UserLogApiService
{
    /// <summary>
    /// The relative paths used below only work if the client returned by ApiClient carries a base
    /// address; otherwise each send throws and is caught.
    /// </summary>
    internal readonly HttpClient client = ApiClient.GetHttpClient("https://media-portal.example/api/");

    /// <summary>
    /// video events
    /// </summary>
    /// <param name="request"></param>
    public async void VideoPlayerEvents(VideoLogModel request)
    {
        GenericSuccessResponse error = new GenericSuccessResponse
        {
            success = "false"
        };
        // Because the method is async void, an escaping exception would not reach the caller, so
        // all failures are caught here.
        try
        {
            // Posts to log-activity/, the same endpoint as FolderEvent and StudyMaterialEvents, so
            // the model type alone decides the payload shape.
            HttpResponseMessage returnData = await client.PostAsJsonAsync("log-activity/", request);
            if (returnData.IsSuccessStatusCode)
            {
                GenericSuccessResponse data = await returnData.Content.ReadFromJsonAsync<GenericSuccessResponse>();
                if (data != null)
                {
                }
            }
            else
            {
                // A body that deserialises to null is replaced by an empty ErrorResponse so the
                // handler always gets an instance; an unparseable body throws and is swallowed
                // below.
                ErrorResponse errorResponse = (await returnData.Content.ReadFromJsonAsync<ErrorResponse>()) ?? new ErrorResponse();
                ErrorResponse firstError = errorResponse;
                await firstError.HandlePreconditionFailed();
            }
        }
        catch (Exception)
        {
        }
    }
    /// <summary>
    /// folder events
    /// </summary>
    /// <param name="request"></param>
    public async void FolderEvent(FolderLogModel request)
    {
        GenericSuccessResponse error = new GenericSuccessResponse
        {
            success = "false"
        };
        try
        {
            // Same flow as VideoPlayerEvents, sending the folder model to log-activity/.
            HttpResponseMessage returnData = await client.PostAsJsonAsync("log-activity/", request);
            if (returnData.IsSuccessStatusCode)
            {
                GenericSuccessResponse data = await returnData.Content.ReadFromJsonAsync<GenericSuccessResponse>();
                if (data != null)
                {
                }
            }
            else
            {
                ErrorResponse errorResponse = (await returnData.Content.ReadFromJsonAsync<ErrorResponse>()) ?? new ErrorResponse();
                ErrorResponse firstError = errorResponse;
                await firstError.HandlePreconditionFailed();
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// study material events
    /// </summary>
    /// <param name="request"></param>
    public async void StudyMaterialEvents(StudyMaterialLogModel request)
    {
        GenericSuccessResponse error = new GenericSuccessResponse
        {
            success = "false"
        };

        try
        {
            // Same flow again, sending the study material model to log-activity/.
            HttpResponseMessage returnData = await client.PostAsJsonAsync("log-activity/", request);
            if (returnData.IsSuccessStatusCode)
            {
                GenericSuccessResponse data = await returnData.Content.ReadFromJsonAsync<GenericSuccessResponse>();
                if (data != null)
                {
                }
            }
            else
            {
                ErrorResponse errorResponse = (await returnData.Content.ReadFromJsonAsync<ErrorResponse>()) ?? new ErrorResponse();
                ErrorResponse firstError = errorResponse;
                await firstError.HandlePreconditionFailed();
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Unlike the event methods this returns a Task, so callers can await it; failures are still
    /// swallowed, so the task completes normally even when the post fails.
    /// </summary>
    public async Task RecordError(RecordErrorModel request)
    {
        GenericSuccessResponse error = new GenericSuccessResponse
        {
            success = "false"
        };

        try
        {
            // Targets record-error/ rather than log-activity/.
            HttpResponseMessage returnData = await client.PostAsJsonAsync("record-error/", request);
            if (returnData.IsSuccessStatusCode)
            {
                GenericSuccessResponse data = await returnData.Content.ReadFromJsonAsync<GenericSuccessResponse>();
                if (data != null)
                {
                }
            }
            else
            {
                ErrorResponse errorResponse = (await returnData.Content.ReadFromJsonAsync<ErrorResponse>()) ?? new ErrorResponse();
                ErrorResponse firstError = errorResponse;
                await firstError.HandlePreconditionFailed();
            }
        }
        catch (Exception)
        {
        }
    }


    /// <summary>
    /// Fire-and-forget like the event methods, but it targets devices/ad/.
    /// </summary>
    public async void AnomalyReporter(AnomalyRequest request)
    {
        GenericSuccessResponse error = new GenericSuccessResponse
        {
            success = "false"
        };

        try
        {
            // With the default web JSON options, the generated properties are sent as at, event
            // and data.
            HttpResponseMessage returnData = await client.PostAsJsonAsync("devices/ad/", request);
            if (returnData.IsSuccessStatusCode)
            {
                GenericSuccessResponse data = await returnData.Content.ReadFromJsonAsync<GenericSuccessResponse>();
                if (data != null)
                {
                }
            }
            else
            {
                ErrorResponse errorResponse = (await returnData.Content.ReadFromJsonAsync<ErrorResponse>()) ?? new ErrorResponse();
                ErrorResponse firstError = errorResponse;
                await firstError.HandlePreconditionFailed();
            }
        }
        catch (Exception)
        {
        }
    }


    // presigned url for log upload
    public async Task<Resource<UploadZipPresignedResponse>> GetFileUploadPresignedUrl()
    {
        // Starting from an empty response means every Error result still carries a non-null value.
        var _data = new UploadZipPresignedResponse();

        try
        {
            // Null content sends the POST with no request body.
            HttpResponseMessage result = await client.PostAsync("generate-log-presigned-url/", null);
            string logoutMessage = "";
            if (result.IsSuccessStatusCode)
            {
                var data = await result.Content.ReadFromJsonAsync<UploadZipPresignedResponse>();
                // A success status with a null body falls through to the generic error at the end.
                if (data != null)
                {
                    _data = data;

                    return Resource<UploadZipPresignedResponse>.Success(_data);
                }

            }
            else
            {
                ErrorResponse errorResponse = (await result.Content.ReadFromJsonAsync<ErrorResponse>()) ?? new ErrorResponse();
                ErrorResponse firstError = errorResponse;

                // The handler runs before the message is built, so its effect happens even though
                // an Error is returned.
                await firstError.HandlePreconditionFailed();


                // The first error description, or a generic text when the list is null or empty,
                // is passed with the response to GetLogoutMessage to form the returned message.
                logoutMessage = result.GetLogoutMessage(firstError.Error_description?.FirstOrDefault() ?? "something went wrong");

                return Resource<UploadZipPresignedResponse>.Error(_data, logoutMessage);
            }
            // Reached only when the status was successful but the body deserialised to null.
            return Resource<UploadZipPresignedResponse>.Error(_data, "some error");

        }
        catch (Exception ex)
        {
            // Network or parse failures become an Error whose message ModifyServerError derives
            // from the exception text.
            string logoutMessage = ex.Message.ModifyServerError();
            return Resource<UploadZipPresignedResponse>.Error(_data, logoutMessage);
        }
    }

    /// <summary>
    /// fileUrl is a local path opened with File.OpenRead, and uploadUrl is the target of the PUT.
    /// </summary>
    public async Task<Resource<bool>> UploadLogFiles(string fileUrl, string uploadUrl)
    {
        try
        {
            // A fresh client is used, so nothing configured on the shared API client applies to
            // this request.
            using var httpClient = new HttpClient();

            // Open ZIP file
            await using var stream = File.OpenRead(fileUrl);
            var content = new StreamContent(stream);
            content.Headers.ContentType = new MediaTypeHeaderValue("application/zip");
            // Declares the full file size up front, so the server receives a fixed-length body.
            content.Headers.ContentLength = stream.Length;

            var response = await httpClient.PutAsync(uploadUrl, content);

            // The outcome is Success(true) on a 2xx status; otherwise it is Error(false) with the
            // status name, e.g. a 403 gives Forbidden.
            return response.IsSuccessStatusCode switch
            {
                true => Resource<bool>.Success(true),
                false => Resource<bool>.Error(false, response.StatusCode.ToString())
            };
        }
        catch (Exception ex)
        {
            // A missing file, an I/O fault or a network exception is returned as Error(false) with
            // the raw exception message.
            return Resource<bool>.Error(false, ex.Message);
        }
    }
}
