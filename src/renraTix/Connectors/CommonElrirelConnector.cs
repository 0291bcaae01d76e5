/*
 * Sends one JSON web request and reports the response text through the Message event instead of
 * returning it. MakeRequest picks GET or POST, and RequestData builds the URL from a deployment
 * prefix and a service path. Messages raised by the inner RestfulInterface are forwarded through
 * the same event, so callers subscribe before calling MakeRequest.
 */
using System;
using System.Net;
using System.Web.Script.Serialization;
using elrirelRestfulComLib;

namespace renraTix.Connectors
{
    internal class CommonElrirelConnector
    {
        private const string BaseUrl = "https://services.network.example/";
        private readonly RestfulInterface _elrirelWebServiceInterface;
        protected readonly JavaScriptSerializer Serializer;

        public event MessageHandler Message;

        protected virtual void RaiseMessageEvent(string message)
        {
            Message?.Invoke(this, message);
        }

        private void MessageReceived(object sender, string message)
        {
            RaiseMessageEvent(message);
        }

        public CommonElrirelConnector()
        {
            // Instantiate the serializer and set the length limit - Max size 2,147,483,647
            Serializer = new JavaScriptSerializer { MaxJsonLength = Int32.MaxValue, RecursionLimit = 500};
            _elrirelWebServiceInterface = new RestfulInterface();
            // Relays the interface's own messages to this object's subscribers.
            _elrirelWebServiceInterface.Message += MessageReceived;
        }

        public void MakeRequest(string serviceToTest, string deploymentToTest = "", string jsonRequest = null, WebProxy webProxy = null)
        {
            var method = "GET";
            if (!string.IsNullOrEmpty(jsonRequest))
            {
                method = "POST";
            }

            RequestData(method, serviceToTest, deploymentToTest, jsonRequest, webProxy);
        }

        private void RequestData(string method, string serviceToTest, string deploymentToTest = "", string jsonRequest = null, WebProxy webProxy = null)
        {
            // Example: deployment "dev." turns the "services." label into "services.dev.", then a
            // path such as "codes/state" is appended; an empty deployment leaves the base
            // unchanged.
            var url = BaseUrl.Replace("services.", "services." + deploymentToTest) + serviceToTest;
            var response = _elrirelWebServiceInterface.SendJsonQuery(url, method, jsonRequest, webProxy);
            var result = RestfulInterface.StreamToString(response.GetResponseStream());
            RaiseMessageEvent(result);
        }
    }
}
