/*
 * Shape of an API error body; ApiExceptionHelper reads these three fields from it.
 */
namespace BelriTia.Model
{
    public class RetornoApiException
    {
        public string Code { get; set; }
        public string Message { get; set; }
        public string ExceptionType { get; set; }
    }
}
