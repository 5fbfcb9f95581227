// Stand-in for the host SDK's web API client: posts a method's parameters as JSON to the host's web API
// (FormPlugin.WebApiUrl, the services stand-in on this machine) and hands back its answer.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using Newtonsoft.Json;

namespace PluginInterface
{
    public class WebApi
    {
        public class Parameter
        {
            public string Name;
            public object Value;

            public Parameter(string name, object value)
            {
                Name = name;
                Value = value;
            }
        }

        private static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        /// <summary>POSTs the body to {WebApiUrl}/{method}; throws when the call fails.</summary>
        public static string Post(string method, string json)
        {
            HttpResponseMessage response = client.PostAsync(FormPlugin.WebApiUrl.TrimEnd('/') + "/" + method,
                new StringContent(json ?? "", Encoding.UTF8, "application/json")).Result;
            string body = response.Content.ReadAsStringAsync().Result;
            if (!response.IsSuccessStatusCode)
                throw new Exception(body);
            return body;
        }
    }

    public static class PluginHelper
    {
        /// <summary>Calls a web API method with named parameters; answer holds its reply, the result is an error text or "".</summary>
        public static string FillAnswer(out string answer, string method, params WebApi.Parameter[] parameters)
        {
            Dictionary<string, object> body = new Dictionary<string, object>();
            foreach (WebApi.Parameter p in parameters)
                body[p.Name] = p.Value;
            try
            {
                answer = WebApi.Post(method, JsonConvert.SerializeObject(body));
                return string.Empty;
            }
            catch (Exception ex)
            {
                answer = string.Empty;
                return (ex.InnerException ?? ex).Message;
            }
        }
    }
}
