/*
 * Holds an error's type, title, numeric status and detail text.
 */
namespace LORRITRO.Data.Authentication
{
	public class ApiErrorResponse
	{
		public string? Type { get; set; }
		public string? Title { get; set; }
		public int Status { get; set; }
		public string? Detail { get; set; }
	}
}
