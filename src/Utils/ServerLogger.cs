using LantaVia.ApiService.NetworkModels;
using LantaVia.ApiService.NetworkServices;
using LantaVia.Storage;
using Microsoft.Extensions.Logging;

namespace LantaVia.Utils;

/// <summary>
/// Sends errors and notes to the server's error log (UserLogApiService.RecordError) with the
/// signed-in phone number, and writes them to the local log too.
/// </summary>
public class ServerLogger(UserLogApiService logApiService, ISmallDataStorage storage, ILogger<ServerLogger> logger)
{
    public async Task LogError(string error, string data, string? description = null)
    {
        logger.LogError("{Error}: {Data} {Description}", error, data, description);
        await logApiService.RecordError(new RecordErrorModel
        {
            Mobile = await storage.getPhoneNumber() ?? "",
            Error = error,
            Data = data,
            Description = description ?? "",
        });
    }

    public Task LogNormalMessage(string message)
    {
        logger.LogInformation("{Message}", message);
        return LogError("message", message);
    }
}
