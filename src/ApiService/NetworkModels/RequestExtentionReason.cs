/*
 * Class carrying a single settable reason string.
 */
namespace LantaVia.ApiService.NetworkModels
{
	public class RequestExtentionReason
	{
		public string reason { get; set; }
	}
}
