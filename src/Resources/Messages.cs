namespace AdsPanel.Resources
{
    /// <summary>
    /// The texts SurveyReportForm shows, by the keys it names them with.
    /// </summary>
    internal static class Messages
    {
        /// <summary>Closing the survey with no answer ticked.</summary>
        internal static string sys_msg_1245 { get { return "Хаахаас өмнө дор хаяж нэг хариулт сонгоно уу."; } }

        /// <summary>The submit button's caption.</summary>
        internal static string sys_msg_1283 { get { return "Илгээх"; } }

        /// <summary>Submitting with no answer ticked.</summary>
        internal static string sys_msg_1286 { get { return "Хариултаа сонгоно уу."; } }

        /// <summary>The title while the answers are still being sent.</summary>
        internal static string sys_msg_1288 { get { return "Илгээж байна, түр хүлээнэ үү..."; } }

        /// <summary>The submit button's caption while sending.</summary>
        internal static string fadsdef1_msg_1098 { get { return "Илгээж байна..."; } }

        /// <summary>The survey window's title.</summary>
        internal static string sudalgaa_msg_1000 { get { return "Судалгаа"; } }

        /// <summary>The survey's heading.</summary>
        internal static string sudalgaa_msg_1114 { get { return "Судалгаа"; } }

        /// <summary>The question.</summary>
        internal static string sudalgaa_msg_1115 { get { return "Доорх хариултаас сонгоно уу:"; } }

        /// <summary>The note under the answers.</summary>
        internal static string sudalgaa_msg_1120 { get { return "Нэгээс олон хариулт сонгож болно."; } }

        /// <summary>The answers 1 to 6.</summary>
        internal static string sudalgaa_msg_1113 { get { return "Хариулт 1"; } }
        internal static string sudalgaa_msg_1116 { get { return "Хариулт 2"; } }
        internal static string sudalgaa_msg_1117 { get { return "Хариулт 3"; } }
        internal static string sudalgaa_msg_1118 { get { return "Хариулт 4"; } }
        internal static string sudalgaa_msg_1119 { get { return "Хариулт 5"; } }
        internal static string sudalgaa_msg_1121 { get { return "Хариулт 6"; } }
    }
}
