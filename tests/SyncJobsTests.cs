/*
 * Runs the panel's start-up and tick jobs one at a time by invoking each private DoWork handler
 * through reflection, against the local SQL Server database at StandIns.LocalDb and the web
 * services at StandIns.Services. The constructor points FormPlugin's static URL, connection string
 * and shared connection at those and subscribes a log sink; Dispose undoes both and restores the
 * saved statics, so each test starts and ends with the same globals. Local runs parameterised SQL
 * on its own connection and returns the first cell, while Central posts SQL for StaffGlobalDB to
 * the exec_sql service and returns its JSON text. Each test inserts its own rows, keyed by the
 * per-instance register number or by id 8801, and deletes them in a finally block.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;
using Newtonsoft.Json;
using PluginInterface;
using Xunit;

namespace AdsPanel.Tests
{
    /// <summary>
    /// The jobs the panel queues at start and on its tick (issue 8), each run through its own handler on the
    /// local database stand-in and the services stand-in, on rows the test makes and deletes.
    /// </summary>
    public class SyncJobsTests : IDisposable
    {
        /// <summary>
        /// Every line written through AdsPanel.onWriteLog, as "type|colour name|message", so tests
        /// can assert on the exact output; the sink adds to it under a lock.
        /// </summary>
        private readonly List<string> log = new List<string>();
        private readonly TOnWriteLog sink;
        /// <summary>
        /// Field initialisers run before the constructor body, so these hold FormPlugin's values
        /// from before the constructor changes them, and Dispose writes them back.
        /// </summary>
        private readonly string saveUrl = FormPlugin.WebApiUrl, saveConnString = FormPlugin.ConnectionString;
        private readonly SqlConnection saveConn = FormPlugin.DBRes.conn;
        private readonly object saveRegno = FormPlugin.com_regno;
        private readonly int saveSuulgats = FormPlugin.DefaultSettings.suulgats_id, saveWarehouse = FormPlugin.DefaultSettings.active_warehouse_id, saveUser = FormPlugin.UserID;
        /// <summary>
        /// "J8" plus the first 8 hex digits of a new Guid gives each test instance a 10-character
        /// register number no other row shares; the central inserts and deletes are keyed on it.
        /// </summary>
        private readonly string regno = "J8" + Guid.NewGuid().ToString("N").Substring(0, 8);

        public SyncJobsTests()
        {
            // The delegate receives nine arguments but keeps only the type, the colour's Name and
            // the message text.
            sink = (msg, type, color, isBold, isOnce, isOnIcon, onClick, key, font) => { lock (log) log.Add(type + "|" + color.Name + "|" + msg); };
            AdsPanel.onWriteLog += sink;
            FormPlugin.WebApiUrl = StandIns.Services;
            FormPlugin.ConnectionString = StandIns.LocalDb;
            FormPlugin.DBRes.conn = new SqlConnection(StandIns.LocalDb);
            // Opened once here so the handlers get an open shared connection; Dispose closes it by
            // disposing it before putting the saved connection back.
            FormPlugin.DBRes.conn.Open();
        }

        public void Dispose()
        {
            AdsPanel.onWriteLog -= sink;
            // The test's own connection must be disposed before the saved one is reassigned, or
            // the reference to it is lost.
            FormPlugin.DBRes.conn.Dispose();
            FormPlugin.DBRes.conn = saveConn;
            FormPlugin.WebApiUrl = saveUrl;
            FormPlugin.ConnectionString = saveConnString;
            FormPlugin.com_regno = saveRegno;
            FormPlugin.DefaultSettings.suulgats_id = saveSuulgats;
            FormPlugin.DefaultSettings.active_warehouse_id = saveWarehouse;
            FormPlugin.UserID = saveUser;
        }

        /// <summary>
        /// nameValues alternates parameter name and value; the i + 1 &lt; Length guard drops an
        /// unpaired last entry. ExecuteScalar returns the first column of the first row, null when
        /// there is no row and DBNull.Value when the cell is SQL NULL. Every call opens its own
        /// connection, independent of FormPlugin.DBRes.conn.
        /// </summary>
        private static object Local(string sql, params object[] nameValues)
        {
            using (SqlConnection conn = new SqlConnection(StandIns.LocalDb))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                conn.Open();
                for (int i = 0; i + 1 < nameValues.Length; i += 2) cmd.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1]);
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// Every parameter goes to the service as nvarchar(500), so numbers such as the partner id
        /// travel as text. The returned JSON is an array of rows, so a single cell comes back in
        /// the form "[[value]]".
        /// </summary>
        private static string Central(string sql, params object[] nameValues)
        {
            FormPlugin.exec_sql_input input = new FormPlugin.exec_sql_input { db_name = "StaffGlobalDB", query = sql };
            for (int i = 0; i + 1 < nameValues.Length; i += 2) input.add_param((string)nameValues[i], "nvarchar", 500, nameValues[i + 1]);
            return WebApi.Post("exec_sql", JsonConvert.SerializeObject(input));
        }

        /// <summary>
        /// The handler gets the DoWork signature (sender, DoWorkEventArgs), with the panel as
        /// sender and a null argument. An exception thrown inside it reaches the test wrapped in a
        /// TargetInvocationException. The panel is returned so the caller can dispose it or run
        /// another handler on it.
        /// </summary>
        private static AdsPanel Run(string handler, AdsPanel panel = null)
        {
            panel = panel ?? new AdsPanel();
            panel.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, new object[] { panel, new DoWorkEventArgs(null) });
            return panel;
        }

        /// <summary>
        /// Reads a static AdsPanel field of any visibility; the cast throws when the field's value
        /// is not a T.
        /// </summary>
        private static T Static<T>(string name) => (T)typeof(AdsPanel).GetField(name, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).GetValue(null);

        [Fact]
        public void VerifyOrionTokenTakesTheTokenFromTheSignInService()
        {
            // Emptied first, so a token starting with "orion-" can only have come from the
            // handler's call to the sign-in service.
            FormPlugin.orion_token = string.Empty;
            Run("VerifyOrionToken").Dispose();
            Assert.StartsWith("orion-", FormPlugin.orion_token);
        }

        [Fact]
        public void TriggerUpdateLogSendsTheSettingsOfTheActivationRowAndTheOldestUnsyncedSheet()
        {
            // Central partner row under this test's register number, which the handler should
            // resolve to a partner id.
            Central("INSERT INTO Dravonix_Partner (com_regno, org_name) VALUES (@r, N'jobs8')", "@r", regno);
            // Local sheet 8801 with number 17 and K-17, already sent, which the handler should
            // copy to the central of_sync_detail table.
            Local("INSERT INTO ads.suulgaltin_huudas (id, poscompid, suulgaltin_dugaar, khuulga_dugaar, suulgaltin_turul, sent_to_ebarimt, ebarimt_sent_date) VALUES (8801, 8801, 17, N'K-17', 4, 1, GETDATE())");
            // currentRow is static and shared between tests, so it is saved here and put back in
            // finally.
            DataRow saveRow = Static<DataRow>("currentRow");
            try
            {
                FormPlugin.com_regno = regno;
                FormPlugin.orion_token = "orion-test";
                // Set to -1 so the check after the run shows that the handler looked up the
                // partner itself.
                AdsPanel.orion_partner_id = -1;
                // What a passing activation check leaves: the activation row, here made in memory with db/'s columns.
                DataTable activations = new DataTable();
                // TOP 0 fills only the column schema, so NewRow gets the real activations columns
                // and no data is read.
                new SqlDataAdapter("SELECT TOP 0 * FROM activations", FormPlugin.DBRes.conn).Fill(activations);
                DataRow row = activations.NewRow();
                row["posapi_id"] = 5;
                row["suulgats_heseg_id"] = "2026-01-02";
                typeof(AdsPanel).GetField("currentRow", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, row);
                // The service answers with, for example, "[[42]]"; Trim strips every leading and
                // trailing bracket, leaving "42" for Convert.ToInt32.
                int partner = Convert.ToInt32(Central("SELECT ID FROM Dravonix_Partner WHERE com_regno = @r", "@r", regno).Trim('[', ']'));
                // Installation part 8801 linked to the partner is what should lead the handler to
                // set suulgats_id to 8801.
                Central("INSERT INTO ads.suulgats_heseg (suulgats_heseg_id, orion_partner_id, pos_database) VALUES (8801, @p, N'local')", "@p", partner);

                Run("TriggerUpdateLog").Dispose();

                Assert.Equal(partner, AdsPanel.orion_partner_id);
                Assert.Equal(8801, FormPlugin.DefaultSettings.suulgats_id);
                Assert.Contains("[[" + partner + "]]", Central("SELECT orion_partner_id FROM ads.of_sync_pos_settings WHERE orion_partner_id = @p", "@p", partner));
                // The sheet's number comes back from the central table as the JSON string "17",
                // next to the K-17 sheet label.
                Assert.Equal("[[\"K-17\",\"17\"]]", Central("SELECT khuulga_dugaar, suulgaltin_dugaar FROM ads.of_sync_detail WHERE poscompid = 8801"));
            }
            finally
            {
                typeof(AdsPanel).GetField("currentRow", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, saveRow);
                AdsPanel.orion_partner_id = -1;
                Local("DELETE FROM ads.suulgaltin_huudas WHERE id = 8801");
                // Settings rows are found through the partner row's ID, so they are deleted before
                // that partner row.
                Central("DELETE FROM ads.suulgats_heseg WHERE suulgats_heseg_id = 8801; DELETE FROM ads.of_sync_detail WHERE poscompid = 8801; DELETE FROM ads.of_sync_pos_settings WHERE orion_partner_id IN (SELECT ID FROM Dravonix_Partner WHERE com_regno = @r); DELETE FROM Dravonix_Partner WHERE com_regno = @r", "@r", regno);
            }
        }

        /// <summary>
        /// Registered as a VAT payer gives true; with no tax_taxpayer row at all the expected
        /// status is false.
        /// </summary>
        [Theory]
        [InlineData(true, true)]
        [InlineData(false, false)]
        public void SyncTaxpayerStatusStoresTheTaxOfficesStatus(bool registered, bool vatpayer)
        {
            if (registered) Central("INSERT INTO tax_taxpayer (regno, citypayer, vatpayer) VALUES (@r, 1, 1)", "@r", regno);
            // Exactly one settings row, all zeros, for the handler to update.
            Local("DELETE FROM Suhuudiinernemjiintalbar; INSERT INTO Suhuudiinernemjiintalbar VALUES (0, 0, 0)");
            try
            {
                FormPlugin.com_regno = regno;
                // Starts false, so a true result in the first case can only come from the handler.
                FormPlugin.DefaultSettings.is_VAT_tulugch = false;
                Run("SyncTaxpayerStatus").Dispose();
                Assert.Equal(vatpayer, FormPlugin.DefaultSettings.is_VAT_tulugch);
                Assert.Equal(vatpayer, Convert.ToBoolean(Local("SELECT is_vat_tulugch FROM Suhuudiinernemjiintalbar")));
            }
            finally
            {
                FormPlugin.DefaultSettings.is_VAT_tulugch = false;
                Local("DELETE FROM Suhuudiinernemjiintalbar");
                Central("DELETE FROM tax_taxpayer WHERE regno = @r", "@r", regno);
            }
        }

        [Fact]
        public void ShowPendingCountWarningCountsTheWarehousesUnsentQueueRowsInRed()
        {
            // Only rows of posid 8801 should be counted, so the row with posid 8802 shows that the
            // warehouse filter works.
            FormPlugin.DefaultSettings.active_warehouse_id = 8801;
            // Counted: pending types 11 and 101 of this warehouse. Not: done, not sending, other type, other warehouse.
            Local(@"INSERT INTO sync_total_queue (posid, sync_type, sending, TIME_DONE) VALUES (8801, 11, 1, NULL), (8801, 101, 1, NULL),
                (8801, 11, 1, GETDATE()), (8801, 11, 0, NULL), (8801, 5, 1, NULL), (8802, 11, 1, NULL)");
            try
            {
                Run("ShowPendingCountWarning").Dispose();
                // The whole log must be a single red line of type message whose text ends in a
                // bold 2: the two pending rows of types 11 and 101 above.
                Assert.Equal(new[] { "message|Red|Илгээмжинд <b>2" }, log);
            }
            finally
            {
                Local("DELETE FROM sync_total_queue WHERE posid IN (8801, 8802)");
            }
        }

        [Fact]
        public void LoadPosapi2TinTakesTheMerchantTinOfTheRegisterNumber()
        {
            Central("INSERT INTO tax_taxpayer (regno, merchant_tin) VALUES (@r, N'TIN-J8')", "@r", regno);
            // These statics of EBarimt_Staffs.Actions are shared, so both are saved and restored
            // in finally.
            string saveRegno2 = EBarimt_Staffs.Actions.posapi2_regno, saveTin = EBarimt_Staffs.Actions.posapi2_regno_TIN;
            try
            {
                EBarimt_Staffs.Actions.posapi2_regno = regno;
                Run("LoadPosapi2Tin").Dispose();
                Assert.Equal("TIN-J8", EBarimt_Staffs.Actions.posapi2_regno_TIN);
            }
            finally
            {
                EBarimt_Staffs.Actions.posapi2_regno = saveRegno2;
                EBarimt_Staffs.Actions.posapi2_regno_TIN = saveTin;
                Central("DELETE FROM tax_taxpayer WHERE regno = @r", "@r", regno);
            }
        }

        [Fact]
        public void LoadSessionIdInsertsTheUsersSessionRow()
        {
            FormPlugin.UserID = 8801;
            // The session row written by the handler should carry this warehouse id, 3.
            FormPlugin.DefaultSettings.active_warehouse_id = 3;
            try
            {
                Run("LoadSessionId").Dispose();
                // The handler's static sessionId must name the row of user 8801 that holds
                // warehouse 3.
                Assert.Equal(3, Convert.ToInt32(Local("SELECT warehouse_id FROM harvalt.user_session WHERE _id = @id AND user_id = 8801", "@id", Static<int>("sessionId"))));
            }
            finally
            {
                Local("DELETE FROM harvalt.user_session WHERE user_id = 8801");
            }
        }

        [Fact]
        public void RunSqlCommandEmptiesTheInsuranceConstants()
        {
            // One row in the table, so an empty table afterwards shows that the handler cleared
            // it.
            Local("INSERT INTO EMD_Consts (const_name, const_value) VALUES (N'j8', N'x')");
            using (AdsPanel panel = Run("RunSqlCommand"))
            {
                // The flag must be set by the run, alongside the cleared table.
                Assert.True(Ui.Field<bool>(panel, "isEmdConstsRun"));
                Assert.Equal(0, Convert.ToInt32(Local("SELECT COUNT(*) FROM EMD_Consts")));
            }
        }

        /// <summary>
        /// A last refresh 4 days back is older than three days and gets a new id; one a day back is
        /// kept as it is.
        /// </summary>
        [Theory]
        [InlineData(-4, true)]
        [InlineData(-1, false)]
        public void SaveSuulgatsSettingsRefreshesAnInstallationIdOlderThanThreeDays(int lastRefreshDays, bool refreshed)
        {
            FormPlugin.DefaultSettings.suulgats_id = 8801;
            FormPlugin.UserID = 8801;
            // The phrase row is dated @d days from now, so -4 and -1 decide the two cases; user
            // 8801's profile is enabled so it can receive the new id.
            Local("INSERT INTO com_proc_phrase (c_code, ln_suulgats_id, d_add_ts) VALUES (N'Maaminfo', 0, DATEADD(day, @d, GETDATE())); INSERT INTO cs_userprofiles (in_id, is_enabled) VALUES (8801, 1)", "@d", lastRefreshDays);
            try
            {
                Run("SaveSuulgatsSettings").Dispose();
                // MAX over no rows still returns one NULL cell, so DBNull.Value here means the
                // handler added no phrase for installation 8801.
                object id = Local("SELECT MAX(ln_proc_phrase_id) FROM com_proc_phrase WHERE ln_suulgats_id = 8801");
                Assert.Equal(refreshed, id != DBNull.Value);
                // When refreshed, the local profile points at the new phrase id; otherwise it
                // stays NULL.
                Assert.Equal(refreshed ? id : DBNull.Value, Local("SELECT current_attrib_suulgats_id FROM cs_userprofiles WHERE in_id = 8801"));
                // The central profile of installation 8801 must hold the new id only in the
                // refreshed case.
                Assert.Equal(refreshed, Central("SELECT parameter_value FROM cs_userprofiles WHERE suulgats_id = 8801").Contains("[[" + id + "]]"));
            }
            finally
            {
                // Clears every com_proc_phrase row, not only the one made here.
                Local("DELETE FROM com_proc_phrase; DELETE FROM cs_userprofiles WHERE in_id = 8801");
                Central("DELETE FROM cs_userprofiles WHERE suulgats_id = 8801");
            }
        }

        /// <summary>
        /// The newest local action 8 days old is more than a week back and triggers the copy; one 2
        /// days old does not.
        /// </summary>
        [Theory]
        [InlineData(-8, true)]
        [InlineData(-2, false)]
        public void LogUserActionsIfDueCopiesTheUserActionsAWeekAfterTheNewest(int newestDays, bool copied)
        {
            FormPlugin.DefaultSettings.suulgats_id = 8801;
            // The local row only sets the newest action date for installation 8801.
            Local("INSERT INTO cs_user_action (co_regno, [db_name], i_ts, si_suulgats_id, d_action_ts) VALUES (N'old', N'j8', N'1', 8801, DATEADD(day, @d, GETDATE()))", "@d", newestDays);
            // The central action under this register number, with message sale, is what gets
            // copied.
            Central("INSERT INTO cs_user_action (co_regno, db_name, ln_user_id, c_module_id, message, d_action_ts, i_ts) VALUES (@r, N'local', 5, N'POS', N'sale', GETDATE(), 7)", "@r", regno);
            try
            {
                Run("LogUserActionsIfDue").Dispose();
                // ExecuteScalar gives null when no row matches, so the uncopied case expects null
                // rather than DBNull.Value.
                Assert.Equal(copied ? "sale" : null, Local("SELECT message FROM cs_user_action WHERE co_regno = @r AND si_suulgats_id = 8801", "@r", regno));
            }
            finally
            {
                Local("DELETE FROM cs_user_action WHERE si_suulgats_id = 8801");
                Central("DELETE FROM cs_user_action WHERE co_regno = @r", "@r", regno);
            }
        }
    }
}
