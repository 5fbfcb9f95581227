// Shared by the maker-library stand-ins: each remote call goes over HTTP to the host's web API
// (FormPlugin.WebApiUrl, the services stand-in on this machine) through PluginInterface.WebApi.Post.
using System;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using PluginInterface;

namespace Makers
{
    internal static class Remote
    {
        /// <summary>Posts the body as JSON to the method; the answer as a JSON object, or null with the error text.</summary>
        public static JObject Call(string method, object body, out string error)
        {
            error = string.Empty;
            try
            {
                return JObject.Parse(WebApi.Post(method, JsonConvert.SerializeObject(body)));
            }
            catch (Exception ex)
            {
                error = method + ": " + (ex.InnerException ?? ex).Message;
                return null;
            }
        }
    }
}
