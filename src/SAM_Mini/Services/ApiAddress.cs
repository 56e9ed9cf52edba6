namespace SAM_Mini.Services
{
    /// <summary>
    /// With SAM_MINI_API set to an origin, an API address keeps its path and takes that origin;
    /// unset, the address stays as written.
    /// </summary>
    static class ApiAddress
    {
        internal static string Of(string url)
        {
            string origin = Environment.GetEnvironmentVariable("SAM_MINI_API");
            return string.IsNullOrEmpty(origin) ? url : origin.TrimEnd('/') + new Uri(url).PathAndQuery;
        }
    }
}
