/*
 * Fetches live classes from the remote API, optionally for one course, and returns either a
 * Resource success or an error that carries an empty list. A failed response may trigger logout
 * and supplies the error message.
 */
using System.Net.Http.Json;
using LantaVia.ApiService.NetworkModels;
using LantaVia.Extenstions;
using LantaVia.Factory;
using LantaVia.Storage;

namespace LantaVia.ApiService.NetworkServices
{

    public class LiveClassApiService
    {

        ISmallDataStorage storage;
        DatabaseFactory dbFactory;
        internal readonly HttpClient client;
        public LiveClassApiService(ISmallDataStorage storage, DatabaseFactory dbFactory)
        {
            this.storage = storage;
            this.dbFactory = dbFactory;
         // Relative paths in the request below resolve against this base address.
         client = ApiClient.GetHttpClient("https://api.example/api/");
        }

        public async Task<Resource<LiveClassList>> GetLiveClassesList(string id = null)
        {
            var resp = new LiveClassList();
            try
            {

                // A null id requests all classes; otherwise the id is appended unescaped, e.g.
                // "live-classes/?course_id=7".
                var response = id == null ? await client.GetAsync("live-classes/") : await client.GetAsync("live-classes/?course_id=" + id);
                if (response.IsSuccessStatusCode)
                {

                    var data = await response.Content.ReadFromJsonAsync<LiveClassList>();
                    if (data != null)
                        return Resource<LiveClassList>.Success(data);
                }
                else
                {
                    await response.LogoutUserIfInvalidToken(this.storage, this.dbFactory);
                    var serverError = await response.Content.ReadFromJsonAsync<ErrorResponse>() ?? new ErrorResponse();
                    await serverError.HandlePreconditionFailed();
                    // Only the first error description is used; a null list yields the generic
                    // text.
                    var message = serverError.Error_description?.First() ?? "something went wrong";
                    message = response.GetLogoutMessage(message);

                    return Resource<LiveClassList>.Error(resp, message);
                }


                // Reached when a success response deserializes to null.
                return Resource<LiveClassList>.Error(resp, "some error");
            }
            catch (Exception ex)
            {
                // Network or JSON failures end here, with the adjusted exception text as the
                // message.
                var message = ex.Message.ModifyServerError();
                return Resource<LiveClassList>.Error(resp, message);
            }
        }
    }
}
