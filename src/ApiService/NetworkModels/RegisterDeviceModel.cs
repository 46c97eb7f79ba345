/*
 * Immutable positional record pairing a device name with its device id.
 */
namespace LantaVia.ApiService.NetworkModels
{
	public record RegisterDeviceModel (
		string device_name,
		string device_id
	);
}
