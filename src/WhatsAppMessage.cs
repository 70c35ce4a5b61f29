/*
 * Builds and posts WhatsApp template messages over HTTP, using RestSharp to send and
 * Newtonsoft.Json to serialize. WhatsAppMessage reads the endpoint and Authorization value from
 * app settings once, at construction. Each send method wraps its text values as Parameter objects
 * in one body Component, nests that in a Template inside a whatsAppData envelope, then serializes
 * and posts it synchronously. The small classes at the end only shape that JSON, and their
 * lowercase property names become the field names unchanged. Failure shows only a message box;
 * nothing is returned to the caller.
 */
using Newtonsoft.Json;
using RestSharp;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Net;
using System.Windows.Forms;

namespace SendWatsApp
{
    /// <summary>
    /// An instance keeps one endpoint and token pair, while each send builds a new RestClient and
    /// request, so nothing else carries over between calls.
    /// </summary>
    public class WhatsAppMessage
    {
        private string Url = "https://graph.facebook.com/v17.0/YOUR_PHONE_NUMBER_ID/messages";
        private string Token = "Bearer YOUR_ACCESS_TOKEN";

        public WhatsAppMessage()
        {
            // AppSettings yields null for a missing key, so the field initializers act as
            // fallbacks; a key that is present but empty is used as an empty string.
            Url = ConfigurationManager.AppSettings["Url"] ?? Url;
            Token = ConfigurationManager.AppSettings["Token"] ?? Token;
        }

        /// <summary>
        /// Sends the send_serial template with exactly one body placeholder, filled by Text, so the
        /// template on the service side must expect one parameter.
        /// </summary>
        public void SendSerialNo(string Text, string MoblieNo)
        {
            Parameter parameter = new Parameter
            {
                type = "text",
                text = Text
            };
            List<Parameter> body = new List<Parameter>
            {
                parameter
            };
            Component component = new Component
            {
                type = "body",
                parameters = body
            };
            List<Component> components = new List<Component>
            {
                component
            };


            var client = new RestClient(Url);
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            // Token is sent unchanged as the whole Authorization header, so the configured value
            // must already include its scheme prefix, as the fallback does.
            request.AddHeader("Authorization", Token);
            request.AddHeader("Content-Type", "application/json");

            whatsAppData objModel = new whatsAppData
            {
                messaging_product = "whatsapp",
                to = MoblieNo,
                type = "template",
                template = new Template
                {
                    name = "send_serial",
                    language = new Language
                    {
                        code = "en_US"
                    },
                    components = components
                }
            };

            string bodyJson = JsonConvert.SerializeObject(objModel);
            // This sets the protocol process-wide on ServicePointManager, affecting every later
            // connection in the application, and it must run before Execute to apply to this
            // request.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            request.AddParameter("application/json", bodyJson, ParameterType.RequestBody);
            // Execute blocks the calling thread, and both transport errors and non-2xx statuses
            // leave IsSuccessful false rather than throwing.
            IRestResponse response = client.Execute(request);
            if (!response.IsSuccessful)
                MessageBox.Show("Message Fail to send");
        }

        /// <summary>
        /// Sends the new_reg template with eight body placeholders filled in the order of the Add
        /// calls, so Customer_Name lands in placeholder one and Contract_Value in eight; reordering
        /// the Adds moves values between slots.
        /// </summary>
        public void SendSerialdata(string MoblieNo,string Customer_Name, string Cust_Tel, string Company_Name, string Address, string Serial_Number,string User, string Modules, string Contract_Value)
        {
            List<Parameter> body = new List<Parameter>();


            Parameter parameter = new Parameter
            {
                type = "text",
                text = Customer_Name == "" ? "No" : Customer_Name
            };
            body.Add(parameter);

            parameter = new Parameter
            {
                type = "text",
                text = Cust_Tel == "" ? "No" : Cust_Tel
            };
            body.Add(parameter);


            parameter = new Parameter
            {
                type = "text",
                text = Company_Name == "" ? "No" : Company_Name
            };
            body.Add(parameter);


            parameter = new Parameter
            {
                type = "text",
                text = Address == "" ? "No" : Address
            };
            body.Add(parameter);

            parameter = new Parameter
            {
                type = "text",
                text = Serial_Number == "" ? "No" : Serial_Number
            };
            body.Add(parameter);


            parameter = new Parameter
            {
                type = "text",
                text = User == "" ? "No" : User
            };
            body.Add(parameter);

            parameter = new Parameter
            {
                type = "text",
                text = Modules == "" ? "No" : Modules
            };
            body.Add(parameter);

            parameter = new Parameter
            {
                type = "text",
                text = Contract_Value == "" ? "No" : Contract_Value
            };
            body.Add(parameter);



            Component component = new Component
            {
                type = "body",
                parameters = body
            };
            List<Component> components = new List<Component>
            {
                component
            };

            var client = new RestClient(Url);
            client.Timeout = -1;
            var request = new RestRequest(Method.POST);
            request.AddHeader("Authorization", Token);
            request.AddHeader("Content-Type", "application/json");

            whatsAppData objModel = new whatsAppData
            {
                messaging_product = "whatsapp",
                to = MoblieNo,
                type = "template",
                template = new Template
                {
                    name = "new_reg",
                    language = new Language
                    {
                        code = "en_US"
                    },
                    components = components
                }
            };

            string bodyJson = JsonConvert.SerializeObject(objModel);
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            request.AddParameter("application/json", bodyJson, ParameterType.RequestBody);
            IRestResponse response = client.Execute(request);
            if (!response.IsSuccessful)
                MessageBox.Show("Message Fail to send");
        }
    }
    public class Language
    {
        public string code { get; set; } = "en_US";
    }
    public class Parameter
    {
        public string type { get; set; } = "text";
        public string text { get; set; }

    }
    public class Component
    {
        public string type { get; set; } = "body";

        public List<Parameter> parameters { get; set; }
    }
    public class Template
    {
        /// <summary>
        /// Neither sender keeps this default, since each sets its own template name.
        /// </summary>
        public string name { get; set; } = "send_sn2";
        public Language language { get; set; } = new Language();
        public List<Component> components { get; set; }
    }
    /// <summary>
    /// Top-level JSON envelope; both senders assign every property, so these defaults only matter
    /// for other callers.
    /// </summary>
    public class whatsAppData
    {
        public string messaging_product { get; set; } = "whatsapp";
        public string to { get; set; } = "15550100000";
        public string type { get; set; } = "template";
        public Template template { get; set; }
    }
}
