/*
 * Models a response whose only content is a string success field.
 */
namespace LantaVia.ApiService.NetworkModels
{
    public class GenericSuccessResponse
    {
        public string success { get; set; }
    }
}
