/*
 * Turns an AggregateException from a Refit call into a user-facing message, along with a status
 * code, an error code and an exception type name. The two shorter overloads forward to the
 * four-output one and discard the outputs they don't expose. A non-500 ApiException has its JSON
 * body read as RetornoApiException. Network-failure types map to 504 with a connection message.
 * Anything else, including a failure while parsing, falls back to the aggregate's own Message.
 */
using Newtonsoft.Json;
using Refit;
using System;
using System.Net;
using BelriTia.Model;

namespace BelriTia.Helpers
{
    public class ApiExceptionHelper
    {
        public static string GetException(AggregateException aggregateException) =>
            GetException(aggregateException, out _, out _, out _);
        public static string GetException(AggregateException aggregateException,
                                          out HttpStatusCode statusCode)
        {
            return GetException(aggregateException, out statusCode, out _, out _);
        }
        public static string GetException(AggregateException aggregateException,
                                          out HttpStatusCode statusCode,
                                          out string code,
                                          out string exceptionTypeName)
        {
            code = null;
            exceptionTypeName = aggregateException?.GetType().Name;
            // Null input keeps status 202, code null, type name null, and the method returns null.
            // Otherwise the defaults are 500 and "AggregateException" until a branch below
            // replaces them.
            statusCode = aggregateException != null ?
                         HttpStatusCode.InternalServerError :
                         HttpStatusCode.Accepted; // HTTP 202 - Processo totalmente aceito, porém completado de forma assíncrona 

            try
            {
                if (aggregateException != null &&
                    aggregateException.InnerExceptions.Count > 0)
                {
                    var exception = aggregateException.InnerException;

                    // The type is compared exactly, so a subclass of ApiException does not enter
                    // this branch and ends with the aggregate's message.
                    if (exception.GetType() == typeof(ApiException))
                    {
                        var ex = (ApiException)aggregateException.InnerException;

                        if (ex.StatusCode != HttpStatusCode.InternalServerError)
                        {
                            // The body is read synchronously through .Result. A deserialization
                            // error, or a null result, is swallowed by the catch below, and the
                            // outputs already assigned stay as they are.
                            var retorno = JsonConvert.DeserializeObject<RetornoApiException>(ex.GetContentAsAsync<string>().Result);
                            statusCode = ex.StatusCode;
                            code = retorno.Code;
                            exceptionTypeName = retorno.ExceptionType;
                            return retorno.Message;
                        }
                    }
                    else if (exception.GetType().Name == "UnknownHostException" ||
                             exception.GetType().Name == "WebException" ||
                             exception is ApiRequestException)
                    {
                        statusCode = HttpStatusCode.GatewayTimeout;
                        return "Serviço inacessível.\r\nVerifique sua conexão com a Internet.";
                    }
                }
            }
            catch { }

            // Reached on null input, on a 500 ApiException, on unmatched exception types, and
            // after any error swallowed above.
            if (aggregateException == null)
                return null;
            else
                return aggregateException.Message;
        }
    }
}
