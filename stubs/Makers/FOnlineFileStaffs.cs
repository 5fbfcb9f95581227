// Stand-in for the maker's FOnlineFileStaffs library: downloads a file from the update server (here the
// services stand-in's files, at the UpdateURL the settings give).
using System;
using System.IO;
using System.Net;

namespace FOnlineFileStaffs
{
    public static class webdata
    {
        /// <summary>Saves baseUrl/fileName as localPath; false when the download fails.</summary>
        public static bool downloadFromWeb(string baseUrl, string fileName, string localPath, bool showError)
        {
            try
            {
                if (string.IsNullOrEmpty(baseUrl))
                    return false;
                using (WebClient client = new WebClient())
                    client.DownloadFile(baseUrl.TrimEnd('/', '\\') + "/" + fileName, localPath);
                return true;
            }
            catch (Exception ex)
            {
                try { if (File.Exists(localPath)) File.Delete(localPath); } catch { }
                if (showError)
                    PluginInterface.FormPlugin.SetOrShowErrMsg(ex.Message);
                return false;
            }
        }
    }
}
