/*
 * Launches helper DLL files from the application folder through the shell, and runs two background
 * jobs against the database. UpdateLastUseDate_DoWork issues an update on dbo.Constraints over a
 * connection from OpenErpSconn and logs SQL failures through WriteLog. CheckBankStatements_DoWork
 * first resolves a warehouse id for orion_partner_id through the FormPlugin web API. Only when
 * that id matches the default active warehouse does it count unpaid payment records for the
 * company registration number. It then passes that count to cs with a click handler chosen by
 * whether any records were found.
 */
namespace AdsPanel
{
    using PluginInterface;
    using System;
    using System.ComponentModel;
    using System.Data;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;

    public partial class AdsPanel : UserControl
    {
        /// <summary>
        /// The file is checked before starting, so a missing DLL produces a message box owned by
        /// the parent form instead of a Process.Start failure.
        /// </summary>
        private void OpenEBarimtStaffs_Click(object sender, EventArgs e)
        {
            if (File.Exists(Application.StartupPath + "//EBarimt_Staffs.dll"))
            {
                Process.Start(new ProcessStartInfo { FileName = (Application.StartupPath + "//EBarimt_Staffs.dll") });
            }
            else
            {
                MessageBox.Show(base.ParentForm, "EBarimt_Staffs.dll олдсонгүй");
            }
        }

        /// <summary>
        /// Follows the same check-then-start pattern as the handler above, for EMD_Staffs.dll.
        /// </summary>
        private void OpenEmdStaffs_Click(object sender, EventArgs e)
        {
            if (File.Exists(Application.StartupPath + "//EMD_Staffs.dll"))
            {
                Process.Start(new ProcessStartInfo { FileName = (Application.StartupPath + "//EMD_Staffs.dll") });
            }
            else
            {
                MessageBox.Show(base.ParentForm, "EBarimt_Staffs.dll олдсонгүй");
            }
        }

        private void UpdateLastUseDate_DoWork(object sender, DoWorkEventArgs e)
        {
            // ey is set before the connection attempt, so it is true even when no connection is
            // opened.
            this.ey = true;
            SqlConnection connection = OpenErpSconn();
            // When OpenErpSconn returns null, the job ends without running the update or writing a
            // log entry.
            if (connection != null)
            {
                SqlCommand command = new SqlCommand(@"
                    Update dbo.Constraints set last_use_date=GETDATE() where posuid=?posuid
                    ", connection);
                try
                {
                    command.ExecuteNonQuery();
                }
                catch (SqlException exception)
                {
                    // Only SqlException is caught here, and the log call reuses the same open
                    // connection.
                    WriteLog("ERROR!!! NMI заалт шалгуурыг татахад алдаа гарлаа: " + exception.Message, connection);
                }
                command.Dispose();
                // Errors while closing are swallowed, so a failed close does not surface from the
                // background job.
                try
                {
                    connection.Close();
                }
                catch
                {
                }
            }
        }

        private void CheckBankStatements_DoWork(object sender, DoWorkEventArgs e)
        {
            // A value of -1 in either id means there is nothing to check, and the job does no
            // work.
            if ((FormPlugin.DefaultSettings.active_warehouse_id != -1) && (orion_partner_id != -1))
            {
                DataSet set = new DataSet();
                FormPlugin plugin = new FormPlugin();
                // The warehouse lookup runs only while ez is still -1. Once a non-null value has
                // been read, it is kept for later runs and the query is not repeated.
                if (this.ez == -1)
                {
                    FormPlugin.Common_Output output = plugin.webapi_dbres_fill_full(set, "SELECT top 1 active_warehouse_id FROM dbo.toots WHERE merge_id=" + orion_partner_id.ToString(), false, "@RESULT_TABLE_NAME", "tmpReturn", "RECEIVE_NEW_REPORT");
                    if (!output.is_succeeded)
                    {
                        this.fa = false;
                        cs(output.msg, FormPlugin.HomeMessageType.error, Color.Black, false, false, true, null, string.Empty, null);
                        plugin.Dispose();
                        return;
                    }
                    // An empty result or a null-like value leaves ez at -1, so the next run
                    // queries again.
                    if ((set.Tables["tmpReturn"].Rows.Count > 0) && !FormPlugin.NULL.Contains(set.Tables["tmpReturn"].Rows[0]["active_warehouse_id"]))
                    {
                        this.ez = Convert.ToInt32(set.Tables["tmpReturn"].Rows[0]["active_warehouse_id"]);
                    }
                    set.Tables.Clear();
                }
                // Example: if the lookup returned 5 while the default active warehouse is 3, fa is
                // cleared and no count is made.
                if ((this.ez == -1) || (this.ez != FormPlugin.DefaultSettings.active_warehouse_id))
                {
                    this.fa = false;
                }
                else
                {
                    int num = 0;
                    // Both parameters are registered on the plugin before the fill call, because
                    // the query refers to them as @marketingregno and @PayType.
                    plugin.webapi_add_sql_param("@marketingregno", "in", 50).value = FormPlugin.com_regno;
                    plugin.webapi_add_sql_param("@PayType", "in", 50).value = "НӨАТ ирэх тооцоо";
                    FormPlugin.Common_Output output2 = plugin.webapi_dbres_fill_full(set, "Select COUNT(Id) AS cnt FROM dbo.TulbuurBodolt WHERE  Active=1 and PaymentId is null and Turul=@PayType  and Marketing=@marketingregno ", false, "@RESULT_TABLE_NAME", "tmpReturn", "RECEIVE_NEW_REPORT");
                    if (!output2.is_succeeded)
                    {
                        cs(output2.msg, FormPlugin.HomeMessageType.error, Color.Black, false, false, true, null, string.Empty, null);
                    }
                    else
                    {
                        // Zero rows or a null count leave num at 0, which takes the not-found
                        // branch below.
                        if ((set.Tables["tmpReturn"].Rows.Count > 0) && !FormPlugin.NULL.Contains(set.Tables["tmpReturn"].Rows[0]["cnt"]))
                        {
                            num = Convert.ToInt32(set.Tables["tmpReturn"].Rows[0]["cnt"]);
                        }
                        set.Tables.Clear();
                        if (num > 0)
                        {
                            // A positive count, for example 4, is appended to the text and shown
                            // in green with OnBankStatementsFound_Click attached.
                            cs("Дансны хуулга татаарай - " + num.ToString(), FormPlugin.HomeMessageType.notification, Color.Green, true, true, false, new TOnCustomMsgClick(this.OnBankStatementsFound_Click), string.Empty, null);
                        }
                        else
                        {
                            cs("Дансны хуулга илэрсэнгүй - " + num.ToString(), FormPlugin.HomeMessageType.notification, Color.Black, false, true, false, new TOnCustomMsgClick(this.OnNoBankStatements_Click), string.Empty, null);
                        }
                    }
                }
                // This line is reached whether the count query succeeds or fails. Only the early
                // return above disposes the plugin separately.
                plugin.Dispose();
            }
        }
    }
}
