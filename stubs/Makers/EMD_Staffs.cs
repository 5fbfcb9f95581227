// Stand-in for the maker's EMD_Staffs library (the health-insurance (EMD) service client): only the
// members the plug-in's panel calls. Sign-in is a plain stand-in; each call goes to the EMD service of
// the services stand-in.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;

namespace EMD_Staffs
{
    public static class EMD_Staffs_word
    {
        public const string null_greed1 = "-1";
    }

    public class EMD_Common_Output
    {
        public bool is_succeeded;
        public string msg = string.Empty;
        public bool bool_result;
        public int status_code;
        public object data;
    }

    public class EMD_Token
    {
        public string access_token = string.Empty;
        public DateTime loaded_date = DateTime.Now;
        public int expires_in;
    }

    public class EMD_msg_result_result
    {
        public string checkStatus = string.Empty;
        public object insAmt;
    }

    public static class Actions
    {
        public static EMD_Token emd_token;
        public static bool is_EMDJOR100_approved;
        public static string EMDJOR100_regno = string.Empty;
        public static string EMDJOR100_merchantTin = string.Empty;

        /// <summary>Signs in with the ND credentials; on success the token is kept in emd_token.</summary>
        public static EMD_Common_Output EMD_Get_Token(string username, string password)
        {
            JObject answer;
            EMD_Common_Output result = Call("emd/token", new { username, password }, out answer);
            if (result.is_succeeded)
                emd_token = new EMD_Token { access_token = (string)answer["access_token"] ?? string.Empty, expires_in = (int?)answer["expires_in"] ?? 0 };
            return result;
        }

        /// <summary>Whether the prescription (jor) was sent to the EMD service.</summary>
        public static EMD_Common_Output EMD3_CheckIfJorSent(string jorNo, string officeOrgNo)
        {
            JObject answer;
            return Call("emd/checkJorSent", new { jorNo, officeOrgNo }, out answer);
        }

        /// <summary>The EMD service's check of a receipt; data holds its results.</summary>
        public static EMD_Common_Output EMD_CheckPosRno(string receiptCode)
        {
            JObject answer;
            EMD_Common_Output result = Call("emd/checkPosRno", new { receiptCode }, out answer);
            if (result.is_succeeded)
                result.data = (answer["data"] as JArray ?? new JArray()).ToObject<List<EMD_msg_result_result>>();
            return result;
        }

        private static EMD_Common_Output Call(string method, object body, out JObject answer)
        {
            string error;
            answer = Makers.Remote.Call(method, body, out error);
            if (answer == null)
                return new EMD_Common_Output { msg = error };
            return new EMD_Common_Output
            {
                is_succeeded = (bool?)answer["success"] ?? false,
                msg = (string)answer["message"] ?? string.Empty,
                bool_result = (bool?)answer["result"] ?? false,
                status_code = (int?)answer["status_code"] ?? 0
            };
        }
    }
}
