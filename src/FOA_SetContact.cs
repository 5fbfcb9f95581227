/*
 * Shows a borderless dialog where the sales point's account, province, district, sales phone and
 * address are checked and edited. On show it fills the editors first from a merchant row and then
 * from a warehouse row, all kept in one DataSet. It then starts a worker that either loads an
 * announcement page into the embedded browser or cancels the dialog when there is no internet.
 * Changing the province reloads the district list, and each editor turns yellow while its value
 * would count as missing. Saving validates the fields, compares them with the warehouse row,
 * writes changes through Conn and then forwards them to the central web service.
 */
using System;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using DevExpress.XtraEditors.Repository;
using System.Diagnostics;
using System.Text.RegularExpressions;
using PluginInterface;
using static PluginInterface.FormPlugin;
using Newtonsoft.Json;

namespace AdsPanel
{
    /// <summary>
    /// Dialog that loads a sales point's account, province, district, phone and address, marks
    /// empty or short fields yellow, and on confirm writes changed values locally and then to the
    /// central service.
    /// </summary>
    public class FOA_SetContact : Form
    {
        /// <summary>
        /// Set by the caller. The save command runs on it, so it must be assigned and open before
        /// Save is pressed; the dialog never opens or closes it.
        /// </summary>
        public SqlConnection Conn;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private DevExpress.XtraEditors.LabelControl labelControl1;
        private DevExpress.XtraEditors.MemoEdit tb_hayag;
        private DevExpress.XtraEditors.LabelControl labelControl4;
        private DevExpress.XtraEditors.LookUpEdit lu_duureg;
        private DevExpress.XtraEditors.LabelControl labelControl3;
        private DevExpress.XtraEditors.LookUpEdit lu_aimag;
        private DevExpress.XtraEditors.LabelControl labelControl2;
        private DevExpress.XtraEditors.TextEdit tb_dans;
        private DevExpress.XtraEditors.LabelControl labelControl5;
        private System.Windows.Forms.Panel panel3;
        private DevExpress.XtraEditors.SimpleButton CancelFormButton;
        private DevExpress.XtraEditors.SimpleButton SaveButton;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private DevExpress.XtraEditors.LabelControl labelControl8;
        private System.ComponentModel.BackgroundWorker pageWorker;
        private DevExpress.XtraEditors.LabelControl labelControl6;
        private DevExpress.XtraEditors.TextEdit tb_salesPhone;
        private System.Windows.Forms.Button button1;

        /// <summary>
        /// Only builds the controls. Data is loaded later, in the Shown handler, once the form is
        /// on screen.
        /// </summary>
        public FOA_SetContact()
        {
            InitializeComponent();
        }

        /// <summary>
        /// One DataSet holds every table the dialog loads: the merchant row, the province and
        /// district lists, and the warehouse row that saving compares against.
        /// </summary>
        DataSet DS = new DataSet();
        public static int startup_announcement_num = 1;
        /// <summary>
        /// Name of the DS table that holds the province list bound to lu_aimag.
        /// </summary>
        string suulgaltZah_DT = "suulgaltiinZuvshuur_DT";
        /// <summary>
        /// Name of the DS table with the warehouse row. Shown fills it, and SaveButton_Click reads
        /// its first row as the baseline.
        /// </summary>
        string dans_tbl = "dansnii_medeelel_tbl";
        /// <summary>
        /// Name of the DS table that holds the district list, refilled each time the province
        /// changes.
        /// </summary>
        string dansShinev_tbl = "fd_dans_mergejil_sp_dansShine_sel";
        /// <summary>
        /// Copied once when the form is constructed, so later changes to PortalEntryMsgURL do not
        /// reach this dialog.
        /// </summary>
        string url_opn_come_msg = FormPlugin.PortalEntryMsgURL;

        /// <summary>
        /// Empty; all loading is done in the Shown handler.
        /// </summary>
        private void FOA_SetContact_Load(object sender, EventArgs e)
        { 
        }

        /// <summary>
        /// The steps run in order. The merchant row fills the first defaults, and the warehouse row
        /// then overrides only the fields it holds meaningful values for.
        /// </summary>
        private void FOA_SetContact_Shown(object sender, EventArgs e)
        {
            FormPlugin.DBRes.Fill(DS, "fd_suulgach_merchant_sp_data_sel", "suulgachMedeelel_DT");
            // Assumes the procedure returns at least one row. An empty result throws here, before
            // any later check runs.
            DataRow dr = DS.Tables["suulgachMedeelel_DT"].Rows[0];
            // The merchant register goes in first, and the length check at the end of this handler
            // applies to whichever value wins.
            tb_dans.EditValue = dr["wh_register"];
            // The address starts from the merchant row's asuult column and keeps that value unless
            // the warehouse row has an address longer than three characters.
            tb_hayag.EditValue = dr["asuult"];

            // The province list is bound before any province value is set, so the lookup can
            // resolve the id it is given.
            FormPlugin.DBRes.Fill(DS, "dbo.fd_suulgalt_sp_aimMedeelelAvah2", suulgaltZah_DT);
            lu_aimag.Properties.DataSource = DS.Tables[suulgaltZah_DT];
            // The warehouse id is appended to the command text, so this row belongs to the active
            // warehouse only. The same row is the baseline that saving compares against.
            FormPlugin.DBRes.Fill(DS, "e_bichig_uldegdel_sp_warehouse_sel " + DefaultSettings.active_warehouse_id.ToString(), dans_tbl);
            // With no warehouse row there is nothing to compare against on save, so the dialog is
            // cancelled.
            if (DS.Tables[dans_tbl].Rows.Count > 0)
            {
                DataRow dr2 = DS.Tables[dans_tbl].Rows[0];
                // The AdsPanel constructor fills FormPlugin.NULL with DBNull.Value and null, so
                // this test skips a column that is a database null or missing.
                if (!FormPlugin.NULL.Contains(dr2["wh_register"]))
                {
                    // An empty or short register still replaces the merchant value here, because
                    // only nulls are skipped. The length check further down then clears it.
                    tb_dans.EditValue = dr2["wh_register"];
                }

                if (!FormPlugin.NULL.Contains(dr2["aimag_id"]))
                {
                    // Setting the province raises its change handler, which reloads the district
                    // list and clears the district. The district is therefore assigned afterwards,
                    // or it would be wiped.
                    lu_aimag.EditValue = dr2["aimag_id"];
                    // duureg_id has no null check of its own. A null district leaves the lookup
                    // empty and yellow.
                    lu_duureg.EditValue = dr2["duureg_id"];
                }

                // An empty phone is skipped so the editor keeps its designer default and stays
                // marked yellow.
                if (!FormPlugin.NULL.Contains(dr2["sale_tel"]) && dr2["sale_tel"].ToString().Length > 0)
                {
                    // The phone comes only from the warehouse row; the merchant row has no phone
                    // value here.
                    tb_salesPhone.EditValue = dr2["sale_tel"];

                }

                // An address of three characters or fewer is treated as absent, and the merchant
                // row's value is kept. For example, "ab" is ignored and "abcd" is taken.
                if (!FormPlugin.NULL.Contains(dr2["sale_addr"]) && dr2["sale_addr"].ToString().Length > 3)
                {
                    tb_hayag.EditValue = dr2["sale_addr"];
                }
            }
            else
            {
                this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                this.Close();
            }

            // Account values shorter than 6 characters are discarded, so the user starts from an
            // empty field instead of a fragment.
            if (tb_dans.EditValue != null)
            {
                // For example, "12345" has 5 characters and is cleared. "1234567" is kept but is
                // still under 8 characters, so it shows yellow and fails the save check.
                if (tb_dans.EditValue.ToString().Length < 6)
                {
                    tb_dans.EditValue = string.Empty;
                }
            }

            // Loads the announcement page only after the form is shown and the fields are filled.
            pageWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Yellow marks an account number that would fail the save check. Both here and in the save
        /// check, fewer than 8 trimmed characters count as missing.
        /// </summary>
        private void tb_dans_EditValueChanged(object sender, EventArgs e)
        {
            // For example, "1234567" trims to 7 characters and turns yellow, while " 12345678 "
            // trims to 8 and turns white.
            if (tb_dans.Text.Trim().Length < 8 || tb_dans.Text.Trim() == "-")
            {
                tb_dans.Properties.Appearance.BackColor = Color.Yellow;
            }
            else
            {
                tb_dans.Properties.Appearance.BackColor = Color.White;
            }
        }

        /// <summary>
        /// Fired both by the user and by code that sets the province. Every change reloads the
        /// district list for the new province.
        /// </summary>
        private void lu_aimag_EditValueChanged(object sender, EventArgs e)
        {
            // NULL here is FormPlugin.NULL, reached through the using static import.
            if (!NULL.Contains(lu_aimag.EditValue))
            {
                // The parameter is queued on the shared resource before Fill, which consumes it.
                // The order of the two calls matters.
                FormPlugin.DBRes.AddParam(new SqlParameter("aimag_id", System.Data.SqlDbType.NVarChar, 50)).Value = lu_aimag.EditValue;
            }
            else
            {
                // A cleared province still runs the query, with a database null as the id.
                FormPlugin.DBRes.AddParam(new SqlParameter("aimag_id", System.Data.SqlDbType.NVarChar, 50)).Value = DBNull.Value;
            }

            // The district rows for the chosen province go into the dansShinev_tbl table, and the
            // district lookup is rebound to it on the next line.
            FormPlugin.DBRes.Fill(DS, "dbo.fd_suulgalt_sp_sumDuuregMedeelelAvah2", dansShinev_tbl);
            lu_duureg.Properties.DataSource = DS.Tables[dansShinev_tbl];
            // The previous district may not belong to the new province, so it is reset. This in
            // turn raises the district handler, which marks it yellow.
            lu_duureg.EditValue = DBNull.Value;

            // A province cleared to null turns yellow. The district was already reset above, so
            // both lookups then show as missing.
            if (NULL.Contains(lu_aimag.EditValue))
            {
                lu_aimag.Properties.Appearance.BackColor = Color.Yellow;
            }
            else
            {
                lu_aimag.Properties.Appearance.BackColor = Color.White;
            }
        }

        private void lu_duureg_EditValueChanged(object sender, EventArgs e)
        {
            // Any non-null id counts as chosen; whether it belongs to the current district list is
            // not checked here.
            if (NULL.Contains(lu_duureg.EditValue))
            {
                lu_duureg.Properties.Appearance.BackColor = Color.Yellow;
            }
            else
            {
                lu_duureg.Properties.Appearance.BackColor = Color.White;
            }
        }

        /// <summary>
        /// A blank or whitespace-only address counts as missing, matching the save check.
        /// </summary>
        private void tb_hayag_EditValueChanged(object sender, EventArgs e)
        {
            // Either test alone marks the field yellow: a null value, or text that trims to empty,
            // such as three spaces.
            if (NULL.Contains(tb_hayag.EditValue) || tb_hayag.Text.Trim() == string.Empty)
            {
                tb_hayag.Properties.Appearance.BackColor = Color.Yellow;
            }
            else
            {
                tb_hayag.Properties.Appearance.BackColor = Color.White;
            }
        }

        /// <summary>
        /// Validates all required fields and reports every failure in one message. Nothing is saved
        /// while any error is listed.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            // Failures are appended one per line, so several missing fields produce a single
            // combined message.
            string errors = string.Empty;

            // Same 8-character rule that colours the account field.
            if (tb_dans.Text.Trim().Length < 8)
            {
                errors += "Дансны дугаар оруулаагүй байна.\n";
            }

            // The lookups count as missing only when null, so any chosen id passes.
            if (NULL.Contains(lu_aimag.EditValue))
            {
                errors += "Харилцагчийн аймаг сонгоогүй\n";
            }

            if (NULL.Contains(lu_duureg.EditValue))
            {
                errors += "Харилцагчийн сум/дүүрэг сонгоогүй\n";
            }

            // The phone is not required here. Only the address is checked.
            if (tb_hayag.Text.Trim() == string.Empty)
            {
                errors += "Утас хаяг оруулаагүй байна.\n";
            }

            if (errors != string.Empty)
            {
                // SaveButton has no DialogResult of its own in the designer, so the form stays
                // open here. Only assigning DialogResult further down closes the dialog.
                FormPlugin.SetOrShowErrMsg(errors);
            }
            else
            {
                // Compares each field with the warehouse row loaded on show. Only a difference
                // triggers a write, and an unchanged form just closes with OK.
                bool prmChanged = false;
                // This row exists only when Shown found a warehouse row. It is the same baseline
                // loaded on show.
                DataRow drP = DS.Tables[dans_tbl].Rows[0];
                // Text fields are compared trimmed, so adding or removing spaces alone does not
                // count as a change.
                if (tb_dans.EditValue.ToString().Trim() != drP["wh_register"].ToString().Trim())
                {
                    prmChanged = true;
                }

                // Ids are compared through ToString, so an EditValue of 5 and a row value of "5"
                // count as equal, whatever their types.
                if (lu_aimag.EditValue.ToString() != drP["aimag_id"].ToString())
                {
                    prmChanged = true;
                }

                if (lu_duureg.EditValue.ToString() != drP["duureg_id"].ToString())
                {
                    prmChanged = true;
                }

                // A database null in sale_tel becomes an empty string through ToString, so it
                // matches an empty phone field and does not count as a change.
                if (tb_salesPhone.EditValue.ToString().Trim() != drP["sale_tel"].ToString().Trim())
                {
                    prmChanged = true;
                }

                if (tb_hayag.EditValue.ToString().Trim() != drP["sale_addr"].ToString().Trim())
                {
                    prmChanged = true;
                }


                if (prmChanged)
                {
                    // The warehouse id is part of the command text, and the field values travel as
                    // parameters.
                    SqlCommand cmd = new SqlCommand("dbo.fd_suulgach_sp_dansInfo_update " + DefaultSettings.active_warehouse_id.ToString() + ", @register, @aimag_id, @duureg_id, @phone, @hayag", Conn);
                    // Text is passed through the character conversion before it is stored, so
                    // values typed with the Latin-1 look-alike characters are saved as Cyrillic.
                    cmd.Parameters.Add("register", System.Data.SqlDbType.NVarChar, 50).Value = ConvertAsciiToUnicode(tb_dans.EditValue.ToString().Trim());
                    // The lookup ids are passed as raw values, with no trimming or character
                    // conversion.
                    cmd.Parameters.Add("aimag_id", System.Data.SqlDbType.NVarChar, 50).Value = lu_aimag.EditValue;
                    cmd.Parameters.Add("duureg_id", System.Data.SqlDbType.NVarChar, 50).Value = lu_duureg.EditValue;
                    // A phone that is null or a database null is stored as a database null.
                    // Otherwise it is trimmed and converted like the other text.
                    if (tb_salesPhone.EditValue != null && tb_salesPhone.EditValue != DBNull.Value)
                    {
                        cmd.Parameters.Add("@phone", System.Data.SqlDbType.NVarChar, 50).Value = ConvertAsciiToUnicode(tb_salesPhone.EditValue.ToString().Trim());
                    }
                    else
                    {
                        cmd.Parameters.Add("@phone", System.Data.SqlDbType.NVarChar, 50).Value = DBNull.Value;
                    }
                    // The address parameter is 500 characters wide, the same width used for the
                    // central call.
                    cmd.Parameters.Add("hayag", System.Data.SqlDbType.NVarChar, 500).Value = ConvertAsciiToUnicode(tb_hayag.EditValue.ToString().Trim());

                    // On failure the command is released and the dialog stays open without a
                    // DialogResult, so the user can retry.
                    try { cmd.ExecuteNonQuery(); }
                    catch (Exception ex)
                    {
                        cmd.Parameters.Clear();
                        cmd.Dispose();
                        FormPlugin.SetOrShowErrMsg("Хадгалахад алдаа гарлаа" + ex.Message);
                        return;
                    }
                    // On success the command is released the same way as on the failure path
                    // above.
                    cmd.Parameters.Clear();
                    cmd.Dispose();


                    // The central service is called only after the local write succeeds, and only
                    // when a token exists and the sales point id is positive.
                    if (FormPlugin.orion_token != string.Empty && FormPlugin.DefaultSettings.suulgats_id > 0)
                    {
                        // save_suulgach_medeelel_to_orion reads the editors again, so the central
                        // service receives the values just written locally, converted the same
                        // way.
                        FormPlugin.ShowLoading(delegate () { save_suulgach_medeelel_to_orion(); }, delegate { }, StringLookup.bp(-1312340477));
                    }
                   
                    // OK is set whether or not the central call ran, since the local save has
                    // already succeeded.
                    this.DialogResult = System.Windows.Forms.DialogResult.OK;
                }
                else
                {
                    // Nothing differs from the warehouse row, so no command runs and the dialog
                    // still closes with OK.
                    this.DialogResult = System.Windows.Forms.DialogResult.OK;
                }
            }
        }

        /// <summary>
        /// Hooks images and links once the page has loaded. The handler is removed before it is
        /// added, so a repeated load event does not attach it twice.
        /// </summary>
        private void webBrowser1_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            // Every element is scanned. Tag names are upper-cased before the comparison, so tag
            // case does not matter.
            foreach (HtmlElement el in (sender as WebBrowser).Document.All)
            {
                string tag1 = el.TagName.ToUpper();

                if (tag1 == "IMG" || tag1 == "A")
                {
                    el.MouseUp -= new HtmlElementEventHandler(webBrowser_MouseUp);
                    el.MouseUp += new HtmlElementEventHandler(webBrowser_MouseUp);
                }
            }
        }

        /// <summary>
        /// Handles only elements whose markup calls the deal-message script. The quoted argument is
        /// cut out of the markup and opened in the system browser.
        /// </summary>
        void webBrowser_MouseUp(object sender, HtmlElementEventArgs e)
        {
            // Greedy match from ":'" to the last quote in the markup. The colon, quotes and spaces
            // are then trimmed from both ends.
            Regex rx = new Regex(@"(?<Href>:'.*')");
            // The whole outer markup is searched, not only the href, so the script call may appear
            // in any attribute of the element.
            string result = (sender as HtmlElement).OuterHtml;

            if (result.Contains("javascript:mssite_openDealMessageDetail"))
            {
                // For example, markup containing :'abc' matches as :'abc' and is trimmed to abc.
                // If nothing matches, Value is empty, TryCreate fails and nothing opens.
                string link = rx.Match(result).Groups[1].Value.Trim(':', '\'', ' ');
                Uri uri;
                // Only absolute http or https addresses are handed to the shell. Anything else is
                // ignored.
                if (Uri.TryCreate(link, UriKind.Absolute, out uri)
                    && (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps))
                {
                    // Process.Start with an address hands it to the shell, which opens it outside
                    // the dialog.
                    Process.Start(uri.AbsoluteUri);
                }

            }
        }

        /// <summary>
        /// Blocks pop-up windows so that links cannot leave the embedded view.
        /// </summary>
        private void webBrowser1_NewWindow(object sender, CancelEventArgs e)
        {
            //Disable opening page in Internet Explorer
            e.Cancel = true;
        }

        /// <summary>
        /// With no internet connection, the dialog closes as cancelled instead of showing the form
        /// without its page. The check runs on the worker's thread; the browser and the form are
        /// touched on the form's own thread.
        /// </summary>
        private void pageWorker_DoWork(object sender, DoWorkEventArgs e)
        {

            // The connection check blocks this background thread, not the form, while it runs.
            if (FormPlugin.CheckForInternetConnection())
            {
                // Invoke waits until the form's thread has run the delegate, so the worker does
                // not complete before navigation starts.
                this.Invoke((MethodInvoker)delegate
                {
                    // Navigate returns at once. The page arrives later and raises
                    // DocumentCompleted, which hooks the links.
                    webBrowser1.Navigate(url_opn_come_msg);
                    if (!webBrowser1.Visible)
                    {
                        // The browser is hidden in the designer and is shown only once a page is
                        // requested.
                        webBrowser1.Visible = true;
                    }
                });
            }
            else
            {
                this.Invoke((MethodInvoker)delegate
                {
                    // Gives the same result as the Cancel button, so the caller sees a cancelled
                    // dialog.
                    this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
                    this.Close();
                });
            }
        }

        /// <summary>
        /// Hides the loading label once the navigation request has been issued.
        /// </summary>
        private void pageWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The worker was started from the Shown handler, so this event is raised on the form's
            // thread and the label can be changed directly.
            labelControl8.Visible = false;
        }

        /// <summary>
        /// Maps each character through the table below. Characters not in the table pass through
        /// unchanged, and an empty string returns empty. For example, "àá" becomes "аб".
        /// </summary>
        public string ConvertAsciiToUnicode(string StringForConvert)
        {
            // Callers pass trimmed editor text. A null argument would throw at the Length check.
            string result = string.Empty;

            // String concatenation in a loop allocates a new string per character, which is
            // acceptable for the short field values used here.
            for (int i = 0; i < StringForConvert.Length; ++i)
            {
                result += AsciiToUnicodeChar(StringForConvert[i]).ToString();
            }

            return result;
        }

        /// <summary>
        /// Reverse of the mapping above, character by character, with the same pass-through rule.
        /// </summary>
        public string ConvertUnicodeToAscii(string StringForConvert)
        {
            // For example, "аб" becomes "àá", and converting that back gives "аб" again.
            string result = string.Empty;

            for (int i = 0; i < StringForConvert.Length; ++i)
            {
                result += UnicodeToAsciiChar(StringForConvert[i]).ToString();
            }

            return result;
        }

        /// <summary>
        /// Maps Latin-1 code points onto the Cyrillic letters that share their byte positions,
        /// including the Mongolian letters and the tugrik sign. Punctuation cases map to
        /// themselves, so removing them does not change the result.
        /// </summary>
        public char AsciiToUnicodeChar(char chr)
        {
            // Any character without a matching case keeps this value, which is how unlisted
            // characters pass through unchanged.
            char resultchar = chr;

            switch (chr)
            {
                case 'à':
                    resultchar = 'а';
                    break;

                case 'á':
                    resultchar = 'б';
                    break;

                case 'â':
                    resultchar = 'в';
                    break;

                case 'ã':
                    resultchar = 'г';
                    break;

                case 'ä':
                    resultchar = 'д';
                    break;

                case 'å':
                    resultchar = 'е';
                    break;

                case '¸':
                    resultchar = 'ё';
                    break;

                case 'æ':
                    resultchar = 'ж';
                    break;

                case 'ç':
                    resultchar = 'з';
                    break;

                case 'è':
                    resultchar = 'и';
                    break;

                case 'é':
                    resultchar = 'й';
                    break;

                case 'ê':
                    resultchar = 'к';
                    break;

                case 'ë':
                    resultchar = 'л';
                    break;

                case 'ì':
                    resultchar = 'м';
                    break;

                case 'í':
                    resultchar = 'н';
                    break;

                case 'î':
                    resultchar = 'о';
                    break;

                case 'º':
                    resultchar = 'ө';
                    break;

                case 'ï':
                    resultchar = 'п';
                    break;

                case 'ð':
                    resultchar = 'р';
                    break;

                case 'ñ':
                    resultchar = 'с';
                    break;

                case 'ò':
                    resultchar = 'т';
                    break;

                case 'ó':
                    resultchar = 'у';
                    break;

                case '¿':
                    resultchar = 'ү';
                    break;

                case 'ô':
                    resultchar = 'ф';
                    break;

                case 'õ':
                    resultchar = 'х';
                    break;

                case 'ö':
                    resultchar = 'ц';
                    break;

                case '÷':
                    resultchar = 'ч';
                    break;

                case 'ø':
                    resultchar = 'ш';
                    break;

                case 'ù':
                    resultchar = 'щ';
                    break;

                case 'ú':
                    resultchar = 'ъ';
                    break;

                case 'û':
                    resultchar = 'ы';
                    break;

                case 'ü':
                    resultchar = 'ь';
                    break;

                case 'ý':
                    resultchar = 'э';
                    break;

                case 'þ':
                    resultchar = 'ю';
                    break;

                case 'ÿ':
                    resultchar = 'я';
                    break;

                case 'À':
                    resultchar = 'А';
                    break;

                case 'Á':
                    resultchar = 'Б';
                    break;

                case 'Â':
                    resultchar = 'В';
                    break;

                case 'Ã':
                    resultchar = 'Г';
                    break;

                case 'Ä':
                    resultchar = 'Д';
                    break;

                case 'Å':
                    resultchar = 'Е';
                    break;

                case '¨':
                    resultchar = 'Ё';
                    break;

                case 'Æ':
                    resultchar = 'Ж';
                    break;

                case 'Ç':
                    resultchar = 'З';
                    break;

                case 'È':
                    resultchar = 'И';
                    break;

                case 'É':
                    resultchar = 'Й';
                    break;

                case 'Ê':
                    resultchar = 'К';
                    break;

                case 'Ë':
                    resultchar = 'Л';
                    break;

                case 'Ì':
                    resultchar = 'М';
                    break;

                case 'Í':
                    resultchar = 'Н';
                    break;

                case 'Î':
                    resultchar = 'О';
                    break;

                case 'ª':
                    resultchar = 'Ө';
                    break;

                case 'Ï':
                    resultchar = 'П';
                    break;

                case 'Ð':
                    resultchar = 'Р';
                    break;

                case 'Ñ':
                    resultchar = 'С';
                    break;

                case 'Ò':
                    resultchar = 'Т';
                    break;

                case 'Ó':
                    resultchar = 'У';
                    break;

                case '¯':
                    resultchar = 'Ү';
                    break;

                case 'Ô':
                    resultchar = 'Ф';
                    break;

                case 'Õ':
                    resultchar = 'Х';
                    break;

                case 'Ö':
                    resultchar = 'Ц';
                    break;

                case '×':
                    resultchar = 'Ч';
                    break;

                case 'Ø':
                    resultchar = 'Ш';
                    break;

                case 'Ù':
                    resultchar = 'Щ';
                    break;

                case 'Ú':
                    resultchar = 'Ъ';
                    break;

                case 'Û':
                    resultchar = 'Ы';
                    break;

                case 'Ü':
                    resultchar = 'Ь';
                    break;

                case 'Ý':
                    resultchar = 'Э';
                    break;

                case 'Þ':
                    resultchar = 'Ю';
                    break;

                case 'ß':
                    resultchar = 'Я';
                    break;

                case '=':
                    resultchar = '=';
                    break;

                // '¹' and '¥' are the only non-letter inputs that change. The punctuation cases
                // below them return the same character.
                case '¹':
                    resultchar = '№';
                    break;

                case '-':
                    resultchar = '-';
                    break;

                case '"':
                    resultchar = '"';
                    break;

                case '¥':
                    resultchar = '₮';
                    break;

                case ':':
                    resultchar = ':';
                    break;

                case '.':
                    resultchar = '.';
                    break;

                case '_':
                    resultchar = '_';
                    break;

                case ',':
                    resultchar = ',';
                    break;

                case '%':
                    resultchar = '%';
                    break;

                case '?':
                    resultchar = '?';
                    break;
            }

            return resultchar;
        }

        /// <summary>
        /// Inverse table of the method above. A round trip returns the original text for every
        /// listed character.
        /// </summary>
        public char UnicodeToAsciiChar(char chr)
        {
            // Starts from the input, so Latin letters, digits and anything else unlisted are
            // returned as they are.
            char resultchar = chr;

            switch (chr)
            {
                case 'а':
                    resultchar = 'à';
                    break;

                case 'б':
                    resultchar = 'á';
                    break;

                case 'в':
                    resultchar = 'â';
                    break;

                case 'г':
                    resultchar = 'ã';
                    break;

                case 'д':
                    resultchar = 'ä';
                    break;

                case 'е':
                    resultchar = 'å';
                    break;

                case 'ё':
                    resultchar = '¸';
                    break;

                case 'ж':
                    resultchar = 'æ';
                    break;

                case 'з':
                    resultchar = 'ç';
                    break;

                case 'и':
                    resultchar = 'è';
                    break;

                case 'й':
                    resultchar = 'é';
                    break;

                case 'к':
                    resultchar = 'ê';
                    break;

                case 'л':
                    resultchar = 'ë';
                    break;

                case 'м':
                    resultchar = 'ì';
                    break;

                case 'н':
                    resultchar = 'í';
                    break;

                case 'о':
                    resultchar = 'î';
                    break;

                case 'ө':
                    resultchar = 'º';
                    break;

                case 'п':
                    resultchar = 'ï';
                    break;

                case 'р':
                    resultchar = 'ð';
                    break;

                case 'с':
                    resultchar = 'ñ';
                    break;

                case 'т':
                    resultchar = 'ò';
                    break;

                case 'у':
                    resultchar = 'ó';
                    break;

                case 'ү':
                    resultchar = '¿';
                    break;

                case 'ф':
                    resultchar = 'ô';
                    break;

                case 'х':
                    resultchar = 'õ';
                    break;

                case 'ц':
                    resultchar = 'ö';
                    break;

                case 'ч':
                    resultchar = '÷';
                    break;

                case 'ш':
                    resultchar = 'ø';
                    break;

                case 'щ':
                    resultchar = 'ù';
                    break;

                case 'ъ':
                    resultchar = 'ú';
                    break;

                case 'ы':
                    resultchar = 'û';
                    break;

                case 'ь':
                    resultchar = 'ü';
                    break;

                case 'э':
                    resultchar = 'ý';
                    break;

                case 'ю':
                    resultchar = 'þ';
                    break;

                case 'я':
                    resultchar = 'ÿ';
                    break;

                case 'А':
                    resultchar = 'À';
                    break;

                case 'Б':
                    resultchar = 'Á';
                    break;

                case 'В':
                    resultchar = 'Â';
                    break;

                case 'Г':
                    resultchar = 'Ã';
                    break;

                case 'Д':
                    resultchar = 'Ä';
                    break;

                case 'Е':
                    resultchar = 'Å';
                    break;

                case 'Ё':
                    resultchar = '¨';
                    break;

                case 'Ж':
                    resultchar = 'Æ';
                    break;

                case 'З':
                    resultchar = 'Ç';
                    break;

                case 'И':
                    resultchar = 'È';
                    break;

                case 'Й':
                    resultchar = 'É';
                    break;

                case 'К':
                    resultchar = 'Ê';
                    break;

                case 'Л':
                    resultchar = 'Ë';
                    break;

                case 'М':
                    resultchar = 'Ì';
                    break;

                case 'Н':
                    resultchar = 'Í';
                    break;

                case 'О':
                    resultchar = 'Î';
                    break;

                case 'Ө':
                    resultchar = 'ª';
                    break;

                case 'П':
                    resultchar = 'Ï';
                    break;

                case 'Р':
                    resultchar = 'Ð';
                    break;

                case 'С':
                    resultchar = 'Ñ';
                    break;

                case 'Т':
                    resultchar = 'Ò';
                    break;

                case 'У':
                    resultchar = 'Ó';
                    break;

                case 'Ү':
                    resultchar = '¯';
                    break;

                case 'Ф':
                    resultchar = 'Ô';
                    break;

                case 'Х':
                    resultchar = 'Õ';
                    break;

                case 'Ц':
                    resultchar = 'Ö';
                    break;

                case 'Ч':
                    resultchar = '×';
                    break;

                case 'Ш':
                    resultchar = 'Ø';
                    break;

                case 'Щ':
                    resultchar = 'Ù';
                    break;

                case 'Ъ':
                    resultchar = 'Ú';
                    break;

                case 'Ы':
                    resultchar = 'Û';
                    break;

                case 'Ь':
                    resultchar = 'Ü';
                    break;

                case 'Э':
                    resultchar = 'Ý';
                    break;

                case 'Ю':
                    resultchar = 'Þ';
                    break;

                case 'Я':
                    resultchar = 'ß';
                    break;

                case '=':
                    resultchar = '=';
                    break;

                // '№' and '₮' map back to '¹' and '¥', so both survive a round trip through the
                // two tables.
                case '№':
                    resultchar = '¹';
                    break;

                case '-':
                    resultchar = '-';
                    break;

                case '"':
                    resultchar = '"';
                    break;

                case '₮':
                    resultchar = '¥';
                    break;

                case ':':
                    resultchar = ':';
                    break;

                case '.':
                    resultchar = '.';
                    break;

                case '_':
                    resultchar = '_';
                    break;

                case ',':
                    resultchar = ',';
                    break;

                case '%':
                    resultchar = '%';
                    break;

                case '?':
                    resultchar = '?';
                    break;
            }

            return resultchar;
        }

        #region ORION FUNCTIONS
        /// <summary>
        /// Sends the saved details to the central database as a named procedure call with typed
        /// parameters. It runs under the loading indicator.
        /// </summary>
        void save_suulgach_medeelel_to_orion()
        {
            // A new request object is built on each call and serialised to JSON for the web API
            // call below.
            exec_sql_input input = new exec_sql_input();
            input.db_name = "wsysqldata";
            input.query = "dbo.fd_suulgach_sp_suulgachMedeelel_update_master";
            // A parameter size of 0 is passed for int parameters, while nvarchar parameters carry
            // their column length.
            input.add_param("id", "int", 0, FormPlugin.DefaultSettings.suulgats_id);
            // Ids are sent as text in nvarchar parameters, taken from the lookups' EditValue as in
            // the local save.
            input.add_param("aimag_id", "nvarchar", 50, lu_aimag.EditValue.ToString());
            input.add_param("duureg_id", "nvarchar", 50, lu_duureg.EditValue.ToString());
            // Address and account are read from the editors' Text rather than EditValue, then
            // trimmed and converted as in the local save.
            input.add_param("hayag", "nvarchar", 500, ConvertAsciiToUnicode(tb_hayag.Text.Trim()));
            input.add_param("register", "nvarchar", 50, ConvertAsciiToUnicode(tb_dans.Text.Trim()));
            // An empty login name and a user id of -1 are sent as nulls, not as sentinel values.
            input.add_param("userName", "nvarchar", 50, NULLIF(FormPlugin.UserLoginName, string.Empty));
            input.add_param("userID", "int", 0, NULLIF(FormPlugin.UserID, -1));
            // The return value is not used, so the dialog's result does not depend on the central
            // reply.
            FormPlugin.GetResultFromWebapi("ws/ws_local_warehouse_id.php", JsonConvert.SerializeObject(input), "foa_setContact", true);
            // Clears the request after sending so it carries no parameters or query afterwards.
            if (input.sql_params != null)
            { input.sql_params.Clear(); }
            input.query = string.Empty;
        }

        #endregion

        /// <summary>
        /// The phone field is only coloured when empty. Saving does not require it.
        /// </summary>
        private void tb_salesPhone_EditValueChanged(object sender, EventArgs e)
        {
            // Only an empty or whitespace-only value turns yellow; a partly typed number shows
            // white, since the phone has no length rule.
            if (tb_salesPhone.Text.Trim().Length == 0)
            {
                tb_salesPhone.Properties.Appearance.BackColor = Color.Yellow;
            }
            else
            {
                tb_salesPhone.Properties.Appearance.BackColor = Color.White;
            }
        }

        /// <summary>
        /// InitializeComponent never assigns components, so the field stays null and only the base
        /// disposal runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates and lays out the controls and wires every event handler used above. The editors
        /// start yellow, the browser starts hidden and the phone field uses a regular-expression
        /// mask. SaveButton is the AcceptButton and has no DialogResult, so only code closes the
        /// form after a save, while CancelFormButton and the corner button1 both carry
        /// DialogResult.Cancel. The form is borderless, centred on screen and kept out of the
        /// taskbar.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FOA_SetContact));
            this.panel1 = new System.Windows.Forms.Panel();
            this.labelControl8 = new DevExpress.XtraEditors.LabelControl();
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.panel2 = new System.Windows.Forms.Panel();
            this.labelControl6 = new DevExpress.XtraEditors.LabelControl();
            this.tb_salesPhone = new DevExpress.XtraEditors.TextEdit();
            this.labelControl5 = new DevExpress.XtraEditors.LabelControl();
            this.labelControl1 = new DevExpress.XtraEditors.LabelControl();
            this.tb_hayag = new DevExpress.XtraEditors.MemoEdit();
            this.labelControl4 = new DevExpress.XtraEditors.LabelControl();
            this.lu_duureg = new DevExpress.XtraEditors.LookUpEdit();
            this.labelControl3 = new DevExpress.XtraEditors.LabelControl();
            this.lu_aimag = new DevExpress.XtraEditors.LookUpEdit();
            this.labelControl2 = new DevExpress.XtraEditors.LabelControl();
            this.tb_dans = new DevExpress.XtraEditors.TextEdit();
            this.panel3 = new System.Windows.Forms.Panel();
            this.CancelFormButton = new DevExpress.XtraEditors.SimpleButton();
            this.SaveButton = new DevExpress.XtraEditors.SimpleButton();
            this.pageWorker = new System.ComponentModel.BackgroundWorker();
            this.button1 = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tb_salesPhone.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_hayag.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lu_duureg.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.lu_aimag.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_dans.Properties)).BeginInit();
            this.panel3.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.button1);
            this.panel1.Controls.Add(this.labelControl8);
            this.panel1.Controls.Add(this.webBrowser1);
            this.panel1.Controls.Add(this.panel2);
            this.panel1.Controls.Add(this.panel3);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = StringLookup.bp(-1312340025);
            this.panel1.Size = new System.Drawing.Size(734, 574);
            this.panel1.TabIndex = 0;
            // 
            // labelControl8
            // 
            this.labelControl8.Appearance.BackColor = System.Drawing.Color.White;
            this.labelControl8.Location = new System.Drawing.Point(306, 152);
            this.labelControl8.Name = StringLookup.bp(-1312340038);
            this.labelControl8.Size = new System.Drawing.Size(106, 13);
            this.labelControl8.TabIndex = 40;
            this.labelControl8.Text = StringLookup.bp(-1312340054);
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.IsWebBrowserContextMenuEnabled = false;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = StringLookup.bp(-1312340103);
            this.webBrowser1.ScriptErrorsSuppressed = true;
            this.webBrowser1.ScrollBarsEnabled = false;
            this.webBrowser1.Size = new System.Drawing.Size(732, 305);
            this.webBrowser1.TabIndex = 39;
            this.webBrowser1.Url = new System.Uri(string.Empty, System.UriKind.Relative);
            this.webBrowser1.Visible = false;
            this.webBrowser1.DocumentCompleted += new System.Windows.Forms.WebBrowserDocumentCompletedEventHandler(this.webBrowser1_DocumentCompleted);
            this.webBrowser1.NewWindow += new System.ComponentModel.CancelEventHandler(this.webBrowser1_NewWindow);
            // 
            // panel2
            // 
            this.panel2.BackColor = System.Drawing.Color.White;
            this.panel2.Controls.Add(this.labelControl6);
            this.panel2.Controls.Add(this.tb_salesPhone);
            this.panel2.Controls.Add(this.labelControl5);
            this.panel2.Controls.Add(this.labelControl1);
            this.panel2.Controls.Add(this.tb_hayag);
            this.panel2.Controls.Add(this.labelControl4);
            this.panel2.Controls.Add(this.lu_duureg);
            this.panel2.Controls.Add(this.labelControl3);
            this.panel2.Controls.Add(this.lu_aimag);
            this.panel2.Controls.Add(this.labelControl2);
            this.panel2.Controls.Add(this.tb_dans);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel2.Location = new System.Drawing.Point(0, 305);
            this.panel2.Name = StringLookup.bp(-1312340121);
            this.panel2.Size = new System.Drawing.Size(732, 225);
            this.panel2.TabIndex = 0;
            // 
            // labelControl6
            // 
            this.labelControl6.Appearance.Font = new System.Drawing.Font(StringLookup.bp(-1312340134), 10F);
            this.labelControl6.Appearance.ForeColor = System.Drawing.Color.Navy;
            this.labelControl6.Location = new System.Drawing.Point(572, 94);
            this.labelControl6.Name = StringLookup.bp(-1312340147);
            this.labelControl6.Size = new System.Drawing.Size(66, 16);
            this.labelControl6.TabIndex = 52;
            this.labelControl6.Text = StringLookup.bp(-1312340167);
            // 
            // tb_salesPhone
            // 
            this.tb_salesPhone.EditValue = string.Empty;
            this.tb_salesPhone.Location = new System.Drawing.Point(572, 113);
            this.tb_salesPhone.Name = StringLookup.bp(-1312340194);
            this.tb_salesPhone.Properties.Appearance.BackColor = System.Drawing.Color.Yellow;
            this.tb_salesPhone.Properties.Appearance.Font = new System.Drawing.Font(StringLookup.bp(-1312340134), 10F);
            this.tb_salesPhone.Properties.Appearance.Options.UseBackColor = true;
            this.tb_salesPhone.Properties.Appearance.Options.UseFont = true;
            this.tb_salesPhone.Properties.Mask.EditMask = StringLookup.bp(-1312340212);
            this.tb_salesPhone.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            this.tb_salesPhone.Properties.NullText = StringLookup.bp(-1312340737);
            this.tb_salesPhone.Size = new System.Drawing.Size(69, 22);
            this.tb_salesPhone.TabIndex = 3;
            this.tb_salesPhone.ToolTip = StringLookup.bp(-1312340770);
            this.tb_salesPhone.EditValueChanged += new System.EventHandler(this.tb_salesPhone_EditValueChanged);
            // 
            // labelControl5
            // 
            this.labelControl5.Appearance.Font = new System.Drawing.Font(StringLookup.bp(-1312340134), 10F, System.Drawing.FontStyle.Bold);
            this.labelControl5.Appearance.ForeColor = System.Drawing.Color.Black;
            this.labelControl5.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControl5.Location = new System.Drawing.Point(57, 12);
            this.labelControl5.Name = StringLookup.bp(-1312340837);
            this.labelControl5.Size = new System.Drawing.Size(434, 64);
            this.labelControl5.TabIndex = 50;
            this.labelControl5.Text = StringLookup.bp(-1312340857);
            // 
            // labelControl1
            // 
            this.labelControl1.Appearance.Font = new System.Drawing.Font(StringLookup.bp(-1312340134), 10F);
            this.labelControl1.Appearance.ForeColor = System.Drawing.Color.Navy;
            this.labelControl1.Location = new System.Drawing.Point(87, 94);
            this.labelControl1.Name = StringLookup.bp(-1312340600);
            this.labelControl1.Size = new System.Drawing.Size(43, 16);
            this.labelControl1.TabIndex = 49;
            this.labelControl1.Text = StringLookup.bp(-1312340621);
            // 
            // tb_hayag
            // 
            this.tb_hayag.Location = new System.Drawing.Point(87, 159);
            this.tb_hayag.Name = StringLookup.bp(-1312340642);
            this.tb_hayag.Properties.Appearance.BackColor = System.Drawing.Color.Yellow;
            this.tb_hayag.Properties.Appearance.Font = new System.Drawing.Font(StringLookup.bp(-1312340134), 10F);
            this.tb_hayag.Properties.Appearance.Options.UseBackColor = true;
            this.tb_hayag.Properties.Appearance.Options.UseFont = true;
            this.tb_hayag.Size = new System.Drawing.Size(554, 46);
            this.tb_hayag.TabIndex = 4;
            this.tb_hayag.EditValueChanged += new System.EventHandler(this.tb_hayag_EditValueChanged);
            // 
            // labelControl4
            // 
            this.labelControl4.Appearance.Font = new System.Drawing.Font(StringLookup.bp(-1312340134), 10F);
            this.labelControl4.Appearance.ForeColor = System.Drawing.Color.Navy;
            this.labelControl4.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.labelControl4.Location = new System.Drawing.Point(87, 141);
            this.labelControl4.Name = StringLookup.bp(-1312340663);
            this.labelControl4.Size = new System.Drawing.Size(554, 16);
            this.labelControl4.TabIndex = 47;
            this.labelControl4.Text = StringLookup.bp(-1312340683);
            // 
            // lu_duureg
            // 
            this.lu_duureg.Location = new System.Drawing.Point(413, 113);
            this.lu_duureg.Name = StringLookup.bp(-1312339280);
            this.lu_duureg.Properties.Appearance.BackColor = System.Drawing.Color.Yellow;
            this.lu_duureg.Properties.Appearance.Font = new System.Drawing.Font(StringLookup.bp(-1312340134), 10F);
            this.lu_duureg.Properties.Appearance.Options.UseBackColor = true;
            this.lu_duureg.Properties.Appearance.Options.UseFont = true;
            this.lu_duureg.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lu_duureg.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo(StringLookup.bp(-1312297505), StringLookup.bp(-1312339302))});
            this.lu_duureg.Properties.DisplayMember = StringLookup.bp(-1312297505);
            this.lu_duureg.Properties.NullText = string.Empty;
            this.lu_duureg.Properties.ValueMember = StringLookup.bp(-1312339331);
            this.lu_duureg.Size = new System.Drawing.Size(153, 22);
            this.lu_duureg.TabIndex = 2;
            this.lu_duureg.EditValueChanged += new System.EventHandler(this.lu_duureg_EditValueChanged);
            // 
            // labelControl3
            // 
            this.labelControl3.Appearance.Font = new System.Drawing.Font(StringLookup.bp(-1312340134), 10F);
            this.labelControl3.Appearance.ForeColor = System.Drawing.Color.Navy;
            this.labelControl3.Location = new System.Drawing.Point(413, 94);
            this.labelControl3.Name = StringLookup.bp(-1312339342);
            this.labelControl3.Size = new System.Drawing.Size(91, 16);
            this.labelControl3.TabIndex = 45;
            this.labelControl3.Text = StringLookup.bp(-1312339362);
            // 
            // lu_aimag
            // 
            this.lu_aimag.Location = new System.Drawing.Point(250, 113);
            this.lu_aimag.Name = StringLookup.bp(-1312339399);
            this.lu_aimag.Properties.Appearance.BackColor = System.Drawing.Color.Yellow;
            this.lu_aimag.Properties.Appearance.Font = new System.Drawing.Font(StringLookup.bp(-1312340134), 10F);
            this.lu_aimag.Properties.Appearance.Options.UseBackColor = true;
            this.lu_aimag.Properties.Appearance.Options.UseFont = true;
            this.lu_aimag.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
            new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.lu_aimag.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
            new DevExpress.XtraEditors.Controls.LookUpColumnInfo(StringLookup.bp(-1312297505), StringLookup.bp(-1312339302))});
            this.lu_aimag.Properties.DisplayMember = StringLookup.bp(-1312297505);
            this.lu_aimag.Properties.NullText = string.Empty;
            this.lu_aimag.Properties.ValueMember = StringLookup.bp(-1312339331);
            this.lu_aimag.Size = new System.Drawing.Size(157, 22);
            this.lu_aimag.TabIndex = 1;
            this.lu_aimag.EditValueChanged += new System.EventHandler(this.lu_aimag_EditValueChanged);
            // 
            // labelControl2
            // 
            this.labelControl2.Appearance.Font = new System.Drawing.Font(StringLookup.bp(-1312340134), 10F);
            this.labelControl2.Appearance.ForeColor = System.Drawing.Color.Navy;
            this.labelControl2.Location = new System.Drawing.Point(250, 94);
            this.labelControl2.Name = StringLookup.bp(-1312339421);
            this.labelControl2.Size = new System.Drawing.Size(86, 16);
            this.labelControl2.TabIndex = 43;
            this.labelControl2.Text = StringLookup.bp(-1312339441);
            // 
            // tb_dans
            // 
            this.tb_dans.EditValue = string.Empty;
            this.tb_dans.Location = new System.Drawing.Point(87, 113);
            this.tb_dans.Name = StringLookup.bp(-1312338964);
            this.tb_dans.Properties.Appearance.BackColor = System.Drawing.Color.Yellow;
            this.tb_dans.Properties.Appearance.Font = new System.Drawing.Font(StringLookup.bp(-1312340134), 10F);
            this.tb_dans.Properties.Appearance.Options.UseBackColor = true;
            this.tb_dans.Properties.Appearance.Options.UseFont = true;
            this.tb_dans.Properties.NullText = StringLookup.bp(-1312340737);
            this.tb_dans.Size = new System.Drawing.Size(157, 22);
            this.tb_dans.TabIndex = 0;
            this.tb_dans.EditValueChanged += new System.EventHandler(this.tb_dans_EditValueChanged);
            // 
            // panel3
            // 
            this.panel3.BackColor = System.Drawing.Color.Honeydew;
            this.panel3.Controls.Add(this.CancelFormButton);
            this.panel3.Controls.Add(this.SaveButton);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.panel3.Location = new System.Drawing.Point(0, 530);
            this.panel3.Name = StringLookup.bp(-1312338978);
            this.panel3.Size = new System.Drawing.Size(732, 42);
            this.panel3.TabIndex = 1;
            // 
            // CancelFormButton
            // 
            this.CancelFormButton.Appearance.BackColor = System.Drawing.Color.White;
            this.CancelFormButton.Appearance.Font = new System.Drawing.Font(StringLookup.bp(-1312340134), 10F, System.Drawing.FontStyle.Bold);
            this.CancelFormButton.Appearance.Options.UseBackColor = true;
            this.CancelFormButton.Appearance.Options.UseFont = true;
            this.CancelFormButton.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            this.CancelFormButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.CancelFormButton.Location = new System.Drawing.Point(644, 10);
            this.CancelFormButton.Name = StringLookup.bp(-1312338991);
            this.CancelFormButton.Size = new System.Drawing.Size(79, 23);
            this.CancelFormButton.TabIndex = 1;
            this.CancelFormButton.Text = StringLookup.bp(-1312339006);
            // 
            // SaveButton
            // 
            this.SaveButton.Appearance.BackColor = System.Drawing.Color.FromArgb(192, 255, 192);
            this.SaveButton.Appearance.Font = new System.Drawing.Font(StringLookup.bp(-1312340134), 10F, System.Drawing.FontStyle.Bold);
            this.SaveButton.Appearance.Options.UseBackColor = true;
            this.SaveButton.Appearance.Options.UseFont = true;
            this.SaveButton.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            this.SaveButton.Location = new System.Drawing.Point(535, 10);
            this.SaveButton.Name = StringLookup.bp(-1312339021);
            this.SaveButton.Size = new System.Drawing.Size(103, 23);
            this.SaveButton.TabIndex = 0;
            this.SaveButton.Text = StringLookup.bp(-1312339034);
            this.SaveButton.Click += new System.EventHandler(this.SaveButton_Click);
            // 
            // pageWorker
            // 
            this.pageWorker.WorkerSupportsCancellation = true;
            this.pageWorker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.pageWorker_DoWork);
            this.pageWorker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.pageWorker_RunWorkerCompleted);
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.button1.Image = ((System.Drawing.Image)(resources.GetObject(StringLookup.bp(-1312339053))));
            this.button1.Location = new System.Drawing.Point(705, 3);
            this.button1.Name = StringLookup.bp(-1312339073);
            this.button1.Size = new System.Drawing.Size(24, 23);
            this.button1.TabIndex = 65;
            this.button1.UseVisualStyleBackColor = true;
            // 
            // FOA_SetContact
            // 
            this.AcceptButton = this.SaveButton;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.CancelFormButton;
            this.ClientSize = new System.Drawing.Size(734, 574);
            this.Controls.Add(this.panel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = StringLookup.bp(-1312339087);
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = StringLookup.bp(-1312339108);
            this.Load += new System.EventHandler(this.FOA_SetContact_Load);
            this.Shown += new System.EventHandler(this.FOA_SetContact_Shown);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.tb_salesPhone.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_hayag.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lu_duureg.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.lu_aimag.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tb_dans.Properties)).EndInit();
            this.panel3.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
