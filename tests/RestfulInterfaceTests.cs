/*
 * Runs RestfulInterface against a one-shot local HttpListener that echoes method and body,
 * covering a POST with a body and a GET that receives 404.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using elrirelRestfulComLib;
using Xunit;

namespace tests
{
    public class RestfulInterfaceTests
    {
        // Answers one request on 127.0.0.1 with its method and body; the path /missing gets 404.
        private static string ServeOnce()
        {
            // Port 0 lets the system pick a free port; the listener is stopped right away so
            // HttpListener can take the port.
            var freePort = new TcpListener(IPAddress.Loopback, 0);
            freePort.Start();
            var prefix = "http://127.0.0.1:" + ((IPEndPoint)freePort.LocalEndpoint).Port + "/";
            freePort.Stop();

            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            // Handles exactly one request, then stops the listener.
            Task.Run(() =>
            {
                var context = listener.GetContext();
                string body;
                using (var reader = new StreamReader(context.Request.InputStream))
                {
                    body = reader.ReadToEnd();
                }
                context.Response.StatusCode = context.Request.Url.AbsolutePath == "/missing" ? 404 : 200;
                using (var writer = new StreamWriter(context.Response.OutputStream))
                {
                    // Echoes the method, a space, then the body, so a GET with no body echoes "GET
                    // ".
                    writer.Write(context.Request.HttpMethod + " " + body);
                }
                listener.Stop();
            });
            // The listener has started before this returns, so the first request is not refused.
            return prefix;
        }

        [Fact]
        public void PostSendsTheJsonBodyAndReturnsTheAnswer()
        {
            var url = ServeOnce() + "codes/state";

            var response = new RestfulInterface().SendJsonQuery(url, "POST", "{'centerNumber':'12'}", null);

            Assert.Equal("POST {'centerNumber':'12'}", RestfulInterface.StreamToString(response.GetResponseStream()));
        }

        [Fact]
        public void ErrorStatusRaisesMessageAndStillGivesTheBody()
        {
            var url = ServeOnce() + "missing";
            var restfulInterface = new RestfulInterface();
            string message = null;
            restfulInterface.Message += (sender, text) => message = text;

            var response = restfulInterface.SendJsonQuery(url, "GET", null, null);

            // The 404 reaches the test only through the Message event, not as an exception.
            Assert.Contains("404", message);
            // The body of the error response is still readable.
            Assert.Equal("GET ", RestfulInterface.StreamToString(response.GetResponseStream()));
        }
    }
}
