using System.Management;
using LantaVia.Storage;

namespace LantaVia.Utils;

/// <summary>
/// The identities this PC is registered under: the motherboard serial, else the processor id
/// (both read through WMI), else a GUID made once and kept in secure storage.
/// </summary>
public class UniqueIdHelper
{
    public string GetMotherboardSerialNumber() => ReadWmi("SELECT SerialNumber FROM Win32_BaseBoard", "SerialNumber");

    public string GetProcessorId() => ReadWmi("SELECT ProcessorId FROM Win32_Processor", "ProcessorId");

    public async Task<string> getUUIDInLast(ISmallDataStorage storage)
    {
        var uuid = await storage.GetDeviceId();
        if (string.IsNullOrEmpty(uuid))
        {
            uuid = Guid.NewGuid().ToString();
            storage.StoreDeviceId(uuid);
        }
        return uuid;
    }

    /// <summary>
    /// The id this PC presents, chosen in order by the storage flags: motherboard serial, then
    /// processor id, then the stored UUID.
    /// </summary>
    public async Task<string> GetDeviceId(ISmallDataStorage storage)
    {
        if (await storage.doesMoterboardIdWork())
            return GetMotherboardSerialNumber();
        if (await storage.doesProcessorIdWork())
            return GetProcessorId();
        return await getUUIDInLast(storage);
    }

    private static string ReadWmi(string query, string property)
    {
        try
        {
            using var searcher = new ManagementObjectSearcher(query);
            foreach (var item in searcher.Get())
            {
                var value = item[property]?.ToString()?.Trim();
                if (!string.IsNullOrEmpty(value))
                    return value;
            }
        }
        catch (Exception)
        {
        }
        return "";
    }
}
