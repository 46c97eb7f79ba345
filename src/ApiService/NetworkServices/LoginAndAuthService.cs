using System.Net.Http.Json;
using System;
using LantaVia.Extenstions;
using LantaVia.ApiService.NetworkModels;
using LantaVia.Utils;
using LantaVia.Storage;
using Microsoft.Extensions.Logging.Abstractions;
using Microsoft.Extensions.Logging;

namespace LantaVia.ApiService.NetworkServices;
/// <summary>
/// Wraps the login, OTP, device and profile endpoints. Each call returns a Resource instead of
/// throwing: a failed status, a null body and any exception from the request or the JSON parsing
/// all come back as Error results that carry a message.
/// </summary>
public class LoginAndAuthService
{
    private readonly ILogger<LoginAndAuthService> _logger;
    private readonly ISmallDataStorage _smallStorage;
    private readonly IUserInfoContainer _userInfoContainer;
    internal readonly HttpClient client;

    public LoginAndAuthService(ILogger<LoginAndAuthService> logger, ISmallDataStorage smallStorage, IUserInfoContainer userInfoContainer)
    {
        _logger = logger;
        _smallStorage = smallStorage;
        _userInfoContainer = userInfoContainer;
        client = ApiClient.GetHttpClient("https://api.example/api/"); ;
    }
    public async Task<Resource<GenericSuccessResponse>> AskOtp(GetOtpRequest request)
    {
        // Placeholder payload passed with every Error result. Only this method marks it success =
        // "false"; the other methods leave it at its defaults.
        GenericSuccessResponse error = new GenericSuccessResponse();
        error.success = "false";
        try
        {
            var returnData = await client.PostAsJsonAsync("otp-login/", request);
            if (returnData.IsSuccessStatusCode)
            {
                var data = await returnData.Content.ReadFromJsonAsync<GenericSuccessResponse>();
                if(data != null)
                {
                    return Resource<GenericSuccessResponse>.Success(data);
                }
            }
            else
            {
                var errorResponse = await returnData.Content.ReadFromJsonAsync<ErrorResponse>();
                var firstError = errorResponse ?? new ErrorResponse();
                // This runs for every non-success status. When the body parsed to null, it gets an
                // empty ErrorResponse. A body that is not JSON throws before this line and ends in
                // the catch.
                await HttpExtenstions.HandlePreconditionFailed(firstError);
                // First() throws when the description list is empty. The catch below then returns
                // that exception's message, run through ModifyServerError, instead of a server
                // message.
                return Resource<GenericSuccessResponse>.Error(error, firstError.Error_description.First());

            }
            // Reached only on a success status whose body deserialized to null.
            return Resource<GenericSuccessResponse>.Error(error, "some error");

        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
            _logger.LogWarning(ex?.Message ?? "error while getting otp", "error while getting otp");
            // An exception whose message mentions ASCII clears the stored motherboard-id flag and
            // then sends the same request again. The repeat goes through this same catch, so
            // another ASCII failure calls again; there is no counter here.
            if(ex?.Message.Contains("ASCII") ?? false)
            {
                await _smallStorage.setDoesMoterboardIdWork(false);
                var response = await AskOtp(request);
                return response;
            }
            return Resource<GenericSuccessResponse>.Error(error, ex?.Message.ModifyServerError() ?? "error while getting otp");
        }
    }
    public async Task<Resource<ValidateOtpResponse>> ValidateOtp(ValidateOtpRequest request)
    {
        ValidateOtpResponse error = new ValidateOtpResponse();
        try
        {
            var returnData = await client.PostAsJsonAsync("otp-verify/", request);
            if (returnData.IsSuccessStatusCode)
            {
                var data = await returnData.Content.ReadFromJsonAsync<ValidateOtpResponse>();
                if (data != null)
                {
                    return Resource<ValidateOtpResponse>.Success(data);
                }
            }
            else
            {
                var errorResponse = await returnData.Content.ReadFromJsonAsync<ErrorResponse>();
                var firstError = errorResponse ?? new ErrorResponse();
                await HttpExtenstions.HandlePreconditionFailed(firstError);
                return Resource<ValidateOtpResponse>.Error(error, firstError.Error_description.First());

            }
            return Resource<ValidateOtpResponse>.Error(error, "some unexpected error");

        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex?.Message ?? "nothing", "error while validating otp");

            return Resource<ValidateOtpResponse>.Error(error, ex.Message.ModifyServerError() ?? "error while validating otp");
        }
    }
    public async Task<Resource<GenericSuccessResponse>> RegisterDevice(RegisterDeviceModel request)
    {
        GenericSuccessResponse error = new GenericSuccessResponse();
        try
        {
            var returnData = await client.PostAsJsonAsync("devices/register/", request);
            if (returnData.IsSuccessStatusCode)
            {
                var data = await returnData.Content.ReadFromJsonAsync<GenericSuccessResponse>();
                if (data != null)
                {
                    return Resource<GenericSuccessResponse>.Success(data);
                }
            }
            else
            {
                var errorResponse = await returnData.Content.ReadFromJsonAsync<ErrorResponse>();
                var firstError = errorResponse ?? new ErrorResponse();
                await HttpExtenstions.HandlePreconditionFailed(firstError);
                // This uses the lower-case error_description member, where most methods use
                // Error_description. Both names are members of ErrorResponse.
                return Resource<GenericSuccessResponse>.Error(error, firstError.error_description.First());

            }
            return Resource<GenericSuccessResponse>.Error(error, "some unexpected error");

        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex.Message ?? "error while registering device", "error while registering device");

            return Resource<GenericSuccessResponse>.Error(error, ex?.Message?.ModifyServerError() ?? "error while registering device");
        }
    }
    public async Task<Resource<GenericSuccessResponse>> UnRegisterDevice(UnRegisterDevice request)
    {
        GenericSuccessResponse error = new GenericSuccessResponse();
        try
        {
            var returnData = await client.PostAsJsonAsync("devices/remove/", request);
            if (returnData.IsSuccessStatusCode)
            {
                var data = await returnData.Content.ReadFromJsonAsync<GenericSuccessResponse>();
                if (data != null)
                {
                    return Resource<GenericSuccessResponse>.Success(data);
                }
            }
            else
            {
                var errorResponse = await returnData.Content.ReadFromJsonAsync<ErrorResponse>();
                var firstError = errorResponse ?? new ErrorResponse();
                await HttpExtenstions.HandlePreconditionFailed(firstError);
                return Resource<GenericSuccessResponse>.Error(error, firstError.Error_description.First());

            }
            return Resource<GenericSuccessResponse>.Error(error, "some unexpected error");

        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex.Message ?? "error while unregistering device", "error while unregistering device");

            return Resource<GenericSuccessResponse>.Error(error, ex?.Message?.ModifyServerError() ?? "error while unregistering device");
        }
    }
    public async Task<Resource<GenericSuccessResponse>> SwitchDevice(SwitchDeviceModel request)
    {
        GenericSuccessResponse error = new GenericSuccessResponse();
        try
        {
            var returnData = await client.PostAsJsonAsync("devices/switch/", request);
            if (returnData.IsSuccessStatusCode)
            {
                var data = await returnData.Content.ReadFromJsonAsync<GenericSuccessResponse>();
                if (data != null)
                {
                    return Resource<GenericSuccessResponse>.Success(data);
                }
            }
            else
            {
                var errorResponse = await returnData.Content.ReadFromJsonAsync<ErrorResponse>();
                var firstError = errorResponse ?? new ErrorResponse();
                await HttpExtenstions.HandlePreconditionFailed(firstError);
                return Resource<GenericSuccessResponse>.Error(error, firstError.Error_description.First());

            }
            return Resource<GenericSuccessResponse>.Error(error, "some unexpected error");

        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex?.Message ?? "error while switch device", "error while switch device");

            return Resource<GenericSuccessResponse>.Error(error, ex?.Message?.ModifyServerError() ?? "error while switch device");
        }
    }
    public async Task<Resource<UserInfo>> GetPersonalInfo()
    {
        UserInfo error = new UserInfo(null);
        try
        {
            var returnData = await client.GetAsync("personal-info/");
            if (returnData.IsSuccessStatusCode)
            {
                var data = await returnData.Content.ReadFromJsonAsync<UserInfo>();
                if (data != null)
                {
                    // The cached user info is refreshed only when the server answered with a
                    // parsable body. Errors leave the previous cache in place.
                    _userInfoContainer.updateUserInfo(data);
                    return Resource<UserInfo>.Success(data);
                }
            }
            else
            {
                var errorResponse =await returnData.Content.ReadFromJsonAsync<ErrorResponse>();
                var firstError = errorResponse?? new ErrorResponse();
                await HttpExtenstions.HandlePreconditionFailed(firstError);
                // Unlike the other methods, an empty description list gives an empty message here
                // rather than an exception.
                return Resource<UserInfo>.Error(error, firstError.Error_description.FirstOrDefault() ?? "");

            }
            return Resource<UserInfo>.Error(error, "some unexpected error");
           

        }
        catch(Exception ex)
        {
            Console.Write(ex.Message);
            _logger?.LogWarning(ex?.Message??"error while getting pi","error while getting pi");
            return Resource<UserInfo>.Error(error, ex?.Message.ModifyServerError() ??"some expected error while getting your data");
        }
    }
    public async Task<Resource<GenericSuccessResponse>> Logout()
    {
        GenericSuccessResponse error = new GenericSuccessResponse();
        try
        {
            // The logout request sends no body.
            var returnData = await client.PostAsync("logout/", null);
            if (returnData.IsSuccessStatusCode)
            {
                var data = await returnData.Content.ReadFromJsonAsync<GenericSuccessResponse>();
                if (data != null)
                {
                    // Local user info is deleted only after the server confirms and the body
                    // parses. A failed logout keeps the local session data.
                    _userInfoContainer.deleteUserInfo();
                    return Resource<GenericSuccessResponse>.Success(data);
                }
            }
            else
            {
                var errorResponse = await returnData.Content.ReadFromJsonAsync<ErrorResponse>();
                var firstError = errorResponse ?? new ErrorResponse();
                await HttpExtenstions.HandlePreconditionFailed(firstError);
                return Resource<GenericSuccessResponse>.Error(error, firstError.Error_description.First());
                

            }
            return Resource<GenericSuccessResponse>.Error(error, "some unexpected error");


        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex?.Message ?? "error while logout", "error while logout");
            return Resource<GenericSuccessResponse>.Error(error, ex?.Message?.ModifyServerError() ?? "error while logout");
        }
    }
    public async Task<Resource<GenericSuccessResponse>> SkipThisVersion()
    {
        GenericSuccessResponse error = new GenericSuccessResponse();
        try
        {
            var returnData = await client.PostAsync("skip-upgrade/", null);
            if (returnData.IsSuccessStatusCode)
            {
                // The response body is not read; any success status is reported as success =
                // "true".
                return Resource<GenericSuccessResponse>.Success(new GenericSuccessResponse() { success ="true"});
            }
            else
            {
                var errorResponse = await returnData.Content.ReadFromJsonAsync<ErrorResponse>();
                var firstError = errorResponse ?? new ErrorResponse();
                await HttpExtenstions.HandlePreconditionFailed(firstError);
                return Resource<GenericSuccessResponse>.Error(error, firstError.error_description.First());


            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
            _logger.LogWarning(ex?.Message ?? "error while skipping this version", "error while skipping this version");
            return Resource<GenericSuccessResponse>.Error(error, ex?.Message?.ModifyServerError() ?? "error while skipping this version");
        }
    }
    public async Task<Resource<GenericSuccessResponse>> SendUserInfo(string fullName, string email)
    {
        GenericSuccessResponse error = new GenericSuccessResponse();
        try
        {
            // The name and email are sent as a SendPersonalInfoModel. On success the body is
            // ignored, just as in SkipThisVersion.
            var returnData = await client.PostAsJsonAsync("edit-personal-info/", new SendPersonalInfoModel { Name = fullName, Email = email });
            if (returnData.IsSuccessStatusCode)
            {
                return Resource<GenericSuccessResponse>.Success(new GenericSuccessResponse() { success = "true" });
            }
            else
            {
                var errorResponse = await returnData.Content.ReadFromJsonAsync<ErrorResponse>();
                var firstError = errorResponse ?? new ErrorResponse();
                await HttpExtenstions.HandlePreconditionFailed(firstError);
                return Resource<GenericSuccessResponse>.Error(error, firstError.error_description.First());


            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
            _logger.LogWarning(ex?.Message ?? "edit personal info failed", "failed");
            return Resource<GenericSuccessResponse>.Error(error, ex?.Message?.ModifyServerError() ?? "error while skipping this version");
        }
    }
}
