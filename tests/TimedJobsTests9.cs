/*
 * Runs further timed jobs through ServicesTests.Run, each on rows made for warehouse 909 and
 * deleted in a finally block. The constructor points FormPlugin at the services URL and the local
 * database, makes 909 the active warehouse, sets the nd user name and password and clears the EMD
 * token; Dispose writes five saved values back by their position in saved. Local runs
 * parameterised SQL on its own connection and returns the first cell; Central posts SQL for
 * StaffGlobalDB to the exec_sql service and returns the JSON rows. Ids near 909 and 9091 to 9120
 * mark the rows these tests own.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using PluginInterface;
using Xunit;

namespace AdsPanel.Tests
{
    /// <summary>Issue 9's timed jobs, each run through its own DoWork handler on rows made here (warehouse 909).</summary>
    public class TimedJobsTests9 : IDisposable
    {
        /// <summary>
        /// The same 909 also appears as a literal in the SQL below, so both change together.
        /// </summary>
        private const int Wh = 909;
        /// <summary>
        /// Dispose casts each entry back by index, so the order and types here must match the casts
        /// there.
        /// </summary>
        private readonly object[] saved = { FormPlugin.WebApiUrl, FormPlugin.DefaultSettings.active_warehouse_id, FormPlugin.DefaultSettings.nd_username, FormPlugin.DefaultSettings.nd_password, FormPlugin.DefaultSettings.posapi_Version };

        public TimedJobsTests9()
        {
            FormPlugin.WebApiUrl = StandIns.Services;
            FormPlugin.ConnectionString = StandIns.LocalDb;
            FormPlugin.DBRes.conn = new SqlConnection(StandIns.LocalDb);
            FormPlugin.DefaultSettings.active_warehouse_id = Wh;
            FormPlugin.DefaultSettings.nd_username = "nd9";
            FormPlugin.DefaultSettings.nd_password = "pw9";
            // The jobs start with no EMD token.
            EMD_Staffs.Actions.emd_token = null;
        }

        public void Dispose()
        {
            FormPlugin.WebApiUrl = (string)saved[0];
            FormPlugin.DefaultSettings.active_warehouse_id = (int)saved[1];
            FormPlugin.DefaultSettings.nd_username = (string)saved[2];
            FormPlugin.DefaultSettings.nd_password = (string)saved[3];
            FormPlugin.DefaultSettings.posapi_Version = (FormPlugin.DefaultSettings.POSAPI_VERSION)saved[4];
        }

        /// <summary>
        /// Pairs of name and value become SqlParameters; ExecuteScalar returns the first cell, null
        /// for no row and DBNull.Value for a SQL NULL.
        /// </summary>
        private static object Local(string sql, params object[] nameValues)
        {
            using (SqlConnection conn = new SqlConnection(StandIns.LocalDb))
            using (SqlCommand cmd = new SqlCommand(sql, conn))
            {
                conn.Open();
                for (int i = 0; i + 1 < nameValues.Length; i += 2)
                    cmd.Parameters.AddWithValue((string)nameValues[i], nameValues[i + 1]);
                return cmd.ExecuteScalar();
            }
        }

        /// <summary>
        /// All parameters are sent as nvarchar(500), and the answer is the service's JSON array of
        /// rows.
        /// </summary>
        private static string Central(string sql, params object[] nameValues)
        {
            FormPlugin.exec_sql_input input = new FormPlugin.exec_sql_input { db_name = "StaffGlobalDB", query = sql };
            for (int i = 0; i + 1 < nameValues.Length; i += 2)
                input.add_param((string)nameValues[i], "nvarchar", 500, nameValues[i + 1]);
            return WebApi.Post("exec_sql", JsonConvert.SerializeObject(input));
        }

        [Fact]
        public void ProcessVatRecordsFillsTheUnconfirmedBillsAndStopsAtTheirHiddenColumnNames()
        {
            // One unconfirmed VAT bill of warehouse 909 for the job to fill.
            Local("INSERT INTO emd_jor_vat_bills (vat_bill_id, record_no, emd_jor_no, emd_jor_office_orgn_no, warehouse_id) VALUES ('VB909', 'REC909', 'J909', 'O909', 909)");
            try
            {
                // The job must throw; reflection wraps the exception, and its inner message must
                // contain -1312302949.
                TargetInvocationException stop = Assert.Throws<TargetInvocationException>(() => ServicesTests.Run("ProcessVatRecords"));
                Assert.Contains("-1312302949", stop.InnerException.Message);
                // sent_date stays NULL, so the bill was not marked sent before the stop.
                Assert.Equal(DBNull.Value, Local("SELECT sent_date FROM emd_jor_vat_bills WHERE vat_bill_id = 'VB909'"));
            }
            finally { Local("DELETE FROM emd_jor_vat_bills WHERE vat_bill_id = 'VB909'"); }
        }

        [Fact]
        public void SyncMerchantTinStoresAChangedTinOnTheActiveWarehouseAndOneReceiptJsonOnEveryWarehouse()
        {
            object saveRegno = FormPlugin.com_regno;
            string json = "{\"head\":{\"merchantTin\": \"MT909\"}}";
            Central("INSERT INTO tax_taxpayer (regno, merchant_tin) VALUES (N'T9TIN', N'MT909')");
            // Warehouse 909 still holds the old TIN, which matches the in-memory setting below, so
            // the job sees a change.
            Local("INSERT INTO stock_warehouse (_id, active_warehouse_merchantTin) VALUES (909, 'OLD')");
            // Warehouse 910 already holds the receipt JSON naming MT909.
            Local("INSERT INTO stock_warehouse (_id, posapi_url_receipt_api_json) VALUES (910, @j)", "@j", json);
            try
            {
                FormPlugin.com_regno = "T9TIN";
                FormPlugin.DefaultSettings.active_warehouse_merchantTin = "OLD";
                ServicesTests.Run("SyncMerchantTin");
                Assert.Equal("MT909", Local("SELECT active_warehouse_merchantTin FROM stock_warehouse WHERE _id = 909"));
                // Counts every stock_warehouse row, not only 909 and 910; ISNULL makes a NULL
                // count as different, so each row must hold exactly this JSON.
                Assert.Equal(0, Convert.ToInt32(Local("SELECT COUNT(*) FROM stock_warehouse WHERE ISNULL(posapi_url_receipt_api_json, '') != @j", "@j", json)));
            }
            finally
            {
                FormPlugin.com_regno = saveRegno;
                Central("DELETE FROM tax_taxpayer WHERE regno = N'T9TIN'");
                Local("DELETE FROM stock_warehouse WHERE _id IN (909, 910)");
            }
        }

        /// <summary>
        /// A sign-in 2 days old is within 30 days; one 31 days old is not.
        /// </summary>
        [Theory]
        [InlineData(2, true)]
        [InlineData(31, false)]
        public void IsSyncStillFreshHoldsOnlyWhileTheWarehousesNdSignInIsAtMost30DaysOld(int daysAgo, bool fresh)
        {
            Local("INSERT INTO stock_warehouse (_id, nd_user_time) VALUES (909, @t)", "@t", DateTime.Now.AddDays(-daysAgo));
            try
            {
                using (AdsPanel panel = new AdsPanel())
                    Assert.Equal(fresh, panel.GetType().GetMethod("IsSyncStillFresh", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(panel, null));
            }
            finally { Local("DELETE FROM stock_warehouse WHERE _id = 909"); }
        }

        /// <summary>
        /// EnsureExchangeUrl creates a row when there is none and keeps a single existing one;
        /// SyncExchangeUrlMode creates one online and deletes the existing one offline.
        /// </summary>
        [Theory]
        [InlineData("EnsureExchangeUrl", false, 0, 1)]
        [InlineData("EnsureExchangeUrl", false, 1, 1)]
        [InlineData("SyncExchangeUrlMode", false, 0, 1)]
        [InlineData("SyncExchangeUrlMode", true, 1, 0)]
        public void ExchangeUrlJobsCreateOneWhenNoneExistsAndOfflineDeletesIt(string job, bool offline, int before, int after)
        {
            const string box = "http://127.0.0.1/t9-box";
            FormPlugin.DefaultSettings.posapi3_URL_base = box;
            // Cleared first, so the count starts at exactly before.
            Central("DELETE FROM posapi3_exchange_url WHERE base_url = @b", "@b", box);
            for (int i = 0; i < before; i++) Central("INSERT INTO posapi3_exchange_url (base_url, url) VALUES (@b, @b)", "@b", box);
            try
            {
                AdsPanel.Is_In_Offline_Mode = offline;
                FormPlugin.orion_token = "t9";
                FormPlugin.DefaultSettings.suulgats_id = 9;
                FormPlugin.DefaultSettings.is_enable_VAT = true;
                // POSAPI 3.0 with VAT enabled, a token and an installation id are the settings
                // both jobs run under here.
                FormPlugin.DefaultSettings.posapi_Version = FormPlugin.DefaultSettings.POSAPI_VERSION._3_0;
                ServicesTests.Run(job);
                // A single COUNT comes back as "[[n]]".
                Assert.Equal("[[" + after + "]]", Central("SELECT COUNT(*) FROM posapi3_exchange_url WHERE base_url = @b", "@b", box));
            }
            finally
            {
                AdsPanel.Is_In_Offline_Mode = false;
                FormPlugin.orion_token = "";
                FormPlugin.DefaultSettings.suulgats_id = -1;
                FormPlugin.DefaultSettings.is_enable_VAT = false;
                Central("DELETE FROM posapi3_exchange_url WHERE base_url = @b", "@b", box);
            }
        }

        [Fact]
        public void SyncJorSentStatusesMarksReceivedAndFailedReceiptsAndNamesTheReceivedOnes()
        {
            // Two receipts of warehouse 909; only RC9A is listed as sent in the central
            // emd_jor_sent table.
            Local("INSERT INTO M_Sale_Payments (Ebarimt_ID, Warehouse_ID, ReceiptCode, Pay_Status, Source_Info) VALUES (9091, 909, 'RC9A', 1, 'POS'), (9092, 909, 'RC9B', 1, 'POS')");
            Local("INSERT INTO M_Sale_Ebarimt_Body (Ebarimt_Body_ID, Ebarimt_ID, Warehouse_ID, Ebarimt_dealType_ID) VALUES ('B9A', 9091, 909, 1), ('B9B', 9092, 909, 3)");
            Central("INSERT INTO emd_jor_sent (jor_no, office_org_no) VALUES (N'1', N'RC9A')");
            try
            {
                List<string> log = ServicesTests.Run("SyncJorSentStatuses");
                // B9A, whose receipt was sent, is marked as received.
                Assert.Equal(true, Local("SELECT Ebarimt_Data_Incomed FROM M_Sale_Ebarimt_Body WHERE Ebarimt_Body_ID = 'B9A'"));
                // B9B, whose receipt is not in emd_jor_sent, gets Ebarimt_status 32.
                Assert.Equal(32, Local("SELECT Ebarimt_status FROM M_Sale_Ebarimt_Body WHERE Ebarimt_Body_ID = 'B9B'"));
                // The summary line carries the numbers 2 and 1 and ends by naming B9A.
                Assert.Contains(log, line => line.Contains(" 2 ") && line.Contains(" 1 ") && line.EndsWith("Илгээгдсэн = B9A"));
            }
            finally
            {
                Central("DELETE FROM emd_jor_sent WHERE office_org_no = N'RC9A'");
                Local("DELETE FROM M_Sale_Ebarimt_Body WHERE Warehouse_ID = 909");
                Local("DELETE FROM M_Sale_Payments WHERE Warehouse_ID = 909");
            }
        }

        [Fact]
        public void SyncInsuranceStatusesSetsTheCheckedReceiptsInstructionAndSendsTheRest()
        {
            // Two insurance payments link through MasterialPresent to offers and their
            // instructions 9093 and 9094; only RC9C has a central check, with amount 1500.
            Local("INSERT INTO M_Sale_Payments (Ebarimt_ID, Warehouse_ID, ReceiptCode, Pay_Type, Pay_Status, Source_Info, MasterialPresent) VALUES (9093, 909, 'RC9C', 2, 1, 'POS', 9093), (9094, 909, 'RC9D', 2, 1, 'POS', 9094)");
            Local("INSERT INTO M_Sale_Offers (Offer_ID, Instruction_ID) VALUES (9093, 9093), (9094, 9094)");
            Local("INSERT INTO M_Ebarimt_Offer_Instructions (Instruction_ID, ReceiptCode, Ebarimt_dealType_ID) VALUES (9093, 'RC9C', '3'), (9094, 'RC9D', '3')");
            Central("INSERT INTO emd_receipt_check (receipt_code, check_status, ins_amt) VALUES (N'RC9C', N'3', 1500)");
            try
            {
                // Run returns the job's log lines, and this run must write none.
                Assert.Empty(ServicesTests.Run("SyncInsuranceStatuses"));
                // The cell is boxed as a decimal, so the expected value is written as 1500m.
                Assert.Equal(1500m, Local("SELECT Instructed FROM M_Ebarimt_Offer_Instructions WHERE Instruction_ID = 9093"));
                Assert.Equal(DBNull.Value, Local("SELECT Instructed FROM M_Ebarimt_Offer_Instructions WHERE Instruction_ID = 9094"));
            }
            finally
            {
                Central("DELETE FROM emd_receipt_check WHERE receipt_code = N'RC9C'");
                Local("DELETE FROM M_Ebarimt_Offer_Instructions WHERE Instruction_ID IN (9093, 9094)");
                Local("DELETE FROM M_Sale_Offers WHERE Offer_ID IN (9093, 9094)");
                Local("DELETE FROM M_Sale_Payments WHERE Warehouse_ID = 909");
            }
        }

        [Fact]
        public void SyncJorSentStatusesMovesOnToAnOlderReceiptWhenTheNewest20WereCheckedBefore()
        {
            // Twenty bodies, B9N0 to B9N19 with ids 9100 to 9119, already have status 32.
            string checkedRows = string.Join(", ", Enumerable.Range(0, 20).Select(i => "('B9N" + i + "', " + (9100 + i) + ", 909, 1, 32)"));
            Local("INSERT INTO M_Sale_Payments (Ebarimt_ID, Warehouse_ID, ReceiptCode, Pay_Status, Source_Info) VALUES " + string.Join(", ", Enumerable.Range(9100, 20).Select(i => "(" + i + ", 909, 'RC9N', 1, 'POS')")));
            Local("INSERT INTO M_Sale_Ebarimt_Body (Ebarimt_Body_ID, Ebarimt_ID, Warehouse_ID, Ebarimt_dealType_ID, Ebarimt_status) VALUES " + checkedRows);
            // The receipt under test is a day older than the twenty newer ones, so the job has to
            // look past them to reach it.
            Local("INSERT INTO M_Sale_Payments (Ebarimt_ID, Warehouse_ID, ReceiptCode, Pay_Status, Source_Info, Add_Date) VALUES (9120, 909, 'RC9OLD', 1, 'POS', @d)", "@d", DateTime.Now.AddDays(-1));
            Local("INSERT INTO M_Sale_Ebarimt_Body (Ebarimt_Body_ID, Ebarimt_ID, Warehouse_ID, Ebarimt_dealType_ID) VALUES ('B9OLD', 9120, 909, 1)");
            Central("INSERT INTO emd_jor_sent (jor_no, office_org_no) VALUES (N'1', N'RC9OLD')");
            try
            {
                ServicesTests.Run("SyncJorSentStatuses");
                Assert.Equal(true, Local("SELECT Ebarimt_Data_Incomed FROM M_Sale_Ebarimt_Body WHERE Ebarimt_Body_ID = 'B9OLD'"));
            }
            finally
            {
                Central("DELETE FROM emd_jor_sent WHERE office_org_no = N'RC9OLD'");
                Local("DELETE FROM M_Sale_Ebarimt_Body WHERE Warehouse_ID = 909");
                Local("DELETE FROM M_Sale_Payments WHERE Warehouse_ID = 909");
            }
        }

        [Fact]
        public void SyncInsuranceStatusesSetsTheInstructionOfTheReceiptsDealTypeWhateverItsCheckStatus()
        {
            // Deal type 1 and check status 2 differ from the other insurance test, yet the amount
            // 700 must still be set.
            Local("INSERT INTO M_Sale_Payments (Ebarimt_ID, Warehouse_ID, ReceiptCode, Pay_Type, Pay_Status, Source_Info, MasterialPresent) VALUES (9095, 909, 'RC9E', 2, 1, 'POS', 9095)");
            Local("INSERT INTO M_Sale_Offers (Offer_ID, Instruction_ID) VALUES (9095, 9095)");
            Local("INSERT INTO M_Ebarimt_Offer_Instructions (Instruction_ID, ReceiptCode, Ebarimt_dealType_ID) VALUES (9095, 'RC9E', '1')");
            Central("INSERT INTO emd_receipt_check (receipt_code, check_status, ins_amt) VALUES (N'RC9E', N'2', 700)");
            try
            {
                ServicesTests.Run("SyncInsuranceStatuses");
                Assert.Equal(700m, Local("SELECT Instructed FROM M_Ebarimt_Offer_Instructions WHERE Instruction_ID = 9095"));
            }
            finally
            {
                Central("DELETE FROM emd_receipt_check WHERE receipt_code = N'RC9E'");
                Local("DELETE FROM M_Ebarimt_Offer_Instructions WHERE Instruction_ID = 9095");
                Local("DELETE FROM M_Sale_Offers WHERE Offer_ID = 9095");
                Local("DELETE FROM M_Sale_Payments WHERE Warehouse_ID = 909");
            }
        }

        [Fact]
        public void ImportStaffBankAccountsStoresTheVerifiedRowAndSwitchesOffTheEmployeesOtherCentralRows()
        {
            object saveRegno = FormPlugin.com_regno, saveServer = FormPlugin.com_server;
            // The same employee 9909 is posted twice, once per server name, with SWIFT 553 and EMD
            // account numbers that match the bank rows below.
            const string row = "INSERT INTO harvalt.employee_atbank (employee_role_name, last_name, first_name, company_name, company_taxpayer_code, company_address, company_bank_name, company_bank_account_number, company_license_number, company_register, employee_company_work_title, employee_regno, employee_role_id, swift553_regno, swift553_account_number, swift910_regno, swift910_account_number, emd_dan_regno, emd_dan_account_number, employee_id, company_regno, company_server_db, company_server_name)"
                + " VALUES (N'r', N'Bat', N'Dorj', N'c', N't', N'a', N'b', N'n', N'l', N'g', N'w', N'e', 1, N'R553', N'A553', N'', N'', N'REMD', N'AEMD', 9909, N'T9REG', N'local', @s)";
            Central(row, "@s", "OTHER");
            Central(row, "@s", "T9SRV");
            // The bank rows give the IBAN and holder name for each of the two account numbers.
            Central("INSERT INTO qpay_bank_account (account_number, iban, holder_name) VALUES (N'A553', N'IBAN553', N'Holder 553'), (N'AEMD', N'IBANEMD', N'Holder EMD')");
            try
            {
                FormPlugin.com_regno = "T9REG";
                // The register number and server match only the second central row.
                FormPlugin.com_server = "T9SRV";
                Assert.Empty(ServicesTests.Run("ImportStaffBankAccounts"));
                // The local row joins the two IBANs and holder names from the bank rows, the EMD
                // id and the employee id, separated by '|'.
                Assert.Equal("IBAN553|Holder 553|REMD|IBANEMD|Holder EMD|9909", Local("SELECT iban_swift553acc + '|' + used_swift553acc_name + '|' + used_emd_dan_id + '|' + iban_emd_dan + '|' + used_emd_dan_name + '|' + CAST(employee_id AS nvarchar(10)) FROM harvalt.employee_atbank WHERE company_regno = 'T9REG'"));
                // COALESCE is NULL only when all three e-receipt columns were left empty.
                Assert.Equal(DBNull.Value, Local("SELECT COALESCE(used_emd_ebarimt_dan_id, used_emd_ebarimt_dan_name, iban_emd_ebarimt_dan) FROM harvalt.employee_atbank WHERE company_regno = 'T9REG'"));
                // Ordered by server name: the OTHER row is switched off and the T9SRV row stays
                // active.
                Assert.Equal("[[\"OTHER\",false],[\"T9SRV\",true]]", Central("SELECT company_server_name, is_active FROM harvalt.employee_atbank WHERE employee_id = 9909 ORDER BY company_server_name"));
            }
            finally
            {
                FormPlugin.com_regno = saveRegno;
                FormPlugin.com_server = saveServer;
                Central("DELETE FROM harvalt.employee_atbank WHERE employee_id = 9909");
                Central("DELETE FROM qpay_bank_account WHERE account_number IN (N'A553', N'AEMD')");
                // The local row written by the job is removed as well.
                Local("DELETE FROM harvalt.employee_atbank WHERE company_regno = 'T9REG'");
            }
        }
    }
}
