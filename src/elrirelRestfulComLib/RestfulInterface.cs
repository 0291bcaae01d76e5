/*
 * Sends one JSON request per call and returns the server's response, even an error response,
 * raising Message for errors; StreamToString then reads a response body to text.
 */
using System.IO;
using System.Net;
using System.Text;

namespace elrirelRestfulComLib
{
    public class RestfulInterface
    {
        public event MessageHandler Message;

        public WebResponse SendJsonQuery(string url, string method, string jsonRequest, WebProxy webProxy)
        {
            var request = WebRequest.Create(url);
            request.Method = method;
            request.ContentType = "application/json";
            // With null, the request keeps the default proxy that WebRequest assigns.
            if (webProxy != null)
            {
                request.Proxy = webProxy;
            }

            if (!string.IsNullOrEmpty(jsonRequest))
            {
                var body = Encoding.UTF8.GetBytes(jsonRequest);
                // The length is in bytes, not characters: "über" is 4 characters but 5 UTF-8
                // bytes.
                request.ContentLength = body.Length;
                using (var requestStream = request.GetRequestStream())
                {
                    requestStream.Write(body, 0, body.Length);
                }
            }

            try
            {
                return request.GetResponse();
            }
            catch (WebException ex) when (ex.Response != null)
            {
                // The server answered with an error status: report it and hand on its answer
                Message?.Invoke(this, ex.Message);
                // Callers get error answers the same way as successes and must check the status;
                // failures with no response still throw.
                return ex.Response;
            }
        }

        public static string StreamToString(Stream stream)
        {
            using (var reader = new StreamReader(stream))
            {
                return reader.ReadToEnd();
            }
        }
    }
}
