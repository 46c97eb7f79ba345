/*
 * Wraps the course backend's HTTP endpoints for course lists, course details, access-expiry
 * extension, video and download metadata, presigned file downloads and the mains-practice upload,
 * delete and submit flow. Every public method follows the same path: build a relative endpoint,
 * send one request through the shared HttpClient, and turn the outcome into a Resource that is
 * either Success with the deserialized model or Error carrying a freshly constructed empty model
 * and a message. Failed status codes go through three HttpExtenstions helpers in a fixed order
 * before the message is chosen. Exceptions raised inside each try block are logged and returned as
 * Error rather than thrown to the caller.
 */
using System;
using System.Buffers;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Json;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using LantaVia.Extenstions;
using LantaVia.ApiService.NetworkModels;

namespace LantaVia.ApiService.NetworkServices
{
    public class CourseApiService
    {

        /// <summary>
        /// Created once in the constructor and reused by every request method; being internal, it
        /// is also reachable from other code in the same assembly.
        /// </summary>
        internal readonly HttpClient client;

        /// <summary>
        /// Used here only as an argument to LogoutUserIfInvalidToken when a response has a failure
        /// status.
        /// </summary>
        private readonly Storage.ISmallDataStorage _storage;
        /// <summary>
        /// Like the storage, handed only to LogoutUserIfInvalidToken on failed responses.
        /// </summary>
        private readonly Factory.DatabaseFactory dbFactory;
        private readonly ILogger<CourseApiService> _logger;
        public CourseApiService(Storage.ISmallDataStorage storage, Factory.DatabaseFactory dbFactory, ILogger<CourseApiService> logger)
        {
            _storage = storage;
            this.dbFactory = dbFactory;
            _logger = logger;
            client = ApiClient.GetHttpClient("https://courses.example/api/");

        }

        public async Task<Resource<FileDownloadModel>> GetFileDetailsForDownload(FileDownloadRequestModel request)
        {
            // Placeholder returned inside every Error result so callers always receive a non-null
            // model even when the request fails.
            FileDownloadModel? data = new();
            try
            {
                var endPoint = $"generate-presigned-url/";
                // The request object is serialized as the JSON body; connection failures and
                // timeouts throw here and are handled by the catch below.
                var response = await client.PostAsJsonAsync(endPoint, request);
                if (response.IsSuccessStatusCode)
                {
                    // Returns null when the body is the JSON literal null; that case skips the
                    // Success branch and ends at the generic error further down.
                    var result = await response.Content.ReadFromJsonAsync<FileDownloadModel>();
                    if (result != null)
                    {
                        return Resource<FileDownloadModel>.Success(result);
                    }
                }
                else
                {
                    // Runs before the error body is read, so it still sees the response even if
                    // parsing that body later throws.
                    await HttpExtenstions.LogoutUserIfInvalidToken(response, _storage, dbFactory);
                    // A JSON null body becomes an empty ErrorResponse, while a body that is not
                    // JSON throws and is handled by the catch instead of producing a server
                    // message.
                    var errorMessage = await response.Content.ReadFromJsonAsync<ErrorResponse>() ?? new ErrorResponse();
                    await HttpExtenstions.HandlePreconditionFailed(errorMessage);
                    // Takes the first Error_description entry, so ["Token expired", "Retry"]
                    // yields "Token expired"; a missing list falls back to the default text, while
                    // an empty list makes First throw and ends in the catch. The chosen text and
                    // the response both go to GetLogoutMessage, which produces the final message.
                    var errMessage = HttpExtenstions.GetLogoutMessage(response, errorMessage!.Error_description?.First() ?? "something went wrong");
                    return Resource<FileDownloadModel>.Error(data, errMessage);

                }
                // Reached only when the status was successful but the body deserialized to null.
                return Resource<FileDownloadModel>.Error(data, "something went wrong");
            }
            catch (Exception e)
            {
                // Logged at Information level with a short tag that identifies the failing call;
                // the caller gets the exception message after ModifyServerError rather than the
                // exception itself.
                _logger.LogInformation(e, "getFdFD");
                return Resource<FileDownloadModel>.Error(data, e.Message.ModifyServerError());

            }
        }

        public async Task<Resource<CoursesList>> GetCoursesList()
        {

            CoursesList? data = new();
            try
            {
                var endPoint = $"courses/";

                // Plain GET with no query string; the whole course list comes back in one response
                // body.
                var response = await client.GetAsync(endPoint);
                if (response.IsSuccessStatusCode)
                {

                    var result = await response.Content.ReadFromJsonAsync<CoursesList>();
                    if (result != null)
                    {
                        return Resource<CoursesList>.Success(result);
                    }
                }
                else
                {
                    await HttpExtenstions.LogoutUserIfInvalidToken(response, _storage , dbFactory);
                    var errorMessage = await response.Content.ReadFromJsonAsync<ErrorResponse>() ?? new ErrorResponse();
                    await HttpExtenstions.HandlePreconditionFailed(errorMessage);
                    var errMessage = HttpExtenstions.GetLogoutMessage(response, errorMessage!.Error_description?.First() ?? "something went wrong");
                    return Resource<CoursesList>.Error(data, errMessage);
                }
                return Resource<CoursesList>.Error(data, "something went wrong");
            }
            catch (Exception e)
            {
                _logger.LogInformation(e, "getCD");
                return Resource<CoursesList>.Error(data, e.Message.ModifyServerError());
            }
        }

        /// <summary>
        /// UrlPath is sent exactly as given, so the caller decides the full path, and an absolute
        /// URI bypasses the client's base address entirely.
        /// </summary>
        public async Task<Resource<CourseDetailsModel>> GetCoursesDetails(string UrlPath)
        {

            var data = new CourseDetailsModel();
            try
            {
                // No trailing slash or prefix is added here, unlike the fixed endpoints in the
                // other methods.
                var endPoint = UrlPath;
                var response = await client.GetAsync(endPoint);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadFromJsonAsync<CourseDetailsModel>();
                    if (result != null)
                    {
                        return Resource<CourseDetailsModel>.Success(result);
                    }
                }
                else
                {
                    await HttpExtenstions.LogoutUserIfInvalidToken(response, _storage, dbFactory);
                    var errorMessage = await response.Content.ReadFromJsonAsync<ErrorResponse>() ?? new ErrorResponse();
                    await HttpExtenstions.HandlePreconditionFailed(errorMessage);
                    var errMessage = HttpExtenstions.GetLogoutMessage(response, errorMessage!.Error_description?.First() ?? "something went wrong");
                    return Resource<CourseDetailsModel>.Error(data, errMessage);
                }
                return Resource<CourseDetailsModel>.Error(data, "something went wrong");
            }
            catch (Exception e)
            {

                _logger.LogInformation(e, "getCourseD");
                return Resource<CourseDetailsModel>.Error(data, e.Message.ModifyServerError());
            }
        }

        public async Task<Resource<CourseItemExpiryExtensionStatus>> GetCourseExpiryDetails(string videoId)
        {

            CourseItemExpiryExtensionStatus data = new();
            try
            {
                // The id is inserted verbatim, so videoId "42" gives
                // "videos/42/expiry-extend-request-detail/".
                var endPoint = $"videos/{videoId}/expiry-extend-request-detail/";
                var response = await client.GetAsync(endPoint);
                if (response.IsSuccessStatusCode)
                {
                    var result =
                        await response.Content.ReadFromJsonAsync<CourseItemExpiryExtensionStatus>();
                    if (result != null)
                    {
                        return Resource<CourseItemExpiryExtensionStatus>.Success(result);
                    }
                }
                else
                {
                    await HttpExtenstions.LogoutUserIfInvalidToken(response, _storage, dbFactory);
                    var errorMessage =
                        await response.Content.ReadFromJsonAsync<ErrorResponse>() ?? new ErrorResponse();
                    await HttpExtenstions.HandlePreconditionFailed(errorMessage);
                    var errMessage = HttpExtenstions.GetLogoutMessage(response,
                        errorMessage!.Error_description?.First() ?? "something went wrong");
                    return Resource<CourseItemExpiryExtensionStatus>.Error(data, errMessage);
                }

                return Resource<CourseItemExpiryExtensionStatus>.Error(data, "something went wrong");
            }
            catch (Exception e)
            {

                _logger.LogInformation(e, "getCourseExpiryDetails");
                return Resource<CourseItemExpiryExtensionStatus>.Error(data, e.Message.ModifyServerError());
            }
        }
        /// <summary>
        /// Posts the reason to the extend endpoint for one item and returns the server's reply
        /// model; the status can be read afterwards through GetCourseExpiryDetails.
        /// </summary>
        public async Task<Resource<ExtendCourseItemAccessReply>> RequestExtendCourseItem(string videoId, RequestExtentionReason reason)
        {

            var data = new ExtendCourseItemAccessReply();
            try
            {
                // Uses the "course-item" path segment, while the status lookup above uses
                // "videos", even though both take the same videoId.
                var endPoint = $"course-item/{videoId}/expiry-extend/";
                // The reason object is serialized as the JSON body.
                var response = await client.PostAsJsonAsync(endPoint, reason);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadFromJsonAsync<ExtendCourseItemAccessReply>();
                    if (result != null)
                    {
                        return Resource<ExtendCourseItemAccessReply>.Success(result);
                    }
                }
                else
                {
                    await HttpExtenstions.LogoutUserIfInvalidToken(response, _storage, dbFactory);
                    var errorMessage = await response.Content.ReadFromJsonAsync<ErrorResponse>() ?? new ErrorResponse();
                    await HttpExtenstions.HandlePreconditionFailed(errorMessage);
                    var errMessage = HttpExtenstions.GetLogoutMessage(response, errorMessage!.Error_description?.First() ?? "something went wrong");
                    return Resource<ExtendCourseItemAccessReply>.Error(data, errMessage);
                }
                return Resource<ExtendCourseItemAccessReply>.Error(data, "something went wrong");
            }
            catch (Exception e)
            {

                _logger.LogInformation(e, "requestExtendCourseItem");
                return Resource<ExtendCourseItemAccessReply>.Error(data, e.Message.ModifyServerError());
            }
        }

        /// <summary>
        /// Same request and response types as GenerateDownloadMetadata; the two differ only in the
        /// endpoint they post to.
        /// </summary>
        public async Task<Resource<GenerateMetadataResponse>> GenerateMetadata(GenerateVideoMetadataRequest request)
        {

            var data = new GenerateMetadataResponse();
            try
            {
                // Posts the video metadata request to the playback metadata endpoint.
                var endPoint = $"generate-video-metadata/";
                var response = await client.PostAsJsonAsync(endPoint, request);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadFromJsonAsync<GenerateMetadataResponse>();
                    if (result != null)
                    {
                        return Resource<GenerateMetadataResponse>.Success(result);
                    }
                }
                else
                {
                    await HttpExtenstions.LogoutUserIfInvalidToken(response, _storage, dbFactory);
                    var errorMessage = await response.Content.ReadFromJsonAsync<ErrorResponse>() ?? new ErrorResponse();
                    await HttpExtenstions.HandlePreconditionFailed(errorMessage);
                    var errMessage = HttpExtenstions.GetLogoutMessage(response, errorMessage!.Error_description?.First() ?? "something went wrong");
                    return Resource<GenerateMetadataResponse>.Error(data, errMessage);
                }
                return Resource<GenerateMetadataResponse>.Error(data, "something went wrong");
            }
            catch (Exception e)
            {

                _logger.LogInformation(e, "requestExtendCourseItem");
                return Resource<GenerateMetadataResponse>.Error(data, e.Message.ModifyServerError());
            }
        }
        public async Task<Resource<GenerateMetadataResponse>> GenerateDownloadMetadata(GenerateVideoMetadataRequest request)
        {

            var data = new GenerateMetadataResponse();
            try
            {
                // Same request and response handling as GenerateMetadata, aimed at the download
                // metadata endpoint instead.
                var endPoint = $"generate-download-metadata/";
                var response = await client.PostAsJsonAsync(endPoint, request);
                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadFromJsonAsync<GenerateMetadataResponse>();
                    if (result != null)
                    {
                        return Resource<GenerateMetadataResponse>.Success(result);
                    }
                }
                else
                {
                    await HttpExtenstions.LogoutUserIfInvalidToken(response, _storage, dbFactory);
                    var errorMessage = await response.Content.ReadFromJsonAsync<ErrorResponse>() ?? new ErrorResponse();
                    await HttpExtenstions.HandlePreconditionFailed(errorMessage);
                    var errMessage = HttpExtenstions.GetLogoutMessage(response, errorMessage!.Error_description?.First() ?? "something went wrong");
                    return Resource<GenerateMetadataResponse>.Error(data, errMessage);
                }
                return Resource<GenerateMetadataResponse>.Error(data, "something went wrong");
            }
            catch (Exception e)
            {

                _logger.LogInformation(e, "requestExtendCourseItem");
                return Resource<GenerateMetadataResponse>.Error(data, e.Message.ModifyServerError());
            }
        }
        /// <summary>
        /// Fetches the mains-practice details for one course; the upload, delete and submit methods
        /// below then act on that practice.
        /// </summary>
        public async Task<Resource<MainsTestPracticeModel>> GetMainsTestPracticeDetail(string courseId)
        {
            var data = new MainsTestPracticeModel();
            try
            {
                // courseId "7" gives "courses/7/mains-practice/".
                var endPoint = $"courses/{courseId}/mains-practice/";
                var response = await client.GetAsync(endPoint);
                if (response.IsSuccessStatusCode)
                {
                    var result =
                        await response.Content.ReadFromJsonAsync<MainsTestPracticeModel>();
                    if (result != null)
                    {
                        return Resource<MainsTestPracticeModel>.Success(result);
                    }
                }
                else
                {
                    await HttpExtenstions.LogoutUserIfInvalidToken(response, _storage, dbFactory);
                    var errorMessage =
                        await response.Content.ReadFromJsonAsync<ErrorResponse>() ?? new ErrorResponse();
                    await HttpExtenstions.HandlePreconditionFailed(errorMessage);
                    var errMessage = HttpExtenstions.GetLogoutMessage(response,
                        errorMessage!.Error_description?.First() ?? "something went wrong");
                    return Resource<MainsTestPracticeModel>.Error(data, errMessage);
                }

                return Resource<MainsTestPracticeModel>.Error(data, "something went wrong");
            }
            catch (Exception e)
            {

                _logger.LogInformation(e, "requestExtendCourseItem");
                return Resource<MainsTestPracticeModel>.Error(data, e.Message.ModifyServerError());
            }
        }

        /// <summary>
        /// Sends a local file as multipart form data and returns the server's upload reply; a
        /// missing or unreadable path throws before any request is made and comes back as an Error.
        /// </summary>
        public async Task<Resource<UploadMainsPracticeResponse>> UploadMainsPracticeFile(string filePath)
        {
            var data = new UploadMainsPracticeResponse();
            try
            {
                var endPoint = "mains-practice/upload-file/";

                // Prepare multipart form data with server expected field name 'file'
                using var form = new MultipartFormDataContent();
                // Only the name part is sent to the server, so "C:\docs\answer.pdf" is uploaded
                // with the file name "answer.pdf".
                var fileName = System.IO.Path.GetFileName(filePath);
                // The using declarations keep the file open until the method returns, which is
                // after PostAsync has finished sending the stream.
                using var fileStream = File.OpenRead(filePath);
                using var streamContent = new StreamContent(fileStream);
                // The part is always labelled application/pdf, whatever the file's extension or
                // real content.
                streamContent.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/pdf");
                form.Add(streamContent, name: "file", fileName: fileName);

                // PostAsync is used here instead of PostAsJsonAsync because the body is the
                // multipart form, not JSON.
                var response = await client.PostAsync(endPoint, form);

                if (response.IsSuccessStatusCode)
                {
                    var result = await response.Content.ReadFromJsonAsync<UploadMainsPracticeResponse>();
                    if (result != null)
                    {
                        return Resource<UploadMainsPracticeResponse>.Success(result);
                    }
                }
                else
                {
                    await HttpExtenstions.LogoutUserIfInvalidToken(response, _storage, dbFactory);
                    var errorMessage =
                        await response.Content.ReadFromJsonAsync<ErrorResponse>() ?? new ErrorResponse();
                    await HttpExtenstions.HandlePreconditionFailed(errorMessage);
                    var errMessage = HttpExtenstions.GetLogoutMessage(response,
                        errorMessage!.Error_description?.First() ?? "file upload failed");
                    return Resource<UploadMainsPracticeResponse>.Error(data, errMessage);
                }

                // Reached only when a successful upload response deserialized to null.
                return Resource<UploadMainsPracticeResponse>.Error(data, "file upload failed");
            }
            catch (Exception e)
            {

                _logger.LogInformation(e, "uploadFile");
                return Resource<UploadMainsPracticeResponse>.Error(data, e.Message.ModifyServerError());
            }
        }

        /// <summary>
        /// Asks the server to remove a previously uploaded practice file, identified by the posted
        /// model.
        /// </summary>
        public async Task<Resource<GenericSuccessResponse>> DeleteUploadedMainsPracticeFile(DeleteFileModel fileModel)
        {
            var data = new GenericSuccessResponse();
            try
            {
                var endPoint = "mains-practice/delete-uploaded-file/";
                // The delete request goes out as a POST with a JSON body rather than an HTTP
                // DELETE.
                var response = await client.PostAsJsonAsync(endPoint, fileModel);
                if (response.IsSuccessStatusCode)
                {
                    var result =
                        await response.Content.ReadFromJsonAsync<GenericSuccessResponse>();
                    if (result != null)
                    {
                        return Resource<GenericSuccessResponse>.Success(result);
                    }
                }
                else
                {
                    await HttpExtenstions.LogoutUserIfInvalidToken(response, _storage, dbFactory);
                    var errorMessage =
                        await response.Content.ReadFromJsonAsync<ErrorResponse>() ?? new ErrorResponse();
                    await HttpExtenstions.HandlePreconditionFailed(errorMessage);
                    var errMessage = HttpExtenstions.GetLogoutMessage(response,
                        errorMessage!.Error_description?.First() ?? "deleting file failed");
                    return Resource<GenericSuccessResponse>.Error(data, errMessage);
                }

                return Resource<GenericSuccessResponse>.Error(data, "deleting file failed");
            }
            catch (Exception e)
            {

                _logger.LogInformation(e, "delete file");
                return Resource<GenericSuccessResponse>.Error(data, e.Message.ModifyServerError());
            }
        }
        /// <summary>
        /// Posts the completed practice form for one course; the course id travels in the path and
        /// the answers in the JSON body.
        /// </summary>
        public async Task<Resource<GenericSuccessResponse>> SubmitMainsTestPracticeForm(SubmitMainsPracticeForm formModel, string courseId)
        {
            var data = new GenericSuccessResponse();
            try
            {
                // courseId "7" gives "mains-practice/submit-answer/7/", with the id after the
                // action segment, unlike the "courses/{courseId}/" order used above.
                var endPoint = $"mains-practice/submit-answer/{courseId}/";
                // The form model is serialized as the JSON body.
                var response = await client.PostAsJsonAsync(endPoint, formModel);
                if (response.IsSuccessStatusCode)
                {
                    var result =
                        await response.Content.ReadFromJsonAsync<GenericSuccessResponse>();
                    if (result != null)
                    {
                        return Resource<GenericSuccessResponse>.Success(result);
                    }
                }
                else
                {
                    await HttpExtenstions.LogoutUserIfInvalidToken(response, _storage, dbFactory);
                    var errorMessage =
                        await response.Content.ReadFromJsonAsync<ErrorResponse>() ?? new ErrorResponse();
                    await HttpExtenstions.HandlePreconditionFailed(errorMessage);
                    var errMessage = HttpExtenstions.GetLogoutMessage(response,
                        errorMessage!.Error_description?.First() ?? "deleting file failed");
                    return Resource<GenericSuccessResponse>.Error(data, errMessage);
                }

                return Resource<GenericSuccessResponse>.Error(data, "deleting file failed");
            }
            catch (Exception e)
            {

                // Logged with the same tag as the delete call, so log entries from these two
                // methods share one label.
                _logger.LogInformation(e, "delete file");
                return Resource<GenericSuccessResponse>.Error(data, e.Message.ModifyServerError());
            }
        }

    }
}
