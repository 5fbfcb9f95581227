// TEMPORARY, for the panel branch only: the dialogs the panel opens (FSetNDCred, FSendDataToEMYaam) are
// brought into the build on the dialogs branch. Until that branch is merged these hold the members the
// panel calls; delete this file (and its line in AdsPanel.csproj) when merging the dialogs branch.
using System;
using System.Data.SqlClient;
using PluginInterface;

namespace AdsPanel
{
    public class FSetNDCred : FormPlugin
    {
        public FSetNDCred() { Text = "FSetNDCred"; }
    }

    public static class FSendDataToEMYaam
    {
        public static bool LoadDataAndCreateLog(DateTime date, SqlConnection conn) => false;
        public static FormPlugin.Common_Output SendChosenLogData(int logId, DateTime date, SqlConnection conn) =>
            new FormPlugin.Common_Output { msg = "FSendDataToEMYaam is not in this build" };
    }
}
