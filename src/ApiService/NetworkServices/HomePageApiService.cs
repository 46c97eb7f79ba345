/*
 * Fetches home-screen data (dashboard, announcements, notifications, registered devices and an
 * external auth token) and dismisses a notification, wrapping each outcome in Resource<T>. Every
 * public method takes the same path: send one request on the shared client, deserialize a 2xx body
 * into T and return Success, and otherwise run the token check, parse an ErrorResponse, run
 * precondition handling and return Error with a message built from the response. Exceptions thrown
 * anywhere in that path become Error results carrying the exception message passed through
 * ModifyServerError. The methods share only the fields set in the constructor and do not call each
 * other.
 */
using System.Net.Http.Json;
using LantaVia.ApiService.NetworkModels;
using LantaVia.Extenstions;
using LantaVia.Factory;
using LantaVia.Storage;

namespace LantaVia.ApiService.NetworkServices
{
    /// <summary>
    /// Each result, success or error, comes back inside Resource&lt;T&gt;, so callers never see an
    /// exception from these methods. On errors the data slot holds a freshly constructed empty
    /// model.
    /// </summary>
    public class HomePageApiService
    {
        /// <summary>
        /// Passed, together with DbFactory, to LogoutUserIfInvalidToken on every non-success
        /// response.
        /// </summary>
        private readonly ISmallDataStorage Storage;
        private readonly DatabaseFactory DbFactory;
        /// <summary>
        /// Built once per service instance, and all relative request paths below resolve against
        /// its base address. The base address ends with a slash, so a path such as
        /// "student/dashboard/" is appended rather than replacing the last segment.
        /// </summary>
        internal readonly HttpClient client;

        public HomePageApiService(ISmallDataStorage storage, DatabaseFactory dbFactory)
        {
            Storage = storage;
            DbFactory = dbFactory;
            client = ApiClient.GetHttpClient("https://lessons-portal.example/api/");
        }

        #region Get Hoe Modals
        /// <summary>
        /// Returns Success only for a 2xx response whose body deserializes to a non-null model.
        /// </summary>
        public async Task<Resource<DashboardModal>> GetDashboardData()
        {
            // This empty model is the payload of every Error result, so callers can read the data
            // without a null check.
            DashboardModal dr = new DashboardModal();
            try
            {
                var response = await client.GetAsync("student/dashboard/");
                if (response.IsSuccessStatusCode)
                {

                    var responseData = await response.Content.ReadFromJsonAsync<DashboardModal>();
                    if (responseData is not null)
                    {

                        return Resource<DashboardModal>.Success(responseData);
                    }
                    // This branch is reached when the status is 2xx but the body deserializes to
                    // null, for example a literal JSON null.
                    return Resource<DashboardModal>.Error(dr, "some error");
                }

                // Runs before the error body is read, so the token check sees the response first.
                // It runs for every non-success status, not only for authorization failures.
                await response.LogoutUserIfInvalidToken(Storage, DbFactory);

                // A body that is not valid JSON makes this call throw, and the catch block turns
                // that into an Error result. A JSON null body falls back to an empty
                // ErrorResponse.
                ErrorResponse? errorResponse = await response.Content.ReadFromJsonAsync<ErrorResponse>() ?? new ErrorResponse();

                await errorResponse.HandlePreconditionFailed();
                // The message is the first entry of Error_description, or the fallback text when
                // the list is null. An empty list makes First throw, and the catch returns
                // ModifyServerError of that exception message instead. GetLogoutMessage then
                // derives the final text from the response.
                string modifiedError = response.GetLogoutMessage(errorResponse?.Error_description?.First() ?? "something went wrong");
                return Resource<DashboardModal>.Error(dr, modifiedError);
            }
            catch (Exception ex)
            {
                // Covers network failures, timeouts and deserialization errors alike. The raw
                // exception message is rewritten by ModifyServerError before it reaches the
                // caller.
                return Resource<DashboardModal>.Error(dr, ex.Message.ModifyServerError());
            }
        }
        /// <summary>
        /// Same flow as GetDashboardData against the announcements path, with OnlyAnnouncements as
        /// both the success type and the empty error payload.
        /// </summary>
        public async Task<Resource<OnlyAnnouncements>> GetAnnouncementData()
        {
            OnlyAnnouncements dr = new OnlyAnnouncements();

            try
            {
                var response = await client.GetAsync("announcements/");
                if (response.IsSuccessStatusCode)
                {

                    var responseData = await response.Content.ReadFromJsonAsync<OnlyAnnouncements>();
                    if (responseData is not null)
                    {

                        return Resource<OnlyAnnouncements>.Success(responseData);
                    }
                    return Resource<OnlyAnnouncements>.Error(dr, "some error");
                }
                await response.LogoutUserIfInvalidToken(Storage,DbFactory);
                ErrorResponse? errorResponse = await response.Content.ReadFromJsonAsync<ErrorResponse>() ?? new ErrorResponse();

                await errorResponse.HandlePreconditionFailed();
                string modifiedError = response.GetLogoutMessage(errorResponse?.Error_description?.First() ?? "something went wrong");
                return Resource<OnlyAnnouncements>.Error(dr, modifiedError);
            }
            catch (Exception ex)
            {
                return Resource<OnlyAnnouncements>.Error(dr, ex.Message.ModifyServerError());
            }
        }


        /// <summary>
        /// Same flow as GetDashboardData for the notifications list. On an exception the raw
        /// message is also written to the console before it is rewritten.
        /// </summary>
        public async Task<Resource<NotificationsModel>> GetNotifications()
        {
            NotificationsModel dr = new NotificationsModel();

            try
            {
                var response = await client.GetAsync("notifications/");
                if (response.IsSuccessStatusCode)
                {

                    var responseData = await response.Content.ReadFromJsonAsync<NotificationsModel>();
                    if (responseData is not null)
                    {

                        return Resource<NotificationsModel>.Success(responseData);
                    }
                    return Resource<NotificationsModel>.Error(dr, "some error");
                }

                await response.LogoutUserIfInvalidToken(Storage, DbFactory);
                ErrorResponse? errorResponse = await response.Content.ReadFromJsonAsync<ErrorResponse>() ?? new ErrorResponse();

                await errorResponse.HandlePreconditionFailed();
                string modifiedError = response.GetLogoutMessage(errorResponse?.Error_description?.First() ?? "something went wrong");
                return Resource<NotificationsModel>.Error(dr, modifiedError);
            }
            catch (Exception ex)
            {
                // Logs the unmodified message, while the caller receives only the
                // ModifyServerError form.
                Console.WriteLine(ex.Message);
                return Resource<NotificationsModel>.Error(dr, ex.Message.ModifyServerError());
            }
        }

        /// <summary>
        /// Same flow for the list of registered devices, and like GetNotifications it writes
        /// exceptions to the console.
        /// </summary>
        public async Task<Resource<DeviceChanges>> GetRegisteredDevices()
        {
            DeviceChanges dr = new DeviceChanges();

            try
            {
                var response = await client.GetAsync("devices/");
                if (response.IsSuccessStatusCode)
                {

                    var responseData = await response.Content.ReadFromJsonAsync<DeviceChanges>();
                    if (responseData is not null)
                    {

                        return Resource<DeviceChanges>.Success(responseData);
                    }
                    return Resource<DeviceChanges>.Error(dr, "some error");
                }

                await response.LogoutUserIfInvalidToken(Storage, DbFactory);
                ErrorResponse? errorResponse = await response.Content.ReadFromJsonAsync<ErrorResponse>() ?? new ErrorResponse();

                await errorResponse.HandlePreconditionFailed();
                string modifiedError = response.GetLogoutMessage(errorResponse?.Error_description?.First() ?? "something went wrong");
                return Resource<DeviceChanges>.Error(dr, modifiedError);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return Resource<DeviceChanges>.Error(dr, ex.Message.ModifyServerError());
            }
        }

        /// <summary>
        /// Dismisses one notification by posting with no body. NotificationID is inserted into the
        /// path as given, so an ID of "42" targets "notifications/42/dismiss/".
        /// </summary>
        public async Task<Resource<GenericSuccessResponse>> MarkNotificationRead(string NotificationID)
        {

            // Awaited before the try block, so an exception thrown here propagates to the caller
            // instead of becoming an Error result.
            var usr_tkn = await DbFactory.GetDatabaseInstance();
            GenericSuccessResponse fir = new GenericSuccessResponse();

            try
            {
                // A null HttpContent sends the POST with no request body.
                var response = await client.PostAsync($"notifications/{NotificationID}/dismiss/", null);
                if (response.IsSuccessStatusCode)
                {

                    var responseData = await response.Content.ReadFromJsonAsync<GenericSuccessResponse>();
                    if (responseData is not null)
                    {

                        return Resource<GenericSuccessResponse>.Success(responseData);
                    }
                    return Resource<GenericSuccessResponse>.Error(fir, "some error");
                }
                await response.LogoutUserIfInvalidToken(Storage, DbFactory);
                ErrorResponse? errorResponse = await response.Content.ReadFromJsonAsync<ErrorResponse>() ?? new ErrorResponse();

                await errorResponse.HandlePreconditionFailed();
                string modifiedError = response.GetLogoutMessage(errorResponse?.Error_description?.First() ?? "something went wrong");
                return Resource<GenericSuccessResponse>.Error(fir, modifiedError);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                return Resource<GenericSuccessResponse>.Error(fir, ex.Message.ModifyServerError());
            }
        }


        #endregion

        #region Yt Modal
        /// <summary>
        /// Requests a token for an external service from the API and returns the deserialized
        /// model. Like GetDashboardData it does not log exceptions.
        /// </summary>
        public async Task<Resource<ExternalAuthResponseModel>> GetExternalAuthToken()
        {
            ExternalAuthResponseModel dr = new ExternalAuthResponseModel();

            try
            {
                var response = await client.GetAsync("external-auth/");
                if (response.IsSuccessStatusCode)
                {

                    var responseData = await response.Content.ReadFromJsonAsync<ExternalAuthResponseModel>();
                    if (responseData is not null)
                    {

                        return Resource<ExternalAuthResponseModel>.Success(responseData);
                    }
                    return Resource<ExternalAuthResponseModel>.Error(dr, "some error");
                }
                await response.LogoutUserIfInvalidToken(Storage, DbFactory);
                ErrorResponse? errorResponse = await response.Content.ReadFromJsonAsync<ErrorResponse>() ?? new ErrorResponse();

                await errorResponse.HandlePreconditionFailed();
                string modifiedError = response.GetLogoutMessage(errorResponse?.Error_description?.First() ?? "something went wrong");
                return Resource<ExternalAuthResponseModel>.Error(dr, modifiedError);
            }
            catch (Exception ex)
            {
                return Resource<ExternalAuthResponseModel>.Error(dr, ex.Message.ModifyServerError());
            }
        }
        #endregion
    }
}
