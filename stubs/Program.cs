// A plain stand-in for the WhatsApp Cloud API messages endpoint, for runs and tests on this machine.
// Usage: WhatsAppCloudStub.exe [prefix, default http://localhost:5080/] [token, default stub-token]
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace WhatsAppCloudStub
{
    public static class Program
    {
        // Template name and the number of body parameters it takes.
        private static readonly Dictionary<string, int> Templates = new Dictionary<string, int>
        {
            { "send_serial", 1 },
            { "new_reg", 8 }
        };

        public static void Main(string[] args)
        {
            string prefix = args.Length > 0 ? args[0] : "http://localhost:5080/";
            string token = args.Length > 1 ? args[1] : "stub-token";
            var listener = new HttpListener();
            listener.Prefixes.Add(prefix);
            listener.Start();
            Console.WriteLine("Listening on " + prefix);
            while (true)
            {
                HttpListenerContext context = listener.GetContext();
                string[] path = context.Request.Url.AbsolutePath.Trim('/').Split('/');
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                // Only the last path segment is checked, so any version and phone-number id pass,
                // whereas the Cloud API rejects phone-number ids it does not know.
                if (context.Request.HttpMethod != "POST" || path.Length != 3 || path[2] != "messages")
                    Reply(context, 404, Error("Unknown path " + context.Request.Url.AbsolutePath));
                else if (context.Request.Headers["Authorization"] != "Bearer " + token)
                    Reply(context, 401, Error("Invalid OAuth access token"));
                else
                {
                    JObject message;
                    List<string> texts = Read(body, out message);
                    if (texts == null)
                        Reply(context, 400, Error("Not a template message with the texts its template takes"));
                    else
                    {
                        string to = (string)message["to"];
                        Console.WriteLine(to + " " + message["template"]["name"] + ": " + string.Join(" | ", texts));
                        // This stub sets wa_id to the to value unchanged and only prints the
                        // message, while the Cloud API delivers it and answers with the
                        // recipient's WhatsApp id.
                        Reply(context, 200, new JObject(
                            new JProperty("messaging_product", "whatsapp"),
                            new JProperty("contacts", new JArray(new JObject(new JProperty("input", to), new JProperty("wa_id", to)))),
                            new JProperty("messages", new JArray(new JObject(new JProperty("id", "wamid." + Guid.NewGuid().ToString("N")))))));
                    }
                }
            }
        }

        // The body texts of a template message for a known template, in order; null when the body is not one.
        private static List<string> Read(string body, out JObject message)
        {
            message = null;
            try
            {
                message = JObject.Parse(body);
                int count;
                // This stub does not check the template's language, though the Cloud API requires
                // one on template messages.
                if ((string)message["messaging_product"] != "whatsapp" || string.IsNullOrEmpty((string)message["to"])
                    || (string)message["type"] != "template" || !Templates.TryGetValue((string)message["template"]["name"], out count))
                    return null;
                JToken component = message["template"]["components"].Single(c => (string)c["type"] == "body");
                List<JToken> parameters = component["parameters"].ToList();
                if (parameters.Count != count || parameters.Any(p => (string)p["type"] != "text" || string.IsNullOrEmpty((string)p["text"])))
                    return null;
                return parameters.Select(p => (string)p["text"]).ToList();
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static JObject Error(string text)
        {
            return new JObject(new JProperty("error", new JObject(new JProperty("message", text))));
        }

        private static void Reply(HttpListenerContext context, int status, JObject json)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(json.ToString());
            context.Response.StatusCode = status;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
    }
}
