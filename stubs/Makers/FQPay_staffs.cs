// Stand-in for the maker's FQPay_staffs library (the QPay payment client): only the bank-account lookup
// the plug-in calls; it goes to the payment service of the services stand-in.
using Newtonsoft.Json.Linq;

namespace FQPay_staffs
{
    public class QPay_BankAccountInfo
    {
        public bool is_succeeded;
        public string iban = string.Empty;
        public string name = string.Empty;
        public string message = string.Empty;
    }

    public static class QPayStaffs
    {
        /// <summary>The IBAN and holder name of a bank account.</summary>
        public static QPay_BankAccountInfo GetDansInfoFromOrionWebapi(string regno, string accountNumber)
        {
            string error;
            JObject answer = Makers.Remote.Call("qpay/bankAccount", new { regno, accountNumber }, out error);
            if (answer == null)
                return new QPay_BankAccountInfo { message = error };
            return new QPay_BankAccountInfo
            {
                is_succeeded = (bool?)answer["success"] ?? false,
                iban = (string)answer["iban"] ?? string.Empty,
                name = (string)answer["name"] ?? string.Empty,
                message = (string)answer["message"] ?? string.Empty
            };
        }
    }
}
