/*
 * Stand-in for Rentalor's activation server, which this code does not hold: a licence server that
 * always refuses. Over HttpListener on 127.0.0.1 at the port given, it answers RestActivationService:
 *   POST   licenses/{key}/activations/{machineId}   Succeeded false, with an Error that says why
 *   GET    trials/{machineId}/                      expired and not activated
 *   DELETE licenses/activations/{machineId}         refused (403)
 * It signs nothing.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Web.Script.Serialization;

namespace Rentalor.Stubs.LicenseServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var port = args.Length > 0 ? int.Parse(args[0], CultureInfo.InvariantCulture) : 5080;
            Start(port);
            Console.WriteLine($"The licence server stand-in listens on http://127.0.0.1:{port}/ and refuses every activation.");
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Starts answering on 127.0.0.1 at the port; close the listener to end it.
        /// </summary>
        public static HttpListener Start(int port)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            listener.BeginGetContext(OnRequest, listener);
            return listener;
        }

        private static void OnRequest(IAsyncResult result)
        {
            var listener = (HttpListener)result.AsyncState;
            try
            {
                var context = listener.EndGetContext(result);
                listener.BeginGetContext(OnRequest, listener);
                Answer(context);
            }
            catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
            {
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            var method = context.Request.HttpMethod;
            var path = context.Request.Url.AbsolutePath;
            var activation = Regex.Match(path, "^/licenses/([^/]+)/activations/([^/]+)$");
            var trial = Regex.Match(path, "^/trials/([^/]+)/?$");
            var status = 200;
            Dictionary<string, object> body;

            if (method == "POST" && activation.Success)
            {
                var key = Uri.UnescapeDataString(activation.Groups[1].Value);
                body = new Dictionary<string, object>
                {
                    ["Succeeded"] = false,
                    ["Error"] = $"The product key {key} was not activated: this activation server stand-in refuses every key.",
                };
            }
            else if (method == "GET" && trial.Success)
            {
                body = new Dictionary<string, object>
                {
                    ["IsExpired"] = true,
                    ["IsActivated"] = false,
                    ["TrialExpiryDate"] = DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-ddTHH:mm:ssZ", CultureInfo.InvariantCulture),
                };
            }
            else if (method == "DELETE" && Regex.IsMatch(path, "^/licenses/activations/[^/]+$"))
            {
                status = 403;
                body = new Dictionary<string, object> { ["Succeeded"] = false, ["Error"] = "This activation server stand-in deactivates nothing." };
            }
            else
            {
                status = 404;
                body = new Dictionary<string, object> { ["Error"] = $"No such resource: {method} {path}" };
            }

            var bytes = Encoding.UTF8.GetBytes(new JavaScriptSerializer().Serialize(body));
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
