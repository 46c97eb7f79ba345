/*
 * Holds one account activity entry as settable strings, each preset to a sample value, so a new
 * instance already shows filled data.
 */
namespace LantaVia.ApiService.NetworkModels;

public class AccountActivityModel
{
	public string DateTime { get; set; } = "18 may 2024 6:14 AM";
	public string Location { get; set; } = "Noida, India";
	public string DeviceName { get; set; } = "Office Laptop";
	public string IPAddress { get; set; } = "242.233.111.31";
	public string Activity { get; set; } = "Login";
}
