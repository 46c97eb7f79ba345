/*
 * Generic wrapper pairing a Status with data and an optional message; only Error supplies a
 * message.
 */
namespace LantaVia.ApiService.NetworkModels
{
	public record Resource<T>(Status Status, T Data, string? Message)
	{
		public static Resource<T> Success(T data) => new Resource<T>(Status.Success, data, null);
		public static Resource<T> Error(T data, string message) => new Resource<T>(Status.Error, data, message);
		public static Resource<T> Loading(T data) => new Resource<T>(Status.Loading, data, null);

		/// <summary>
		/// Data is default(T): null for reference types, zero for numbers.
		/// </summary>
		public static Resource<T> None() => new Resource<T>(Status.None, default(T), null);
    }
}
