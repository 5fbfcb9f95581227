/*
 * Exercises the panel's dialogs against a real local SQL Server database and a recording web
 * server. The constructor points FormPlugin at StandIns.LocalDb and reuses one open shared
 * connection, which the Sql helper uses for seeding, checking and cleanup. Each test inserts rows
 * under ids or dates of its own, drives the form through controls fetched by field name and button
 * clicks, then deletes those rows in finally. Web answers are scripted per test, and the recorded
 * requests (path and body) are checked afterwards. Many settings are static FormPlugin fields, so
 * tests set them before showing a form and reset some on exit.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using DevExpress.XtraGrid.Views.Grid;
using PluginInterface;
using Xunit;

namespace AdsPanel.Tests
{
    /// <summary>The dialogs' jobs on the local database (the SQL Server stand-in with db/, at StandIns.LocalDb).</summary>
    [Collection("local database")]
    public class DialogJobsTests
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so this runs before each one; the connection
        /// is replaced only when its string differs or it is not open, so tests normally share a
        /// single open connection.
        /// </summary>
        public DialogJobsTests()
        {
            FormPlugin.ConnectionString = StandIns.LocalDb;
            // The Contains check keeps the static NULL list from gaining duplicate entries each
            // time a test starts.
            if (!FormPlugin.NULL.Contains(DBNull.Value)) FormPlugin.NULL.AddRange(new object[] { DBNull.Value, null }); // as the panel's load does
            if (FormPlugin.DBRes.conn?.ConnectionString != FormPlugin.ConnectionString || FormPlugin.DBRes.conn.State != System.Data.ConnectionState.Open)
            {
                FormPlugin.DBRes.conn = new SqlConnection(FormPlugin.ConnectionString);
                FormPlugin.DBRes.conn.Open();
            }
        }

        /// <summary>
        /// Returns the first column of the first row, or null when there is no row; a SQL NULL
        /// comes back as DBNull.Value, which the EMYaam test relies on. For INSERT and DELETE the
        /// result is ignored.
        /// </summary>
        internal static object Sql(string sql)
        {
            using (SqlCommand command = new SqlCommand(sql, FormPlugin.DBRes.conn))
                return command.ExecuteScalar();
        }

        /// <summary>
        /// The overload is chosen from the runtime types of args, so every argument must be
        /// non-null: a null argument throws inside the Select before any lookup.
        /// </summary>
        internal static void Invoke(object form, string handler, params object[] args) =>
            form.GetType().GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic, null, args.Select(a => a.GetType()).ToArray(), null).Invoke(form, args);

        [Fact]
        public void SeePriceListsTheUsersPlanFiltersByShownNameCopiesAndSelects()
        {
            // Plan 9101 gets two rows and plan 9102 one, so with UserID 9101 the grid must list
            // exactly two rows.
            Sql("INSERT INTO see_price_goods (plan_id, reported_code, Barcod, GoodsName, GoodsName_mof, Quantity) VALUES " +
                "(9101, N'R-1', N'111', N'Парацетамол', N'Aspirin', 10), (9101, N'R-2', N'222', N'Аспирин', N'Other', 0), (9102, N'R-3', N'333', N'Аспирин', N'Aspirin', 5)");
            FormPlugin.UserID = 9101;
            try
            {
                using (MessageBoxes boxes = new MessageBoxes())
                using (FSeePrice form = new FSeePrice())
                {
                    form.Show();
                    Ui.Pump();
                    Assert.Equal(2, form.gvGrid.RowCount);
                    // The reported code under "Мэдээлснээр" (BarCod), the barcode under "Бараа код" (Barcod).
                    DataGridView cells = Ui.Field<Control>(form, "gcGrid").Controls.OfType<DataGridView>().Single();
                    // Columns are found by header text rather than position; row 0 must show R-1
                    // as the reported code and 111 as the barcode.
                    Assert.Equal(new object[] { "R-1", "111" }, new[] { "Мэдээлснээр", "Бараа код" }.Select(caption => cells.Rows[0].Cells[cells.Columns.Cast<DataGridViewColumn>().Single(column => column.HeaderText == caption).Index].Value));

                    TextEdit word = Ui.Field<TextEdit>(form, "teWord");
                    // The filter matches the shown name only: in plan 9101 just R-2 has GoodsName
                    // Аспирин, while R-1's GoodsName_mof value does not count, so one row remains
                    // and is focused.
                    word.Text = "Аспирин";
                    Assert.Equal("Аспирин", form.gvGrid.GetFocusedDataRow()["GoodsName"]);
                    Assert.Equal(1, form.gvGrid.RowCount);

                    Ui.Field<Control>(form, "gcGrid").Controls.OfType<DataGridView>().Single().SelectAll();
                    // After selecting everything, Ctrl+C on the view must put the filtered row's
                    // text on the clipboard.
                    Invoke(form, "View_KeyDown", form.gvGrid, new KeyEventArgs(Keys.Control | Keys.C));
                    Assert.Contains("Аспирин", Clipboard.GetText());

                    Ui.Field<SimpleButton>(form, "btnOk").PerformClick();
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                    Ui.Field<SimpleButton>(form, "btnRefuse").PerformClick();
                    Assert.Equal(DialogResult.Cancel, form.DialogResult);

                    word.Text = "none such";
                    // The earlier Refuse click left Cancel, so the result is reset to None; with
                    // no matching row, Ok must leave it None and show the not-selected message.
                    form.DialogResult = DialogResult.None;
                    Ui.Field<SimpleButton>(form, "btnOk").PerformClick();
                    Ui.Pump();
                    Assert.Equal(DialogResult.None, form.DialogResult);
                    Assert.Contains("Сонгоогүй байна !", boxes.Texts);
                }
            }
            finally
            {
                // Cleanup goes by plan id, so it also removes the plan 9102 row that the user
                // never saw.
                Sql("DELETE FROM see_price_goods WHERE plan_id IN (9101, 9102)");
            }
        }

        [Fact]
        public void SeePriceWhoseProcedureFailsSaysSoAndStaysOpen()
        {
            using (MessageBoxes boxes = new MessageBoxes())
            using (FSeePrice form = new FSeePrice { Conn = new SqlConnection("Data Source=127.0.0.1,1;User ID=pos;Password=pos;Connect Timeout=3") }) // the local database does not answer
            {
                form.Show();
                Ui.Pump();
                Assert.Single(boxes.Texts, t => t.StartsWith("EPPA_Sun_Employee_Tree_SeePrice алдаа гарлаа: "));
                Assert.True(form.Visible);
            }
        }

        [Theory]
        [InlineData(Keys.D1, 'ё', '1')]
        [InlineData(Keys.D0, 'э', '0')]
        [InlineData(Keys.A, 'ф', 'ф')]
        public void SeePriceSearchTypesTopRowDigitsWhateverTheLayout(Keys key, char typed, char expected)
        {
            using (FSeePrice form = new FSeePrice())
            {
                KeyPressEventArgs press = new KeyPressEventArgs(typed);
                // KeyDown runs before KeyPress, as in a real key stroke: D1 typed as ё must become
                // 1, D0 typed as э must become 0, and a letter key such as A passes its typed char
                // through unchanged.
                Invoke(form, "teWord_KeyDown", form, new KeyEventArgs(key));
                Invoke(form, "teWord_KeyPress", form, press);
                Assert.Equal(expected, press.KeyChar);
            }
        }

        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void EMYaamReportSendsTheDaysRowsKeepsTheSendAndResendsTheChosenRow(bool serviceTakesIt)
        {
            // Partner 7 has two rows on 2001-02-03 and partner 8 has one; the first request must
            // carry only partner 7's A1 and A2.
            Sql("INSERT INTO EMYaam_balance_rows (partner_id, balance_date, barcode, quantity, unit_price) VALUES " +
                "(7, '2001-02-03', N'A1', 2, 10), (7, '2001-02-03', N'A2', 3, 20), (8, '2001-02-03', N'B1', 4, 30)");
            // A success answer with row_total 2 is compared with a body that cannot be parsed as
            // JSON, to cover both outcomes.
            string answer = serviceTakesIt ? "{\"success\":true,\"data\":{\"id\":1,\"row_total\":2}}" : "not json";
            try
            {
                using (RecordingServer server = new RecordingServer((path, body) => answer))
                using (MessageBoxes boxes = new MessageBoxes())
                using (FSendDataToEMYaam form = new FSendDataToEMYaam())
                {
                    // The submit URL is set only after the server exists, since its Url is needed
                    // to build the address.
                    FormPlugin.DefaultSettings.EMYaam_SubmitURL = server.Url + "xes/data_balance/submit";
                    form.Show();
                    Ui.Pump();
                    Ui.Field<DateEdit>(form, "deDate").EditValue = new DateTime(2001, 2, 3);
                    Ui.Field<DateEdit>(form, "deDate2").EditValue = new DateTime(2001, 2, 1);
                    Ui.Field<SimpleButton>(form, "simpleButtonReport").PerformClick();
                    Ui.Field<SimpleButton>(form, "simpleButton3").PerformClick();
                    Ui.Pump();

                    // When the service accepts the send, a second request is recorded; with the
                    // unparsable answer only the first one is.
                    Assert.Equal(serviceTakesIt ? 2 : 1, server.Requests.Count);
                    Newtonsoft.Json.Linq.JObject sent = Newtonsoft.Json.Linq.JObject.Parse(server.Requests[0].Value);
                    // The key is the partner id, a dash and the date as yyyyMMdd: partner 7 on
                    // 2001-02-03 gives 7-20010203.
                    Assert.Equal("7-20010203", (string)sent["idempotency_key"]);
                    Assert.Equal(new[] { "A1", "A2" }, sent["rows"].Select(r => (string)r["barcode"]).OrderBy(b => b));
                    // A log row must exist in both cases: on success SuccededRowCount holds the
                    // returned row_total 2, otherwise it is NULL; a missing row would make Sql
                    // return null and fail the check.
                    Assert.Equal(serviceTakesIt ? (object)2 : DBNull.Value, Sql("SELECT SuccededRowCount FROM EMYaam_send_log WHERE idempotency_key = '7-20010203'"));
                    Assert.Equal(serviceTakesIt, boxes.Texts.Contains("Нэмэлт үйлдлүүд амжилттай дууслаа."));
                    // The send list must show one logged send after a successful send and stay
                    // empty otherwise.
                    Assert.Equal(serviceTakesIt ? 1 : 0, Ui.Field<GridView>(form, "gridView").RowCount);
                }
            }
            finally
            {
                // Both tables are cleaned by the test date, which also removes the log row that
                // the send wrote.
                Sql("DELETE FROM EMYaam_balance_rows WHERE balance_date = '2001-02-03'; DELETE FROM EMYaam_send_log WHERE balance_date = '2001-02-03'");
            }
        }

        [Fact]
        public void EMYaamListReloadsOnTheGridsThreadAndShowsTheNewRow()
        {
            using (FSendDataToEMYaam form = new FSendDataToEMYaam())
            {
                form.Show();
                Ui.Pump();
                System.Data.DataTable list = (System.Data.DataTable)Ui.Field<DevExpress.XtraGrid.GridControl>(form, "gridControl").DataSource;
                int thread = -1;
                // RowChanged records the thread that changes the grid's table, so the reload must
                // fill the rows on the test's own thread.
                list.RowChanged += (s, e) => thread = System.Threading.Thread.CurrentThread.ManagedThreadId;
                Sql("INSERT INTO EMYaam_send_log (balance_date, idempotency_key) VALUES (GETDATE(), N'reload-1')");
                try
                {
                    Ui.Field<SimpleButton>(form, "simpleButton2").PerformClick();
                    Assert.Equal(System.Threading.Thread.CurrentThread.ManagedThreadId, thread);
                    // The reloaded table must contain the inserted log row under its key column,
                    // and the view must show every row of the table.
                    Assert.Contains(list.Rows.Cast<System.Data.DataRow>(), r => "reload-1".Equals(r["key"]));
                    Assert.Equal(list.Rows.Count, Ui.Field<GridView>(form, "gridView").RowCount);
                }
                finally
                {
                    Sql("DELETE FROM EMYaam_send_log WHERE idempotency_key = N'reload-1'");
                }
            }
        }

        [Fact]
        public void EMYaamSendFromSaleTickIsSaved()
        {
            using (FSendDataToEMYaam form = new FSendDataToEMYaam())
            {
                form.Show();
                Ui.Pump();
                CheckEdit tick = Ui.Field<CheckEdit>(form, "checkEdit1");
                bool before = tick.Checked;
                // Toggling the check box must save the new value to SalePanelSetups at once; Sql
                // reads the first row only. The old value is restored afterwards.
                tick.Checked = !before;
                Assert.Equal(!before, Convert.ToBoolean(Sql("SELECT SendDataToEmdFromSale FROM SalePanelSetups")));
                tick.Checked = before;
            }
        }

        /// <summary>
        /// Three cases: no district chosen, a seven-digit register that is rejected with the
        /// account message, and a valid save.
        /// </summary>
        [Theory]
        [InlineData("", "", "Харилцагчийн сум/дүүрэг сонгоогүй")]
        [InlineData("T201", "1234567", "Дансны дугаар оруулаагүй байна.")]
        [InlineData("T201", "", null)]
        public void ContactLoadsChoosesDistrictsChecksAndSavesToTheProcedureAndCentral(string district, string register, string message)
        {
            // Province T2 has two districts, T201 and T202, and warehouse 9201 starts in T1/T101
            // with a register, phone and address that the form must load.
            Sql("INSERT INTO fd_aimag (aimag_id, name) VALUES (N'T1', N'A1'), (N'T2', N'A2'); " +
                "INSERT INTO fd_sum_duureg (duureg_id, aimag_id, name) VALUES (N'T101', N'T1', N'D1'), (N'T201', N'T2', N'D2'), (N'T202', N'T2', N'D3'); " +
                "INSERT INTO stock_warehouse (_id, wh_register, aimag_id, duureg_id, sale_tel, sale_addr) VALUES (9201, N'50123456', N'T1', N'T101', N'99112233', N'Old street 1')");
            FormPlugin.DefaultSettings.active_warehouse_id = 9201;
            FormPlugin.DefaultSettings.suulgats_id = 5;
            FormPlugin.orion_token = "token";
            FormPlugin.LastErrorMessage = string.Empty;
            try
            {
                // Every request gets the same answer, [[1]].
                using (RecordingServer server = new RecordingServer((path, body) => "[[1]]"))
                using (MessageBoxes boxes = new MessageBoxes())
                using (FOA_SetContact form = new FOA_SetContact { Conn = FormPlugin.DBRes.conn })
                {
                    FormPlugin.WebApiUrl = server.Url;
                    form.Show();
                    Ui.Pump();
                    LookUpEdit province = Ui.Field<LookUpEdit>(form, "lu_aimag"), districts = Ui.Field<LookUpEdit>(form, "lu_duureg");
                    Assert.Equal(new object[] { "50123456", "T1", "T101", "99112233", "Old street 1" },
                        new[] { Ui.Field<TextEdit>(form, "tb_dans").EditValue, province.EditValue, districts.EditValue, Ui.Field<TextEdit>(form, "tb_salesPhone").EditValue, Ui.Field<MemoEdit>(form, "tb_hayag").EditValue });

                    // Changing the province must reload the district list to T2's two districts,
                    // and the district box must then be yellow.
                    province.EditValue = "T2";
                    Assert.Equal(2, ((System.Data.DataTable)districts.Properties.DataSource).Rows.Count);
                    Assert.Equal(System.Drawing.Color.Yellow, districts.Properties.Appearance.BackColor);
                    // An empty parameter leaves that control as it is, so in the no-district case
                    // the district stays empty and the register keeps the loaded value.
                    if (district != "") districts.EditValue = district;
                    if (register != "") Ui.Field<TextEdit>(form, "tb_dans").EditValue = register;
                    Ui.Field<SimpleButton>(form, "SaveButton").PerformClick();

                    if (message != null)
                    {
                        Assert.Contains(message, FormPlugin.LastErrorMessage);
                        // A failed check must leave the database untouched, so the province is
                        // still T1.
                        Assert.Equal("T1", Sql("SELECT aimag_id FROM stock_warehouse WHERE _id = 9201"));
                        return;
                    }
                    Assert.Equal(DialogResult.OK, form.DialogResult);
                    Assert.Equal("T2/T201", Sql("SELECT aimag_id + N'/' + duureg_id FROM stock_warehouse WHERE _id = 9201"));
                    // A successful save must update the warehouse row and post the update to the
                    // central page with the new district T201.
                    Assert.Contains(server.Requests, r => r.Key == "ws/ws_local_warehouse_id.php" && r.Value.Contains("suulgachMedeelel_update_master") && r.Value.Contains("T201"));
                }
            }
            finally
            {
                // The token and suulgats_id are reset in finally because they are static and would
                // otherwise leak into later tests.
                FormPlugin.orion_token = string.Empty;
                FormPlugin.DefaultSettings.suulgats_id = -1;
                Sql("DELETE FROM stock_warehouse WHERE _id = 9201; DELETE FROM fd_sum_duureg WHERE aimag_id IN (N'T1', N'T2'); DELETE FROM fd_aimag WHERE aimag_id IN (N'T1', N'T2')");
            }
        }

        [Fact]
        public void ContactOpensItsPageFromTheFormsThread()
        {
            Sql("INSERT INTO stock_warehouse (_id, wh_register) VALUES (9202, N'50123456')");
            FormPlugin.DefaultSettings.active_warehouse_id = 9202;
            bool check = Control.CheckForIllegalCrossThreadCalls;
            string saveUrl = FormPlugin.WebApiUrl;
            // With this on, touching a control from a worker thread throws; the old value is
            // restored in finally.
            Control.CheckForIllegalCrossThreadCalls = true; // a control touched from another thread throws, as the browser's does on Windows
            try
            {
                using (RecordingServer server = new RecordingServer((path, body) => "<html></html>"))
                {
                    FormPlugin.WebApiUrl = server.Url;
                    using (FOA_SetContact form = new FOA_SetContact { Conn = FormPlugin.DBRes.conn })
                    {
                        Exception error = null;
                        bool done = false;
                        // The handler is attached before Show, so a worker that finishes quickly
                        // cannot complete unobserved.
                        Ui.Field<System.ComponentModel.BackgroundWorker>(form, "pageWorker").RunWorkerCompleted += (s, e) => { error = e.Error; done = true; };
                        form.Show();
                        for (int i = 0; i < 100 && !done; i++) Ui.Pump(1);
                        Assert.True(done);
                        Assert.Null(error);
                        Assert.True(Ui.Field<WebBrowser>(form, "webBrowser1").Visible);
                    }
                }
            }
            finally
            {
                Control.CheckForIllegalCrossThreadCalls = check;
                FormPlugin.WebApiUrl = saveUrl;
                Sql("DELETE FROM stock_warehouse WHERE _id = 9202");
            }
        }

        [Fact]
        public void SurveyAsksForAnAnswerSendsAllSixStaysOpenWhenRefusedAndClosesWithOkWhenSentAgain()
        {
            int calls = 0;
            // The first send is refused with the message busy; every later send succeeds.
            using (RecordingServer server = new RecordingServer((path, body) => ++calls == 1 ? "{\"is_succeeded\":false,\"msg\":\"busy\"}" : "{\"is_succeeded\":true}"))
            using (MessageBoxes boxes = new MessageBoxes())
            using (SurveyReportForm form = new SurveyReportForm { SurveyId = 3 })
            {
                FormPlugin.WebApiUrl = server.Url;
                form.Show();
                SimpleButton send = Ui.Field<SimpleButton>(form, "simpleButton_Apply");
                // With no choice ticked, the first click must only show the ask-for-an-answer
                // message and send nothing.
                send.PerformClick();
                Ui.Pump();
                Assert.Equal(new[] { "Хариултаа сонгоно уу." }, boxes.Texts);

                Ui.Field<CheckEdit>(form, "checkEdit_Choice_6").Checked = true;
                send.PerformClick();
                // Pumps until the refusal message appears; the button must then be enabled again
                // and the form must stay open.
                for (int i = 0; i < 100 && !boxes.Texts.Contains("busy"); i++) Ui.Pump(1);
                Ui.Pump();
                Assert.True(send.Enabled);
                Assert.Equal(DialogResult.None, form.DialogResult);

                send.PerformClick();
                for (int i = 0; i < 100 && form.DialogResult == DialogResult.None; i++) Ui.Pump(1);
                Assert.Equal(DialogResult.OK, form.DialogResult);
                // Requests[1] is the second, accepted send; its body must list choice_6 as a true
                // Boolean input, and it must go to the ad list path.
                Assert.Contains("{\"name\":\"choice_6\",\"type\":\"System.Boolean\",\"size\":0,\"direction\":\"in\",\"value\":true}", server.Requests[1].Value);
                Assert.Equal("Exclusive/Ad/PanelAdsFillList", server.Requests[1].Key);
            }
        }

        [Fact]
        public void SurveyClosedWithNoAnswerAsksForOneAndStaysOpen()
        {
            using (MessageBoxes boxes = new MessageBoxes())
            using (SurveyReportForm form = new SurveyReportForm { SurveyId = 3 })
            {
                form.Show();
                // Closing with no answer is refused: a message asks for one and the form stays
                // visible.
                form.Close();
                Ui.Pump();
                Assert.Equal(new[] { "Хаахаас өмнө дор хаяж нэг хариулт сонгоно уу." }, boxes.Texts);
                Assert.True(form.Visible);
            }
        }

        [Fact]
        public void SurveyWhoseSendThrowsStaysOpenAndSaysWhy()
        {
            // With a null connection the send throws; the button must come back enabled, the form
            // must stay open, and exactly one message is shown.
            using (MessageBoxes boxes = new MessageBoxes())
            using (SurveyReportForm form = new SurveyReportForm { SurveyId = 3, Conn = null }) // no local connection: the send throws
            {
                form.Show();
                Ui.Field<CheckEdit>(form, "checkEdit_Choice_1").Checked = true;
                SimpleButton send = Ui.Field<SimpleButton>(form, "simpleButton_Apply");
                send.PerformClick();
                for (int i = 0; i < 100 && !send.Enabled; i++) Ui.Pump(1);
                Ui.Pump();
                Assert.True(send.Enabled);
                Assert.Equal(DialogResult.None, form.DialogResult);
                Assert.Single(boxes.Texts);
            }
        }

        [Theory]
        [InlineData("1234", "Yellow", "-1312338485")]
        [InlineData("12345678", "White", "-1312341545")]
        public void EmBainuuMarksAndChecksTheTypedTaxNumber(string tin, string colour, string firstMessage)
        {
            using (MessageBoxes boxes = new MessageBoxes())
            using (FOA_SetEmBainuu form = new FOA_SetEmBainuu())
            {
                TextEdit box = Ui.Field<TextEdit>(form, "CompanyTIN_TextEdit");
                box.Text = tin;
                Assert.Equal(colour, box.Properties.Appearance.BackColor.Name);
                Ui.Click(Ui.Field<SimpleButton>(form, "SaveButton"));
                Assert.StartsWith(firstMessage, FormPlugin.LastErrorMessage);
            }
        }

        [Theory]
        [InlineData("yesBtn", true)]
        [InlineData("noBtn", false)]
        public void EmBainuuDeleteAsksFirstAndStopsAtItsHiddenStatement(string answer, bool deletes)
        {
            using (Timer asker = new Timer { Interval = 50 })
            using (MessageBoxes boxes = new MessageBoxes())
            using (FOA_SetEmBainuu form = new FOA_SetEmBainuu { Conn = FormPlugin.DBRes.conn })
            {
                // The timer checks every 50 ms for the open confirmation form and clicks the
                // chosen button, since the confirmation blocks the delete click until it is
                // answered.
                asker.Tick += (s, e) => Application.OpenForms.OfType<FOA_SetEmBainuu_Ask>().ToList().ForEach(ask => Ui.Field<SimpleButton>(ask, answer).PerformClick());
                asker.Start();
                Ui.Click(Ui.Field<SimpleButton>(form, "DeleteWarehouseButton"));
                Ui.Pump();
                // A message starting with this number must appear only when the deletion was
                // confirmed with yes.
                Assert.Equal(deletes, boxes.Texts.Any(t => t.StartsWith("-1312337077")));
            }
        }
    }
}
