/*
 * Shows a log of data-balance sends for a date range in a grid, and sends a day's balance rows to
 * a remote JSON service. Loading goes through FillData, which runs DoFillData under ShowLoading
 * and then binds the result table in DoFinishFillData. A send works in three steps. First a stored
 * procedure runs for the chosen date. Then SendChosenLogData reads the log and its rows, wraps
 * them in a DataBalanceRequest and posts it through SendData_ForEMYaam. On success the log row
 * records the send time and the accepted row count.
 */
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using PluginInterface;
using System;
using System.Data;
using System.Data.SqlClient;
using System.ComponentModel;
using System.Windows.Forms;
using System.Linq;
using DevExpress.XtraGrid.Views.Grid;
using System.Drawing;
using DevExpress.XtraGrid.Columns;
using System.Collections.Generic;
using System.Net.Http;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace AdsPanel
{
	/// <summary>
	/// Plugin form whose handlers all share one DataSet; its tables are addressed by the name
	/// strings below.
	/// </summary>
	public class FSendDataToEMYaam : FormPlugin
	{
		/// <summary>
		/// Holds the setup table read on Shown and the log list under MainTableName; each FillData
		/// refills the same table name.
		/// </summary>
		private DataSet dsMain = new DataSet();
		private string MainTableName = "MainTable";
		private string EmdSendFromSaleLogTableName = "EmdSendFromSaleLogTable";
		/// <summary>
		/// Stays true until the Shown handler has set checkEdit1 from the database, so
		/// checkEdit1_CheckedChanged skips the write that this initial assignment triggers.
		/// </summary>
		private bool isLoading = true;

		public FSendDataToEMYaam()
		{
			InitializeComponent();
			simpleButtonReport.Image = (Image)_static.Resource_LIB_and_ETC.GetObject("X_I_client_search_4_32x32");
			simpleButton2.Image = (Image)_static.Resource_LIB_and_ETC.GetObject("D_B_M_log_32x32");
			cMenu.Image = (Image)_static.Resource_LIB_and_ETC.GetObject("X_I_client_search_4_32x32");
		}

		/// <summary>
		/// Static, so shared by every instance of the form; -1 means there is no row to refocus
		/// after a refresh.
		/// </summary>
		static int GlobalForSetFocusedRowHandle = -1;

		static int PartnerID = 7;

		/// <summary>
		/// Created on the first send and reused by every later send across all instances, so its
		/// headers and timeout are set only once.
		/// </summary>
		static HttpClient gHttpClient = null;

		/// <summary>
		/// Builds tab-separated text from the display text of the selected cells, one line per
		/// selected row joined by CRLF. This matches the cell-select mode set on gridView. Example:
		/// a row with cells A and B and a row with cell C give "A\tB\r\nC".
		/// </summary>
		private string GetSelectedCellsText(GridView view)
		{
			string col_sep = "	";
			string row_sep = "\r\n";
			string res = string.Empty;
			for (int i = 0; i < view.SelectedRowsCount; i++)
			{
				int selectedRow_RowHandle = view.GetSelectedRows()[i];
				string row_s = string.Empty;
				foreach (GridColumn col in view.GetSelectedCells(selectedRow_RowHandle))
				{
					row_s = row_s + (row_s != string.Empty ? col_sep : string.Empty) + view.GetRowCellDisplayText(selectedRow_RowHandle, col);
				}
				res = res + (res != string.Empty ? row_sep : string.Empty) + row_s;
			}
			return res;
		}

		/// <summary>
		/// Selected cells are painted blue on white first and the method returns, so selection wins
		/// over any other colour. Otherwise a non-null, non-zero Amount cell gets a light green
		/// background.
		/// </summary>
		private void view_RowCellStyle(object sender, RowCellStyleEventArgs e)
		{
			GridView view = sender as GridView;
			if (view.IsCellSelected(e.RowHandle, e.Column))
			{
				e.Appearance.BackColor = Color.Blue;
				e.Appearance.ForeColor = Color.White;
				return;
			}
			// Negative handles, such as the auto filter row, carry no data row to read.
			if (e.RowHandle < 0) return;
			if (e.Column.FieldName == "Amount")
			{
				if (!NULL.Contains(view.GetRowCellValue(e.RowHandle, "Amount")) &&
				    Convert.ToDecimal(view.GetRowCellValue(e.RowHandle, "Amount")) != 0)
				{
					e.Appearance.BackColor = Color.FromArgb(192, 255, 192);
				}
			}
		}

		/// <summary>
		/// Ctrl+C or Ctrl+Insert copies the selected cells as text. While a cell editor is open,
		/// the key is left to the editor; setting Handled keeps the grid from running its own copy.
		/// </summary>
		private void gridView_KeyDown(object sender, KeyEventArgs e)
		{
			GridView view = sender as GridView;
			if (e.Control)
			{
				if (e.KeyCode == Keys.C || e.KeyCode == Keys.Insert)
				{
					if (!view.IsEditing)
					{
						Clipboard.SetDataObject(this.GetSelectedCellsText(view));
						e.Handled = true;
					}
				}
			}
		}

		/// <summary>
		/// Grid handlers are hooked here. The single send date defaults to yesterday before 21:00
		/// and to today from 21:00 on. Example: at 20:59 deDate shows the previous day, at 21:00
		/// the current one.
		/// </summary>
		private void FSendDataToEMYaam_Load(object sender, EventArgs e)
		{
			gridView.KeyDown += new System.Windows.Forms.KeyEventHandler(this.gridView_KeyDown);
			gridView.RowCellStyle += new RowCellStyleEventHandler(view_RowCellStyle);

			if (DateTime.Now.Hour < 21)
			{
				deDate.EditValue = DateTime.Now.AddDays(-1);
			}
			else
			{
				deDate.EditValue = DateTime.Now;
			}
			// deDate2 is the range start and deDate1 the end, as DoFillData passes them as @date1
			// and @date2; the default range is the last three months.
			deDate2.EditValue = DateTime.Now.AddMonths(-3);
			deDate1.EditValue = DateTime.Now;
		}

		/// <summary>
		/// Rows[0] requires SalePanelSetups to hold at least one row. isLoading is cleared only
		/// after the checkbox is set and the list is loaded, so the initial check doesn't write
		/// back.
		/// </summary>
		private void FSendDataToEMYaam_Shown(object sender, EventArgs e)
		{
			DBRes.Fill(dsMain, "select top 1 * from SalePanelSetups", "SalePanelSetups");
			if (!NULL.Contains(dsMain.Tables["SalePanelSetups"].Rows[0]["SendDataToEmdFromSale"]))
			{
				checkEdit1.Checked = Convert.ToBoolean(dsMain.Tables["SalePanelSetups"].Rows[0]["SendDataToEmdFromSale"]);
			}
			FillData();
			isLoading = false;
		}

		/// <summary>
		/// ShowLoading runs DoFillData as the process and DoFinishFillData only when it succeeds,
		/// so the grid is rebound after the fill.
		/// </summary>
		private void FillData()
		{
			ShowLoading(new FLoadingForm.TheProcess(DoFillData), new FLoadingForm.TheActionIfSucceed(DoFinishFillData));
		}

		/// <summary>
		/// Event-handler overload that only calls FillData, so a refresh can be wired to a Click
		/// event.
		/// </summary>
		private void DoFillData(object sender, EventArgs e)
		{
			FillData();
		}

		private void DoFillData()
		{
			DBRes.AddParam(new SqlParameter("@date1", SqlDbType.DateTime)).Value = deDate2.EditValue;
			DBRes.AddParam(new SqlParameter("@date2", SqlDbType.DateTime)).Value = deDate1.EditValue;
			DBRes.Fill(dsMain, "usp_s02_load_send_data_log_list_EMYaam", MainTableName);
		}

		private void DoFinishFillData()
		{
			// Binding to the refilled table lets the grid show the fresh rows.
			gridControl.DataSource = dsMain.Tables[MainTableName];
		}

		/// <summary>
		/// Sends for the date in deDate. It runs the data load first and stops if that fails, then
		/// sends with log_id -1, so the procedure finds the log by date alone. Any message, error
		/// or not, is shown before the success check.
		/// </summary>
		private void simpleButtonReport_Click(object sender, EventArgs e)
		{
			GlobalForSetFocusedRowHandle = -1;

			if (!LoadDataAndCreateLog(deDate.DateTime, this.Conn)) return;

			Common_Output log = SendChosenLogData(-1, deDate.DateTime, this.Conn);
			if (log.msg != String.Empty)
			{
				SetOrShowErrMsg(log.msg);
			}
			if (!log.is_succeeded) return;
			
			SetOrShowErrMsg("Нэмэлт үйлдлүүд амжилттай дууслаа.");

			FillData();
			if (GlobalForSetFocusedRowHandle > -1)
			{
				SetFocusNewRow_OnGrid(gridView, dsMain.Tables[MainTableName], GlobalForSetFocusedRowHandle, "RowID");
			}
		}

		/// <summary>
		/// Runs usp_s01_load_data_EMYaam with PartnerID and the date on the given connection, and
		/// returns false when DBRes.Fill reports failure.
		/// </summary>
		public static bool LoadDataAndCreateLog(DateTime date, SqlConnection _conn)
		{
			DataSet ds = new DataSet();
			string TableName = "TableName";
			DBRes.AddParam(new SqlParameter("@partner_id", SqlDbType.Int)).Value = PartnerID;
			DBRes.AddParam(new SqlParameter("@date", SqlDbType.DateTime)).Value = date;

			if (!DBRes.Fill(ds, "usp_s01_load_data_EMYaam", TableName, CommandType.StoredProcedure, false, _conn, null)) return false;
			
			bool HasError = false;
			ShowLoading(delegate
			{
			});
			return !HasError;
		}

		/// <summary>
		/// Loads one log and its rows through usp_s07_load_send_data_log_EMYaam, posts them, and on
		/// success updates that log row. The returned msg is empty only when every step succeeded.
		/// Static, so callers can pass their own connection.
		/// </summary>
		public static Common_Output SendChosenLogData(int log_id, DateTime date, SqlConnection _conn)
		{
			DataSet ds = new DataSet();
			string TableName = "TableName";

			Common_Output res = new Common_Output();
			res.is_succeeded = true;
			res.msg = string.Empty;

			// A positive log_id selects that log; zero or a negative value goes as DBNull, so the
			// procedure works from @date alone.
			if (log_id > 0)
			{
				DBRes.AddParam(new SqlParameter("@log_id", SqlDbType.Int)).Value = log_id;
			}
			else
			{
				DBRes.AddParam(new SqlParameter("@log_id", SqlDbType.Int)).Value = DBNull.Value;
			}
			DBRes.AddParam(new SqlParameter("@date", SqlDbType.DateTime)).Value = date;
			if (!DBRes.Fill(ds, "usp_s07_load_send_data_log_EMYaam", TableName))
			{
				res.is_succeeded = false;
				res.msg = "usp_s07_load_send_data_log_EMYaam SP-ын ажиллагаа алдаатай.";
				return res;
			}

			// An empty result means there is nothing to send, and it is reported as a failure.
			if (ds.Tables[TableName].Rows.Count == 0)
			{
				res.is_succeeded = false;
				res.msg = "usp_s07_load_send_data_log -ын буцаах өгөгдөл байхгүй.";
				return res;
			}
			
			ShowLoading(delegate
			{
				// The first row supplies the date and key for the whole request. Every row of the
				// table is serialized to JSON and read back as DataBalanceRow, which matches
				// columns by name and ignores extra columns such as RowID.
				DataRow log = ds.Tables[TableName].Rows[0];
				DataBalanceRequest input = new DataBalanceRequest();
				// Formatted as yyyy-MM-dd, with no time part.
				input.balance_date = Convert.ToDateTime(log["date"]).ToString("yyyy-MM-dd");
				input.idempotency_key = log["key"].ToString();
				input.rows = JsonConvert.DeserializeObject<List<DataBalanceRow>>(JsonConvert.SerializeObject(ds.Tables[TableName]));
				// res is replaced by the send result, so a failure message from SendData_ForEMYaam
				// reaches the caller unchanged.
				res = SendData_ForEMYaam(input);
				if (!res.is_succeeded) return;

				// The send is kept in its log row: when, and how many rows the service took.
				DBRes.AddParam(new SqlParameter("@RowID", SqlDbType.Int)).Value = log["RowID"];
				// The cast relies on res.data holding the DataBalanceResponse that
				// SendData_ForEMYaam sets on success.
				DBRes.AddParam(new SqlParameter("@SuccededRowCount", SqlDbType.Int)).Value = ((DataBalanceResponse)res.data).data.row_total;
				DBRes.Fill(ds, "UPDATE EMYaam_send_log SET SendDate = GETDATE(), SuccededRowCount = @SuccededRowCount WHERE RowID = @RowID", "Sent", CommandType.Text, true, _conn, null);
			});
			return res;
		}

		/// <summary>
		/// Posts the request as UTF-8 JSON to the URL in DefaultSettings with an Authorization
		/// header, and waits for the result synchronously. A non-success status becomes a failure
		/// whose msg holds the numeric code, the response text and any body. Transport or parse
		/// exceptions become failures carrying the exception message. On success res.data holds the
		/// parsed reply.
		/// </summary>
		static Common_Output SendData_ForEMYaam(DataBalanceRequest input)
		{
			Common_Output res = new Common_Output();
			res.is_succeeded = true;
			res.msg = string.Empty;

			if (gHttpClient == null)
			{
				gHttpClient = new HttpClient();
				gHttpClient.DefaultRequestHeaders.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue
				{
					NoCache = true
				};
				gHttpClient.Timeout = TimeSpan.FromMinutes(5000);
			}
			string Output_HttpData = string.Empty;
			try
			{
				using (var request = new HttpRequestMessage(HttpMethod.Post, FormPlugin.DefaultSettings.EMYaam_SubmitURL))
				{
					request.Headers.Add("Authorization", "Basic <credentials>");
					request.Content = new StringContent(Newtonsoft.Json.JsonConvert.SerializeObject(input), Encoding.UTF8, "application/json");

					// ServicePointManager.SecurityProtocol is process-wide, so this choice of TLS
					// 1.2 also applies to other connections in the program.
					ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
					var response = gHttpClient.SendAsync(request).Result;

					// The body is read before the status check so it can go into the error text.
					Output_HttpData = response.Content.ReadAsStringAsync().Result;
					if (!response.IsSuccessStatusCode)
					{
						res.is_succeeded = false;
						// Example: a 400 reply with body X gives "400 | " plus the response text,
						// a blank line, then X; an empty body gives only the first part.
						if (Output_HttpData.Trim() != string.Empty)
						{
							Output_HttpData = (int)response.StatusCode + " | " + response.ToString() + Environment.NewLine + Environment.NewLine + Output_HttpData; 
						}
						else 
						{
							Output_HttpData = (int)response.StatusCode + " | " + response.ToString();
						}
						res.msg = Output_HttpData;
						return res;
					}
				}
			} 
			catch (Exception ex)
			{
				res.is_succeeded = false;
				res.msg = "Яамны системээс жагсаалт илгээгээд, ҮР хэлбэрт оруулж чадаагүй. Холбогдох алдаа: " + ex.Message;
				return res;
			}

			try
			{
				// A body that parses but lacks fields leaves them at their defaults; only invalid
				// JSON lands in the catch.
				res.data = JsonConvert.DeserializeObject<DataBalanceResponse>(Output_HttpData);
			}
			catch (Exception ex)
			{
				res.is_succeeded = false;
				res.msg = "Яамны системээс жагсаалт илгээгээд, ҮР хэлбэрт оруулж чадаагүй. Холбогдох алдаа: " + ex.Message;
				return res;
			}
			return res;
		}

		/// <summary>
		/// Resends the focused log by its RowID and date. A missing focused row or a non-numeric
		/// RowID throws inside the try and becomes -1, so any ID below 1 does nothing.
		/// </summary>
		private void buttonAnSend_Click(object sender, EventArgs e)
		{
			int ID = -1;
			try
			{
				ID = Convert.ToInt32(gridView.GetFocusedDataRow()["RowID"]);
			}
			catch
			{
				ID = -1;
			}
			if (ID < 1) return;

			DataRow curr = gridView.GetFocusedDataRow();

			Common_Output log = SendChosenLogData(ID, Convert.ToDateTime(curr[colDate.FieldName]), this.Conn);
			if (log.msg != String.Empty)
			{
				SetOrShowErrMsg(log.msg);
			}
			if (!log.is_succeeded) return;

			SetOrShowErrMsg("Нэмэлт үйлдлүүд амжилттай дууслаа.");

			FillData();
		}

		private void cMenu_Click(object sender, EventArgs e)
		{
			// The context menu shares the resend path; sender and arguments are not used by it.
			buttonAnSend_Click(null, null);
		}

		/// <summary>
		/// Writes the checkbox state through usp_w_update_SalePanelSetups_IsSendData on the form's
		/// connection. On failure a message box is shown, and the checkbox keeps the user's choice.
		/// </summary>
		private void checkEdit1_CheckedChanged(object sender, EventArgs e)
		{
			if (isLoading) return;

			SqlCommand comm = new SqlCommand("usp_w_update_SalePanelSetups_IsSendData", this.Conn);
			comm.CommandType = CommandType.StoredProcedure;
			comm.Parameters.Add("IsSendData", SqlDbType.Bit).Value = checkEdit1.Checked;
			try
			{
				comm.ExecuteNonQuery();
			}
			catch (Exception ex)
			{
				MessageBox.Show(this, @"Алдаа: SalePanelSetups.IsSendData багана өөрчлөхөд асуудал гарлаа. Энэ MHG-д энэ баганатай эсэхийг шалгаарай." + ex.Message);
			}
		}

		private void gridView_MouseDoubleClick(object sender, MouseEventArgs e)
        {
			// _MouseCheck decides whether the double-click counts before the details of the
			// focused row open.
			if (!PluginInterface._static._MouseCheck(e, gridView)) return;

			simpleButton1_Click(null, null);
		}

		/// <summary>
		/// Opens FSendDataToEMYaamRows modally for the focused log, prefilled from the row through
		/// each column's FieldName. The list is reloaded only when the dialog reports IsDBChanged.
		/// The dialog is disposed afterwards, since ShowDialog doesn't dispose a form.
		/// </summary>
		private void simpleButton1_Click(object sender, EventArgs e)
		{
			int ID = -1;
			try
			{
				ID = Convert.ToInt32(gridView.GetFocusedDataRow()["RowID"]);
			}
			catch
			{
				ID = -1;
			}
			if (ID < 1) return;

			DataRow curr = gridView.GetFocusedDataRow();

			FSendDataToEMYaamRows fSendDataToEMYaamRows = new FSendDataToEMYaamRows();
			fSendDataToEMYaamRows.Conn = this.Conn;
			fSendDataToEMYaamRows.send_id = ID;
			fSendDataToEMYaamRows.deDate.EditValue = curr[colDate.FieldName];
			fSendDataToEMYaamRows.deSendDate.EditValue = curr[colpSendDate.FieldName];
			fSendDataToEMYaamRows.tbKey.EditValue = curr[colpKey.FieldName];
			fSendDataToEMYaamRows.tbRowCountSent.EditValue = curr[colpRowCountSent.FieldName];
			fSendDataToEMYaamRows.tbSuccededRowCount.EditValue = curr[colpSuccededRowCount.FieldName];

			fSendDataToEMYaamRows.ShowDialog();
			if (fSendDataToEMYaamRows.IsDBChanged)
			{
				FillData();
			}
			fSendDataToEMYaamRows.Dispose();
		}

		private void cMenuDetailView_Click(object sender, EventArgs e)
		{
			simpleButton1_Click(null, null);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.panel1 = new System.Windows.Forms.Panel();
            this.panelSearchBox = new System.Windows.Forms.Panel();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.checkEdit1 = new DevExpress.XtraEditors.CheckEdit();
            this.deDate = new DevExpress.XtraEditors.DateEdit();
            this.simpleButtonReport = new DevExpress.XtraEditors.SimpleButton();
            this.simpleButton2 = new DevExpress.XtraEditors.SimpleButton();
            this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
            this.deDate1 = new DevExpress.XtraEditors.DateEdit();
            this.deDate2 = new DevExpress.XtraEditors.DateEdit();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.simpleButton3 = new DevExpress.XtraEditors.SimpleButton();
            this.gridControl = new DevExpress.XtraGrid.GridControl();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.cMenu = new System.Windows.Forms.ToolStripMenuItem();
            this.cMenuDetailView = new System.Windows.Forms.ToolStripMenuItem();
            this.gridView = new DevExpress.XtraGrid.Views.Grid.GridView();
            this.colDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colBalanceOrNull = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colpKey = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colpRowCountSent = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colpSendDate = new DevExpress.XtraGrid.Columns.GridColumn();
            this.colpSuccededRowCount = new DevExpress.XtraGrid.Columns.GridColumn();
            this.buttonAnClose = new DevExpress.XtraEditors.SimpleButton();
            this.panel3 = new System.Windows.Forms.Panel();
            this.simpleButton1 = new DevExpress.XtraEditors.SimpleButton();
            this.panel1.SuspendLayout();
            this.panelSearchBox.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDate.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDate.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDate1.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDate1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDate2.Properties.CalendarTimeProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDate2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).BeginInit();
            this.contextMenuStrip1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).BeginInit();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.White;
            this.panel1.Controls.Add(this.panelSearchBox);
            this.panel1.Controls.Add(this.simpleButton2);
            this.panel1.Controls.Add(this.labelControl5);
            this.panel1.Controls.Add(this.deDate1);
            this.panel1.Controls.Add(this.deDate2);
            this.panel1.Controls.Add(this.labelControl2);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(734, 299);
            this.panel1.TabIndex = 4;
            // 
            // panelSearchBox
            // 
            this.panelSearchBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(255)))), ((int)(((byte)(255)))), ((int)(((byte)(192)))));
            this.panelSearchBox.Controls.Add(this.labelControl1);
            this.panelSearchBox.Controls.Add(this.labelControl3);
            this.panelSearchBox.Controls.Add(this.checkEdit1);
            this.panelSearchBox.Controls.Add(this.deDate);
            this.panelSearchBox.Controls.Add(this.simpleButtonReport);
            this.panelSearchBox.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelSearchBox.Location = new System.Drawing.Point(0, 0);
            this.panelSearchBox.Name = "panelSearchBox";
            this.panelSearchBox.Size = new System.Drawing.Size(734, 248);
            this.panelSearchBox.TabIndex = 64;
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.labelControl1.Appearance.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(0)))), ((int)(((byte)(192)))));
            this.labelControl1.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.labelControl1.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControl1.Location = new System.Drawing.Point(251, 21);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(234, 48);
            this.labelControl1.TabIndex = 64;
            this.labelControl1.Text = "2024-06-05-аас өмнө илгээсэн Data Balance лог заавал харагдана. Өмнө нь илгээсэн " +
    "эсэхээ чеклээ.";
            // 
            // labelControl3
            // 
            this.labelControl3.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.labelControl3.Location = new System.Drawing.Point(251, 88);
            this.labelControl3.Name = "labelControl3";
            this.labelControl3.Size = new System.Drawing.Size(113, 16);
            this.labelControl3.TabIndex = 7;
            this.labelControl3.Text = "Огноо дээр бол:";
            // 
            // checkEdit1
            // 
            this.checkEdit1.Location = new System.Drawing.Point(251, 178);
            this.checkEdit1.Name = "checkEdit1";
            this.checkEdit1.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.checkEdit1.Properties.Appearance.ForeColor = System.Drawing.Color.Navy;
            this.checkEdit1.Properties.Appearance.Options.UseFont = true;
            this.checkEdit1.Properties.Appearance.Options.UseForeColor = true;
            this.checkEdit1.Properties.Appearance.Options.UseTextOptions = true;
            this.checkEdit1.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.checkEdit1.Properties.Caption = "Яам руу жагсаалт илгээхдээ ЭМД-ээс Яам руу 2024-06-05-аас эхнээс шалгаж илгээх";
            this.checkEdit1.Size = new System.Drawing.Size(234, 52);
            this.checkEdit1.TabIndex = 63;
            this.checkEdit1.CheckedChanged += new System.EventHandler(this.checkEdit1_CheckedChanged);
            // 
            // deDate
            // 
            this.deDate.EditValue = null;
            this.deDate.Location = new System.Drawing.Point(370, 85);
            this.deDate.Name = "deDate";
            this.deDate.Properties.Appearance.Font = new System.Drawing.Font("Tahoma", 10F);
            this.deDate.Properties.Appearance.Options.UseFont = true;
            this.deDate.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.deDate.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.deDate.Properties.DisplayFormat.FormatString = "yyyy-MM-dd";
            this.deDate.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.deDate.Properties.EditFormat.FormatString = "yyyy-MM-dd";
            this.deDate.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.deDate.Properties.Mask.EditMask = "yyyy-MM-dd";
            this.deDate.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.DateTime;
            this.deDate.Size = new System.Drawing.Size(115, 22);
            this.deDate.TabIndex = 6;
            // 
            // simpleButtonReport
            // 
            this.simpleButtonReport.Appearance.Font = new System.Drawing.Font("Tahoma", 10F, System.Drawing.FontStyle.Bold);
            this.simpleButtonReport.Appearance.Options.UseFont = true;
            this.simpleButtonReport.Location = new System.Drawing.Point(251, 113);
            this.simpleButtonReport.Name = "simpleButtonReport";
            this.simpleButtonReport.Size = new System.Drawing.Size(234, 59);
            this.simpleButtonReport.TabIndex = 8;
            this.simpleButtonReport.Text = "Шүүлт хэсэг дэх нөхцөл дээр тулгуурлан жагсаалт хүснэгт дээр харагдана.";
            this.simpleButtonReport.Click += new System.EventHandler(this.simpleButtonReport_Click);
            // 
            // simpleButton2
            // 
            this.simpleButton2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.simpleButton2.Location = new System.Drawing.Point(242, 271);
            this.simpleButton2.Name = "simpleButton2";
            this.simpleButton2.Size = new System.Drawing.Size(88, 23);
            this.simpleButton2.TabIndex = 12;
            this.simpleButton2.Text = "Excel гаргах...";
            this.simpleButton2.Click += new System.EventHandler(this.DoFillData);
            // 
            // labelControl5
            // 
            this.labelControl5.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelControl5.Location = new System.Drawing.Point(126, 276);
            this.labelControl5.Name = "labelControl5";
            this.labelControl5.Size = new System.Drawing.Size(4, 13);
            this.labelControl5.TabIndex = 11;
            this.labelControl5.Text = "-";
            // 
            // deDate1
            // 
            this.deDate1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.deDate1.EditValue = null;
            this.deDate1.Location = new System.Drawing.Point(136, 273);
            this.deDate1.Name = "deDate1";
            this.deDate1.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.deDate1.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.deDate1.Properties.DisplayFormat.FormatString = "yyyy-MM-dd";
            this.deDate1.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.deDate1.Properties.EditFormat.FormatString = "yyyy-MM-dd";
            this.deDate1.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.deDate1.Properties.Mask.EditMask = "yyyy-MM-dd";
            this.deDate1.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.DateTime;
            this.deDate1.Size = new System.Drawing.Size(100, 20);
            this.deDate1.TabIndex = 10;
            // 
            // deDate2
            // 
            this.deDate2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.deDate2.EditValue = null;
            this.deDate2.Location = new System.Drawing.Point(20, 273);
            this.deDate2.Name = "deDate2";
            this.deDate2.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.deDate2.Properties.CalendarTimeProperties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton()});
            this.deDate2.Properties.DisplayFormat.FormatString = "yyyy-MM-dd";
            this.deDate2.Properties.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.deDate2.Properties.EditFormat.FormatString = "yyyy-MM-dd";
            this.deDate2.Properties.EditFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.deDate2.Properties.Mask.EditMask = "yyyy-MM-dd";
            this.deDate2.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.DateTime;
            this.deDate2.Size = new System.Drawing.Size(100, 20);
            this.deDate2.TabIndex = 9;
            // 
            // labelControl2
            // 
            this.labelControl2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.labelControl2.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.labelControl2.Location = new System.Drawing.Point(20, 254);
            this.labelControl2.Name = "labelControl2";
            this.labelControl2.Size = new System.Drawing.Size(139, 13);
            this.labelControl2.TabIndex = 4;
            this.labelControl2.Text = "Зөвхөн Excel гаргах огноо:";
            // 
            // simpleButton3
            // 
            this.simpleButton3.Location = new System.Drawing.Point(273, 11);
            this.simpleButton3.Name = "simpleButton3";
            this.simpleButton3.Size = new System.Drawing.Size(313, 23);
            this.simpleButton3.TabIndex = 13;
            this.simpleButton3.Text = "Яамны системээс асуугаад жагсаалтад нэмэх";
            this.simpleButton3.Click += new System.EventHandler(this.buttonAnSend_Click);
            // 
            // gridControl
            // 
            this.gridControl.ContextMenuStrip = this.contextMenuStrip1;
            this.gridControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridControl.Location = new System.Drawing.Point(0, 299);
            this.gridControl.MainView = this.gridView;
            this.gridControl.Name = "gridControl";
            this.gridControl.Size = new System.Drawing.Size(734, 259);
            this.gridControl.TabIndex = 22;
            this.gridControl.ViewCollection.AddRange(new DevExpress.XtraGrid.Views.Base.BaseView[] {
            this.gridView});
            this.gridControl.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.gridView_MouseDoubleClick);
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.cMenu,
            this.cMenuDetailView});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(324, 48);
            // 
            // cMenu
            // 
            this.cMenu.Name = "cMenu";
            this.cMenu.Size = new System.Drawing.Size(323, 22);
            this.cMenu.Text = "Яамны системээс асуугаад жагсаалтад нэмэх...";
            this.cMenu.Click += new System.EventHandler(this.cMenu_Click);
            // 
            // cMenuDetailView
            // 
            this.cMenuDetailView.Name = "cMenuDetailView";
            this.cMenuDetailView.Size = new System.Drawing.Size(323, 22);
            this.cMenuDetailView.Text = "Дэлгэрэнгүй харах...";
            this.cMenuDetailView.Click += new System.EventHandler(this.cMenuDetailView_Click);
            // 
            // gridView
            // 
            this.gridView.Appearance.OddRow.BackColor = System.Drawing.Color.AliceBlue;
            this.gridView.Appearance.OddRow.Options.UseBackColor = true;
            this.gridView.ColumnPanelRowHeight = 35;
            this.gridView.Columns.AddRange(new DevExpress.XtraGrid.Columns.GridColumn[] {
            this.colDate,
            this.colBalanceOrNull,
            this.colpKey,
            this.colpRowCountSent,
            this.colpSendDate,
            this.colpSuccededRowCount});
            this.gridView.GridControl = this.gridControl;
            this.gridView.Name = "gridView";
            this.gridView.OptionsBehavior.Editable = false;
            this.gridView.OptionsLayout.Columns.StoreAllOptions = true;
            this.gridView.OptionsLayout.Columns.StoreAppearance = true;
            this.gridView.OptionsLayout.StoreAllOptions = true;
            this.gridView.OptionsLayout.StoreAppearance = true;
            this.gridView.OptionsMenu.EnableFooterMenu = false;
            this.gridView.OptionsSelection.MultiSelect = true;
            this.gridView.OptionsSelection.MultiSelectMode = DevExpress.XtraGrid.Views.Grid.GridMultiSelectMode.CellSelect;
            this.gridView.OptionsView.AnimationType = DevExpress.XtraGrid.Views.Base.GridAnimationType.AnimateAllContent;
            this.gridView.OptionsView.ColumnAutoWidth = false;
            this.gridView.OptionsView.EnableAppearanceOddRow = true;
            this.gridView.OptionsView.ShowAutoFilterRow = true;
            this.gridView.OptionsView.ShowFooter = true;
            this.gridView.OptionsView.ShowGroupPanel = false;
            // 
            // colDate
            // 
            this.colDate.AppearanceHeader.Options.UseTextOptions = true;
            this.colDate.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colDate.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colDate.Caption = "Огноо";
            this.colDate.DisplayFormat.FormatString = "yyyy-MM-dd";
            this.colDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colDate.FieldName = "date";
            this.colDate.FilterMode = DevExpress.XtraGrid.ColumnFilterMode.DisplayText;
            this.colDate.Name = "colDate";
            this.colDate.Visible = true;
            this.colDate.VisibleIndex = 0;
            this.colDate.Width = 100;
            // 
            // colBalanceOrNull
            // 
            this.colBalanceOrNull.AppearanceHeader.Options.UseTextOptions = true;
            this.colBalanceOrNull.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colBalanceOrNull.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colBalanceOrNull.Caption = "Тэнцүү, тэгтэй эсэх";
            this.colBalanceOrNull.FieldName = "balance_or_null";
            this.colBalanceOrNull.Name = "colBalanceOrNull";
            this.colBalanceOrNull.Visible = true;
            this.colBalanceOrNull.VisibleIndex = 1;
            // 
            // colpKey
            // 
            this.colpKey.AppearanceHeader.Options.UseTextOptions = true;
            this.colpKey.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colpKey.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colpKey.Caption = "key";
            this.colpKey.FieldName = "key";
            this.colpKey.Name = "colpKey";
            this.colpKey.Summary.AddRange(new DevExpress.XtraGrid.GridSummaryItem[] {
            new DevExpress.XtraGrid.GridColumnSummaryItem(DevExpress.Data.SummaryItemType.Count, "key", "{0:n0}")});
            this.colpKey.Visible = true;
            this.colpKey.VisibleIndex = 2;
            this.colpKey.Width = 200;
            // 
            // colpRowCountSent
            // 
            this.colpRowCountSent.AppearanceHeader.Options.UseTextOptions = true;
            this.colpRowCountSent.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colpRowCountSent.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colpRowCountSent.Caption = "Илгээсэн мөрийн тоо";
            this.colpRowCountSent.DisplayFormat.FormatString = "n0";
            this.colpRowCountSent.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colpRowCountSent.FieldName = "RowCountSent";
            this.colpRowCountSent.Name = "colpRowCountSent";
            this.colpRowCountSent.Visible = true;
            this.colpRowCountSent.VisibleIndex = 3;
            this.colpRowCountSent.Width = 100;
            // 
            // colpSendDate
            // 
            this.colpSendDate.AppearanceHeader.Options.UseTextOptions = true;
            this.colpSendDate.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colpSendDate.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colpSendDate.Caption = "Илгээсэн берлэг огноо";
            this.colpSendDate.DisplayFormat.FormatString = "yyyy.MM.dd HH:mm:ss";
            this.colpSendDate.DisplayFormat.FormatType = DevExpress.Utils.FormatType.DateTime;
            this.colpSendDate.FieldName = "SendDate";
            this.colpSendDate.FilterMode = DevExpress.XtraGrid.ColumnFilterMode.DisplayText;
            this.colpSendDate.Name = "colpSendDate";
            this.colpSendDate.Visible = true;
            this.colpSendDate.VisibleIndex = 4;
            this.colpSendDate.Width = 100;
            // 
            // colpSuccededRowCount
            // 
            this.colpSuccededRowCount.AppearanceHeader.Options.UseTextOptions = true;
            this.colpSuccededRowCount.AppearanceHeader.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
            this.colpSuccededRowCount.AppearanceHeader.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            this.colpSuccededRowCount.Caption = "Амжилттай хүлээн авсан мөрийн тоо";
            this.colpSuccededRowCount.DisplayFormat.FormatString = "n0";
            this.colpSuccededRowCount.DisplayFormat.FormatType = DevExpress.Utils.FormatType.Numeric;
            this.colpSuccededRowCount.FieldName = "SuccededRowCount";
            this.colpSuccededRowCount.Name = "colpSuccededRowCount";
            this.colpSuccededRowCount.Visible = true;
            this.colpSuccededRowCount.VisibleIndex = 5;
            this.colpSuccededRowCount.Width = 100;
            // 
            // buttonAnClose
            // 
            this.buttonAnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonAnClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonAnClose.Location = new System.Drawing.Point(647, 11);
            this.buttonAnClose.Name = "buttonAnClose";
            this.buttonAnClose.Size = new System.Drawing.Size(75, 23);
            this.buttonAnClose.TabIndex = 0;
            this.buttonAnClose.Text = "Цонх хаах";
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.White;
            this.panel3.Controls.Add(this.simpleButton1);
            this.panel3.Controls.Add(this.buttonAnClose);
            this.panel3.Controls.Add(this.simpleButton3);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(0, 558);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(734, 45);
            this.panel3.TabIndex = 3;
            // 
            // simpleButton1
            // 
            this.simpleButton1.Location = new System.Drawing.Point(12, 11);
            this.simpleButton1.Name = "simpleButton1";
            this.simpleButton1.Size = new System.Drawing.Size(255, 23);
            this.simpleButton1.TabIndex = 65;
            this.simpleButton1.Text = "Дэлгэрэнгүй харах...";
            this.simpleButton1.Click += new System.EventHandler(this.simpleButton1_Click);
            // 
            // FSendDataToEMYaam
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.buttonAnClose;
            this.ClientSize = new System.Drawing.Size(734, 603);
            this.Controls.Add(this.gridControl);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel3);
            this.Name = "FSendDataToEMYaam";
            this.ShowIcon = false;
            this.Text = "Яам, ЭМД-ын амьд эм солилцох хоцорсон сургуулилт (hfa sdtsolilt)";
            this.Load += new System.EventHandler(this.FSendDataToEMYaam_Load);
            this.Shown += new System.EventHandler(this.FSendDataToEMYaam_Shown);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panelSearchBox.ResumeLayout(false);
            this.panelSearchBox.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.checkEdit1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDate.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDate.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDate1.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDate1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDate2.Properties.CalendarTimeProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.deDate2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.gridControl)).EndInit();
            this.contextMenuStrip1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.gridView)).EndInit();
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);

        }

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Panel panel1;
		private DevExpress.XtraEditors.LabelControl labelControl2;
		private DevExpress.XtraGrid.GridControl gridControl;
		private DevExpress.XtraEditors.LabelControl labelControl3;
		private DevExpress.XtraEditors.SimpleButton simpleButtonReport;
		private DevExpress.XtraEditors.SimpleButton buttonAnClose;
		private System.Windows.Forms.Panel panel3;
		private DevExpress.XtraGrid.Views.Grid.GridView gridView;
		private DevExpress.XtraGrid.Columns.GridColumn colDate;
		private DevExpress.XtraGrid.Columns.GridColumn colpKey;
		private DevExpress.XtraGrid.Columns.GridColumn colpRowCountSent;
		private DevExpress.XtraEditors.DateEdit deDate;
		private DevExpress.XtraEditors.SimpleButton simpleButton2;
		private DevExpress.XtraEditors.LabelControl labelControl5;
		private DevExpress.XtraEditors.DateEdit deDate1;
		private DevExpress.XtraEditors.DateEdit deDate2;
		private DevExpress.XtraGrid.Columns.GridColumn colBalanceOrNull;
		private DevExpress.XtraEditors.SimpleButton simpleButton3;
		private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
		private System.Windows.Forms.ToolStripMenuItem cMenu;
		private DevExpress.XtraGrid.Columns.GridColumn colpSuccededRowCount;
		private DevExpress.XtraGrid.Columns.GridColumn colpSendDate;
		private DevExpress.XtraEditors.CheckEdit checkEdit1;
		private System.Windows.Forms.Panel panelSearchBox;
		private DevExpress.XtraEditors.LabelControl labelControl1;
		private System.Windows.Forms.ToolStripMenuItem cMenuDetailView;
		private DevExpress.XtraEditors.SimpleButton simpleButton1;

		/// <summary>
		/// JSON body of the POST; the property names are sent exactly as written, so they are the
		/// wire names.
		/// </summary>
		public class DataBalanceRequest
		{
			public string balance_date { get; set; }
			public string idempotency_key { get; set; }
			public List<DataBalanceRow> rows { get; set; }
		}

		/// <summary>
		/// One balance line, filled from usp_s07 result columns with the same names; a renamed
		/// column leaves its property at its default.
		/// </summary>
		public class DataBalanceRow
		{
			public string org_reg_no { get; set; }
			public string org_type { get; set; }
			public string origin { get; set; }
			public string special_type { get; set; }
			public string registration_no { get; set; }
			public string barcode { get; set; }
			public string batch_no { get; set; }
			public decimal quantity { get; set; }
			public decimal unit_price { get; set; }
			public string branch_no { get; set; }
			public string expiry_date { get; set; }
			public string manufacture_date { get; set; }
			public string item_type { get; set; }
		}

		/// <summary>
		/// Reply of the service; SendChosenLogData reads data.row_total from it.
		/// </summary>
		public class DataBalanceResponse
		{
			public bool success { get; set; }
			public string message { get; set; }
			public DataBalanceResult data { get; set; }
		}

		/// <summary>
		/// row_total is the value stored in SuccededRowCount of the log row.
		/// </summary>
		public class DataBalanceResult
		{
			public int id { get; set; }
			public string status { get; set; }
			public int row_total { get; set; }
			public int batch_id { get; set; }
			public bool reused { get; set; }
		}
    }
}
