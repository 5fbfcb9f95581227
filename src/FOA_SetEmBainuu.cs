/*
 * Shows a modal dialog that collects a company's tax number, staff category, category code, short
 * code and name for the active warehouse, saves them to the local database, and then registers the
 * warehouse with a remote service through PluginInterface.FormPlugin. The Shown handler fills
 * mainDs through DBRes and copies the stored values into the editors. Change handlers turn the
 * text and lookup editors yellow while they are empty or too short, and the category lookup
 * reloads the code lookup each time it changes. Save validates the input, runs a SQL command on
 * Conn, then calls the web registration inside ShowLoading and closes with OK when the service
 * accepts it. Delete and Skip run their own local commands, and Delete then removes the warehouse
 * remotely.
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Data.SqlClient;
using System.Collections.Generic;

namespace AdsPanel
{
    /// <summary>
    /// The caller must assign Conn and set DefaultSettings.active_warehouse_id before showing this
    /// form, because every local command and web request is keyed on that id.
    /// </summary>
    public class FOA_SetEmBainuu : Form
    {
        /// <summary>
        /// Save, Delete and Skip run SqlCommands on this connection directly, so it must already be
        /// open. Its Database name is sent to the web service, and the same connection is passed to
        /// the confirmation form.
        /// </summary>
        public SqlConnection Conn;
        private System.ComponentModel.IContainer components;
        private Panel mainPanel;
        private DevExpress.XtraEditors.LabelControl CompanyTIN_Label;
        private DevExpress.XtraEditors.MemoEdit CompanyName_Memoext;
        private DevExpress.XtraEditors.LabelControl CompanyName_Label;
        private DevExpress.XtraEditors.LookUpEdit staff_category_code_lookupedit;
        private DevExpress.XtraEditors.LabelControl CompanyCategoryType_Label;
        private DevExpress.XtraEditors.LookUpEdit staff_category_lookupedit;
        private DevExpress.XtraEditors.LabelControl CompanyCategory_Label;
        private DevExpress.XtraEditors.TextEdit CompanyTIN_TextEdit;
        private Panel buttons_Panel;
        private DevExpress.XtraEditors.SimpleButton CancelFormButton;
        private DevExpress.XtraEditors.SimpleButton SaveButton;
        private DevExpress.XtraEditors.LabelControl CompanyCode_Label;
        private DevExpress.XtraEditors.TextEdit CompanyCode_TextEdit;
        private DevExpress.XtraEditors.LabelControl Title_Label;
        private DevExpress.XtraEditors.CheckEdit isLegalPerson_Checkedit;
        private DevExpress.XtraEditors.LabelControl EBarimtWebsite_Label;
        private DevExpress.XtraEditors.LabelControl Info3_Label;
        private DevExpress.XtraEditors.LabelControl Info2_Label;
        private DevExpress.XtraEditors.LabelControl Info1_Label;
        private DevExpress.XtraEditors.TextEdit JurisdictionCode_Text;
        private DevExpress.XtraEditors.LabelControl JurisdictionCode_Label;
        private DevExpress.XtraEditors.SimpleButton DeleteWarehouseButton;
        private Button CloseButton;
        private Panel Logo_Panel;
        private DevExpress.XtraEditors.SimpleButton SkipButton;
        private DevExpress.XtraEditors.SimpleButton MoreInfoButton;
        /// <summary>
        /// Shared cache for every table the form loads. Handlers read tables back by name, so each
        /// Fill and the read that follows it must use the same table name.
        /// </summary>
        private DataSet mainDs = new DataSet();
        /// <summary>
        /// These names are kept in fields so the Fill calls and the later Tables[...] reads in
        /// Shown and the category handler agree.
        /// </summary>
        private string staff_categories_tablename = StringLookup.bp(-1312341283);
        private string CompanyCategoryTypes_TableName = StringLookup.bp(-1312341303);
        private string staff_information_tablename = StringLookup.bp(-1312341323);

        /// <summary>
        /// Only builds the controls. No data is read until Shown, so Conn and the warehouse id can
        /// still be set after construction.
        /// </summary>
        public FOA_SetEmBainuu()
        {
            InitializeComponent();
        }

        private void FOA_SetEmBainuu_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Loads data in a fixed order: the company row, the category list, this warehouse's stored
        /// settings, then the jurisdiction table. Save also calls this method again after a refused
        /// registration, to put the stored values back into the fields.
        /// </summary>
        private void FOA_SetEmBainuu_Shown(object sender, EventArgs e)
        {
            // Row 0 of this table is taken as the company record. Its TIN and name are only
            // defaults, which the warehouse row below may override.
            PluginInterface.FormPlugin.DBRes.Fill(mainDs, StringLookup.bp(-1312341420), StringLookup.bp(-1312308517));
            DataRow mainRow = mainDs.Tables[StringLookup.bp(-1312308517)].Rows[0];
            CompanyTIN_TextEdit.EditValue = mainRow[StringLookup.bp(-1312297978)];
            CompanyName_Memoext.EditValue = mainRow[StringLookup.bp(-1312297516)];
            // The category list is bound as the data source before its EditValue is set below, so
            // the lookup can resolve the stored value against ValueMember.
            PluginInterface.FormPlugin.DBRes.Fill(mainDs, StringLookup.bp(-1312341473), staff_categories_tablename);
            staff_category_lookupedit.Properties.DataSource = mainDs.Tables[staff_categories_tablename];
            // The warehouse's own row is selected by appending the active warehouse id to the
            // query text. An empty result sends the dialog to Cancel in the else branch.
            PluginInterface.FormPlugin.DBRes.Fill(mainDs, StringLookup.bp(-1312341174) + PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id.ToString(), staff_information_tablename);
            if (mainDs.Tables[staff_information_tablename].Rows.Count > 0)
            {
                DataRow mainRow2 = mainDs.Tables[staff_information_tablename].Rows[0];
                // Each field is copied only when FormPlugin.NULL does not contain the stored
                // value, so an empty column keeps the company default loaded above.
                if (!PluginInterface.FormPlugin.NULL.Contains(mainRow2[StringLookup.bp(-1312297978)])) { CompanyTIN_TextEdit.EditValue = mainRow2[StringLookup.bp(-1312297978)]; }
                // The code is assigned after the category. Changing the category reloads the code
                // list and clears the code in CompanyCategory_lookupedit_EditValueChanged, so the
                // reverse order would wipe out the stored code.
                if (!PluginInterface.FormPlugin.NULL.Contains(mainRow2[StringLookup.bp(-1312296941)])) { staff_category_lookupedit.EditValue = mainRow2[StringLookup.bp(-1312296941)]; staff_category_code_lookupedit.EditValue = mainRow2[StringLookup.bp(-1312296454)]; }
                // The code is copied only when it is non-empty. The name on the next line is
                // copied only when it is longer than 3 characters, so a 3-character stored name
                // keeps the company name from the first row.
                if (!PluginInterface.FormPlugin.NULL.Contains(mainRow2[StringLookup.bp(-1312296479)]) && mainRow2[StringLookup.bp(-1312296479)].ToString().Length > 0) { CompanyCode_TextEdit.EditValue = mainRow2[StringLookup.bp(-1312296479)]; }
                if (!PluginInterface.FormPlugin.NULL.Contains(mainRow2[StringLookup.bp(-1312296500)]) && mainRow2[StringLookup.bp(-1312296500)].ToString().Length > 3) { CompanyName_Memoext.EditValue = mainRow2[StringLookup.bp(-1312296500)]; }
            }
            else
            {
                // No stored row exists for this warehouse, so the dialog ends with Cancel.
                DialogResult = DialogResult.Cancel;
                Close();
            }

            // A loaded TIN shorter than 6 characters counts as missing. For example, '12345'
            // becomes empty, while '1234567' is kept but still shows yellow, because the TIN
            // handler wants at least 8 characters.
            if (CompanyTIN_TextEdit.EditValue != null && CompanyTIN_TextEdit.EditValue.ToString().Length < 6) { CompanyTIN_TextEdit.EditValue = string.Empty; }

            PluginInterface.FormPlugin.DBRes.Fill(mainDs, StringLookup.bp(-1312338850), StringLookup.bp(-1312338458));
            // The jurisdiction code is shown only when the table holds more than one row and at
            // least one row matches the active warehouse id. With exactly one row, the field and
            // label stay hidden as InitializeComponent leaves them.
            if (mainDs.Tables[StringLookup.bp(-1312338458)].Rows.Count > 1
                                    && mainDs.Tables[StringLookup.bp(-1312338458)].Select(StringLookup.bp(-1312338473)
                                        + PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id.ToString()).Length > 0)
            {
                // The value comes from the first matching row, so when several rows match, the
                // later ones are ignored.
                JurisdictionCode_Text.EditValue = mainDs.Tables[StringLookup.bp(-1312338458)].Select(StringLookup.bp(-1312338473) + PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id.ToString())[0][StringLookup.bp(-1312297505)];
                JurisdictionCode_Text.Visible = true;
                JurisdictionCode_Label.Visible = true;
            }
        }

        /// <summary>
        /// Yellow marks a TIN under 8 trimmed characters, or one equal to a single specific value.
        /// Save enforces only the length rule, so that value can still pass Save.
        /// </summary>
        private void CompanyTIN_Text_EditValueChanged(object sender, EventArgs e)
        {
            if (CompanyTIN_TextEdit.Text.Trim().Length < 8 || CompanyTIN_TextEdit.Text.Trim() == StringLookup.bp(-1312297478))
            {
                CompanyTIN_TextEdit.Properties.Appearance.BackColor = Color.Yellow;
            }
            else
            {
                CompanyTIN_TextEdit.Properties.Appearance.BackColor = Color.White;
            }
        }

        /// <summary>
        /// Each category change reloads the code list for that category. The category value, or
        /// DBNull when it is empty, is handed to DBRes as a parameter before Fill runs the query.
        /// The code lookup is then rebound and cleared, so no code from the previous category stays
        /// selected.
        /// </summary>
        private void CompanyCategory_lookupedit_EditValueChanged(object sender, EventArgs e)
        {
            if (!PluginInterface.FormPlugin.NULL.Contains(staff_category_lookupedit.EditValue))
            {
                PluginInterface.FormPlugin.DBRes.AddParam(new SqlParameter(StringLookup.bp(-1312311874), SqlDbType.NVarChar, 50)).Value = staff_category_lookupedit.EditValue;
            }
            else
            {
                PluginInterface.FormPlugin.DBRes.AddParam(new SqlParameter(StringLookup.bp(-1312311874), SqlDbType.NVarChar, 50)).Value = DBNull.Value;
            }
            PluginInterface.FormPlugin.DBRes.Fill(mainDs, StringLookup.bp(-1312341821), CompanyCategoryTypes_TableName);
            staff_category_code_lookupedit.Properties.DataSource = mainDs.Tables[CompanyCategoryTypes_TableName];
            // Clearing the code fires the code lookup's own handler, which turns that editor
            // yellow until a new code is chosen.
            staff_category_code_lookupedit.EditValue = DBNull.Value;

            if (PluginInterface.FormPlugin.NULL.Contains(staff_category_lookupedit.EditValue))
            {
                staff_category_lookupedit.Properties.Appearance.BackColor = Color.Yellow;
            }
            else
            {
                staff_category_lookupedit.Properties.Appearance.BackColor = Color.White;
            }
        }

        /// <summary>
        /// Only recolors the editor. The code list itself is maintained by the category handler.
        /// </summary>
        private void CompanyCategoryType_lookupedit_EditValueChanged(object sender, EventArgs e)
        {
            if (PluginInterface.FormPlugin.NULL.Contains(staff_category_code_lookupedit.EditValue))
            {
                staff_category_code_lookupedit.Properties.Appearance.BackColor = Color.Yellow;
            }
            else
            {
                staff_category_code_lookupedit.Properties.Appearance.BackColor = Color.White;
            }
        }

        /// <summary>
        /// The name counts as empty when FormPlugin.NULL contains the value or when the text is
        /// only whitespace.
        /// </summary>
        private void CompanyName_Memoext_EditValueChanged(object sender, EventArgs e)
        {
            if (PluginInterface.FormPlugin.NULL.Contains(CompanyName_Memoext.EditValue) || CompanyName_Memoext.Text.Trim() == string.Empty)
            {
                CompanyName_Memoext.Properties.Appearance.BackColor = Color.Yellow;
            }
            else
            {
                CompanyName_Memoext.Properties.Appearance.BackColor = Color.White;
            }
        }

        /// <summary>
        /// Every failing rule adds its message to err_msg, so the user sees all problems at once
        /// and nothing is written unless all rules pass. After that, the local update runs first
        /// and the web registration only after it succeeds.
        /// </summary>
        private void SaveButton_Click(object sender, EventArgs e)
        {
            string err_msg = string.Empty;

            // Uses the same 8-character threshold as the TIN highlight. Whitespace does not count,
            // so ' 1234567 ' fails.
            if (CompanyTIN_TextEdit.Text.Trim().Length < 8) { err_msg += StringLookup.bp(-1312338485); }
            if (PluginInterface.FormPlugin.NULL.Contains(staff_category_lookupedit.EditValue)) { err_msg += StringLookup.bp(-1312341545); }
            if (PluginInterface.FormPlugin.NULL.Contains(staff_category_code_lookupedit.EditValue)) { err_msg += StringLookup.bp(-1312341602); }
            if (PluginInterface.FormPlugin.NULL.Contains(CompanyCode_TextEdit.EditValue) || CompanyCode_TextEdit.EditValue.ToString().Trim() == string.Empty) { err_msg += StringLookup.bp(-1312338604); }
            if (CompanyName_Memoext.Text.Trim() == string.Empty) { err_msg += StringLookup.bp(-1312341663); }
            // The legal-person box must be ticked. An unticked box always blocks saving.
            if (!isLegalPerson_Checkedit.Checked) { err_msg += StringLookup.bp(-1312338663); }

            // Stops here with all collected messages shown in one call.
            if (err_msg != string.Empty) { PluginInterface.FormPlugin.SetOrShowErrMsg(err_msg); return; }

            // The update is keyed by the active warehouse id appended to the command text. Text
            // values go through ConvertAsciiToUnicode, so accented Latin input is stored as
            // Cyrillic.
            SqlCommand cmd = new SqlCommand(StringLookup.bp(-1312337288) + PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id.ToString(), Conn);
            cmd.Parameters.Add(StringLookup.bp(-1312307560), SqlDbType.NVarChar, 50).Value = ConvertAsciiToUnicode(CompanyTIN_TextEdit.EditValue.ToString().Trim());
            cmd.Parameters.Add(StringLookup.bp(-1312311874), SqlDbType.NVarChar, 50).Value = staff_category_lookupedit.EditValue;
            cmd.Parameters.Add(StringLookup.bp(-1312311900), SqlDbType.NVarChar, 50).Value = staff_category_code_lookupedit.EditValue;
            // Sends DBNull when the code editor holds no value; otherwise sends its trimmed,
            // converted text.
            if (CompanyCode_TextEdit.EditValue != null && CompanyCode_TextEdit.EditValue != DBNull.Value)
            {
                cmd.Parameters.Add(StringLookup.bp(-1312306135), SqlDbType.NVarChar, 50).Value = ConvertAsciiToUnicode(CompanyCode_TextEdit.EditValue.ToString().Trim());
            }
            else
            {
                cmd.Parameters.Add(StringLookup.bp(-1312306135), SqlDbType.NVarChar, 50).Value = DBNull.Value;
            }
            // The name parameter allows 500 characters, against 50 for the other text parameters.
            cmd.Parameters.Add(StringLookup.bp(-1312311926), SqlDbType.NVarChar, 500).Value = ConvertAsciiToUnicode(CompanyName_Memoext.EditValue.ToString().Trim());

            // Any exception is caught here, not only SqlException. The command is cleared and
            // disposed on both paths, and the web call is skipped when the local write fails.
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                cmd.Parameters.Clear(); cmd.Dispose();
                PluginInterface.FormPlugin.SetOrShowErrMsg(StringLookup.bp(-1312340400) + ex.Message); return;
            }

            cmd.Parameters.Clear(); cmd.Dispose();

            // The work delegate writes this flag and the completion delegate reads it, which
            // relies on ShowLoading running them in that order.
            bool Succeeded = false;
            // The first delegate does the web call. The second closes the dialog with OK when the
            // service took the registration, or reports the refusal and re-runs the Shown handler
            // to reload the fields; the third sets the dialog result to Cancel.
            PluginInterface.FormPlugin.ShowLoading(delegate()
            {
                // Sends the TIN as it stands in the editor, without the trim and conversion
                // applied to the stored value.
                Succeeded = RegisterWarehouseToEmBainuu(CompanyTIN_TextEdit.EditValue.ToString(), Conn.Database, PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id);
            }, delegate()
            {
                // On refusal, reports the error and reloads the fields from the database. The
                // dialog stays open so the user can try again.
                if (Succeeded) { DialogResult = DialogResult.OK; return; }
                PluginInterface.FormPlugin.SetOrShowErrMsg(StringLookup.bp(-1312340400));
                FOA_SetEmBainuu_Shown(null, new EventArgs());
            }, delegate() { CancelDialog(); }, StringLookup.bp(-1312340477));
        }

        /// <summary>
        /// Builds the result one character at a time through AsciiToUnicodeChar. Characters without
        /// a mapping pass through unchanged, so 'Àáâ 12' becomes 'Абв 12' and text already in
        /// Cyrillic is left as it is. A null argument throws on Length.
        /// </summary>
        public string ConvertAsciiToUnicode(string StringForConvert)
        {
            string ConvertedString = string.Empty;
            for (int i = 0; i < StringForConvert.Length; i++)
            {
                ConvertedString += AsciiToUnicodeChar(StringForConvert[i]).ToString();
            }
            return ConvertedString;
        }

        /// <summary>
        /// Converts in the opposite direction through UnicodeToAsciiChar. For example, 'Абв 12'
        /// becomes 'Àáâ 12'.
        /// </summary>
        public string ConvertUnicodeToAscii(string StringForConvert)
        {
            string ConvertedString = string.Empty;
            for (int i = 0; i < StringForConvert.Length; i++)
            {
                ConvertedString += UnicodeToAsciiChar(StringForConvert[i]).ToString();
            }
            return ConvertedString;
        }

        /// <summary>
        /// A fixed one-to-one table from accented Latin-1 letters to Cyrillic letters, plus '¹' to
        /// '№' and '¥' to '₮'. Any other character, including digits and plain Latin letters, is
        /// returned unchanged. Every pair here appears reversed in UnicodeToAsciiChar.
        /// </summary>
        public char AsciiToUnicodeChar(char chr)
        {
            char unicodeChar = chr;
            switch (chr)
            {
                case 'à': { unicodeChar = 'а'; break; }
                case 'á': { unicodeChar = 'б'; break; }
                case 'â': { unicodeChar = 'в'; break; }
                case 'ã': { unicodeChar = 'г'; break; }
                case 'ä': { unicodeChar = 'д'; break; }
                case 'å': { unicodeChar = 'е'; break; }
                case '¸': { unicodeChar = 'ё'; break; }
                case 'æ': { unicodeChar = 'ж'; break; }
                case 'ç': { unicodeChar = 'з'; break; }
                case 'è': { unicodeChar = 'и'; break; }
                case 'é': { unicodeChar = 'й'; break; }
                case 'ê': { unicodeChar = 'к'; break; }
                case 'ë': { unicodeChar = 'л'; break; }
                case 'ì': { unicodeChar = 'м'; break; }
                case 'í': { unicodeChar = 'н'; break; }
                case 'î': { unicodeChar = 'о'; break; }
                case 'º': { unicodeChar = 'ө'; break; }
                case 'ï': { unicodeChar = 'п'; break; }
                case 'ð': { unicodeChar = 'р'; break; }
                case 'ñ': { unicodeChar = 'с'; break; }
                case 'ò': { unicodeChar = 'т'; break; }
                case 'ó': { unicodeChar = 'у'; break; }
                case '¿': { unicodeChar = 'ү'; break; }
                case 'ô': { unicodeChar = 'ф'; break; }
                case 'õ': { unicodeChar = 'х'; break; }
                case 'ö': { unicodeChar = 'ц'; break; }
                case '÷': { unicodeChar = 'ч'; break; }
                case 'ø': { unicodeChar = 'ш'; break; }
                case 'ù': { unicodeChar = 'щ'; break; }
                case 'ú': { unicodeChar = 'ъ'; break; }
                case 'û': { unicodeChar = 'ы'; break; }
                case 'ü': { unicodeChar = 'ь'; break; }
                case 'ý': { unicodeChar = 'э'; break; }
                case 'þ': { unicodeChar = 'ю'; break; }
                case 'ÿ': { unicodeChar = 'я'; break; }

                // The upper-case block follows the same letter order as the lower-case block
                // above.
                case 'À': { unicodeChar = 'А'; break; }
                case 'Á': { unicodeChar = 'Б'; break; }
                case 'Â': { unicodeChar = 'В'; break; }
                case 'Ã': { unicodeChar = 'Г'; break; }
                case 'Ä': { unicodeChar = 'Д'; break; }
                case 'Å': { unicodeChar = 'Е'; break; }
                case '¨': { unicodeChar = 'Ё'; break; }
                case 'Æ': { unicodeChar = 'Ж'; break; }
                case 'Ç': { unicodeChar = 'З'; break; }
                case 'È': { unicodeChar = 'И'; break; }
                case 'É': { unicodeChar = 'Й'; break; }
                case 'Ê': { unicodeChar = 'К'; break; }
                case 'Ë': { unicodeChar = 'Л'; break; }
                case 'Ì': { unicodeChar = 'М'; break; }
                case 'Í': { unicodeChar = 'Н'; break; }
                case 'Î': { unicodeChar = 'О'; break; }
                case 'ª': { unicodeChar = 'Ө'; break; }
                case 'Ï': { unicodeChar = 'П'; break; }
                case 'Ð': { unicodeChar = 'Р'; break; }
                case 'Ñ': { unicodeChar = 'С'; break; }
                case 'Ò': { unicodeChar = 'Т'; break; }
                case 'Ó': { unicodeChar = 'У'; break; }
                case '¯': { unicodeChar = 'Ү'; break; }
                case 'Ô': { unicodeChar = 'Ф'; break; }
                case 'Õ': { unicodeChar = 'Х'; break; }
                case 'Ö': { unicodeChar = 'Ц'; break; }
                case '×': { unicodeChar = 'Ч'; break; }
                case 'Ø': { unicodeChar = 'Ш'; break; }
                case 'Ù': { unicodeChar = 'Щ'; break; }
                case 'Ú': { unicodeChar = 'Ъ'; break; }
                case 'Û': { unicodeChar = 'Ы'; break; }
                case 'Ü': { unicodeChar = 'Ь'; break; }
                case 'Ý': { unicodeChar = 'Э'; break; }
                case 'Þ': { unicodeChar = 'Ю'; break; }
                case 'ß': { unicodeChar = 'Я'; break; }
                // The remaining punctuation cases return the same character, which is also what
                // the default path gives. Only '¹' and '¥' actually change.
                case '=': { unicodeChar = '='; break; }
                case '¹': { unicodeChar = '№'; break; }
                case '-': { unicodeChar = '-'; break; }
                case '"': { unicodeChar = '"'; break; }
                case '¥': { unicodeChar = '₮'; break; }
                case ':': { unicodeChar = ':'; break; }
                case '.': { unicodeChar = '.'; break; }
                case '_': { unicodeChar = '_'; break; }
                case ',': { unicodeChar = ','; break; }
                case '%': { unicodeChar = '%'; break; }
                case '?': { unicodeChar = '?'; break; }
            }
            return unicodeChar;
        }

        /// <summary>
        /// The reverse of AsciiToUnicodeChar: each Cyrillic letter, '№' and '₮' map back to their
        /// Latin-1 partners, and everything else is returned as given.
        /// </summary>
        public char UnicodeToAsciiChar(char chr)
        {
            char asciiChar = chr;
            switch (chr)
            {
                case 'а': { asciiChar = 'à'; break; }
                case 'б': { asciiChar = 'á'; break; }
                case 'в': { asciiChar = 'â'; break; }
                case 'г': { asciiChar = 'ã'; break; }
                case 'д': { asciiChar = 'ä'; break; }
                case 'е': { asciiChar = 'å'; break; }
                case 'ё': { asciiChar = '¸'; break; }
                case 'ж': { asciiChar = 'æ'; break; }
                case 'з': { asciiChar = 'ç'; break; }
                case 'и': { asciiChar = 'è'; break; }
                case 'й': { asciiChar = 'é'; break; }
                case 'к': { asciiChar = 'ê'; break; }
                case 'л': { asciiChar = 'ë'; break; }
                case 'м': { asciiChar = 'ì'; break; }
                case 'н': { asciiChar = 'í'; break; }
                case 'о': { asciiChar = 'î'; break; }
                case 'ө': { asciiChar = 'º'; break; }
                case 'п': { asciiChar = 'ï'; break; }
                case 'р': { asciiChar = 'ð'; break; }
                case 'с': { asciiChar = 'ñ'; break; }
                case 'т': { asciiChar = 'ò'; break; }
                case 'у': { asciiChar = 'ó'; break; }
                case 'ү': { asciiChar = '¿'; break; }
                case 'ф': { asciiChar = 'ô'; break; }
                case 'х': { asciiChar = 'õ'; break; }
                case 'ц': { asciiChar = 'ö'; break; }
                case 'ч': { asciiChar = '÷'; break; }
                case 'ш': { asciiChar = 'ø'; break; }
                case 'щ': { asciiChar = 'ù'; break; }
                case 'ъ': { asciiChar = 'ú'; break; }
                case 'ы': { asciiChar = 'û'; break; }
                case 'ь': { asciiChar = 'ü'; break; }
                case 'э': { asciiChar = 'ý'; break; }
                case 'ю': { asciiChar = 'þ'; break; }
                case 'я': { asciiChar = 'ÿ'; break; }

                case 'А': { asciiChar = 'À'; break; }
                case 'Б': { asciiChar = 'Á'; break; }
                case 'В': { asciiChar = 'Â'; break; }
                case 'Г': { asciiChar = 'Ã'; break; }
                case 'Д': { asciiChar = 'Ä'; break; }
                case 'Е': { asciiChar = 'Å'; break; }
                case 'Ё': { asciiChar = '¨'; break; }
                case 'Ж': { asciiChar = 'Æ'; break; }
                case 'З': { asciiChar = 'Ç'; break; }
                case 'И': { asciiChar = 'È'; break; }
                case 'Й': { asciiChar = 'É'; break; }
                case 'К': { asciiChar = 'Ê'; break; }
                case 'Л': { asciiChar = 'Ë'; break; }
                case 'М': { asciiChar = 'Ì'; break; }
                case 'Н': { asciiChar = 'Í'; break; }
                case 'О': { asciiChar = 'Î'; break; }
                case 'Ө': { asciiChar = 'ª'; break; }
                case 'П': { asciiChar = 'Ï'; break; }
                case 'Р': { asciiChar = 'Ð'; break; }
                case 'С': { asciiChar = 'Ñ'; break; }
                case 'Т': { asciiChar = 'Ò'; break; }
                case 'У': { asciiChar = 'Ó'; break; }
                case 'Ү': { asciiChar = '¯'; break; }
                case 'Ф': { asciiChar = 'Ô'; break; }
                case 'Х': { asciiChar = 'Õ'; break; }
                case 'Ц': { asciiChar = 'Ö'; break; }
                case 'Ч': { asciiChar = '×'; break; }
                case 'Ш': { asciiChar = 'Ø'; break; }
                case 'Щ': { asciiChar = 'Ù'; break; }
                case 'Ъ': { asciiChar = 'Ú'; break; }
                case 'Ы': { asciiChar = 'Û'; break; }
                case 'Ь': { asciiChar = 'Ü'; break; }
                case 'Э': { asciiChar = 'Ý'; break; }
                case 'Ю': { asciiChar = 'Þ'; break; }
                case 'Я': { asciiChar = 'ß'; break; }
                case '=': { asciiChar = '='; break; }
                case '№': { asciiChar = '¹'; break; }
                case '-': { asciiChar = '-'; break; }
                case '"': { asciiChar = '"'; break; }
                case '₮': { asciiChar = '¥'; break; }
                case ':': { asciiChar = ':'; break; }
                case '.': { asciiChar = '.'; break; }
                case '_': { asciiChar = '_'; break; }
                case ',': { asciiChar = ','; break; }
                case '%': { asciiChar = '%'; break; }
                case '?': { asciiChar = '?'; break; }
            }
            return asciiChar;
        }

        /// <summary>
        /// Yellow only for empty text. The regex mask set in InitializeComponent limits what can be
        /// typed.
        /// </summary>
        private void CompanyCode_TextEdit_EditValueChanged(object sender, EventArgs e)
        {
            if (CompanyCode_TextEdit.Text.Trim().Length == 0)
            {
                CompanyCode_TextEdit.Properties.Appearance.BackColor = Color.Yellow;
            }
            else
            {
                CompanyCode_TextEdit.Properties.Appearance.BackColor = Color.White;
            }
        }

        /// <summary>
        /// Hands the stored target to Process.Start, which opens it through the shell. No exception
        /// is caught here.
        /// </summary>
        private void EBarimtWebsite_Label_Click(object sender, EventArgs e)
        {
            System.Diagnostics.Process.Start(StringLookup.bp(-1312336969));
        }

        /// <summary>
        /// Delete runs in this order: confirmation form, local delete command, then remote removal
        /// under ShowLoading. The confirmation form gets the same Conn and is disposed on both
        /// paths.
        /// </summary>
        private void DeleteWarehouseButton_Click(object sender, EventArgs e)
        {
            FOA_SetEmBainuu_Ask askFrm = new FOA_SetEmBainuu_Ask();
            askFrm.Conn = Conn;
            if (askFrm.ShowDialog() != DialogResult.OK)
            {
                askFrm.Dispose(); return;
            }
            askFrm.Dispose();

            // The delete command is keyed by the active warehouse id appended to the command text.
            SqlCommand cmd = new SqlCommand(StringLookup.bp(-1312337015)
                                    + PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id.ToString(), Conn);
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (SqlException Ex)
            {
                // A SqlException stops the flow before the web call, so remote removal follows
                // only a successful local delete. Other exception types are not caught here.
                MessageBox.Show(this, StringLookup.bp(-1312337077) + Ex.Message);
                return;
            }

            // The work delegate removes the warehouse remotely, the completion delegate shows the
            // removal message and closes with OK, and the third delegate closes with Cancel.
            PluginInterface.FormPlugin.ShowLoading(delegate ()
            {
                RemoveCurrentWarehouseFromEmBainuu();
            }, delegate ()
            {
                ShowWarehouseRemovedMessage();
            }, delegate ()
            {
                CancelDialog();
            }, StringLookup.bp(-1312340477));
        }

        /// <summary>
        /// Public static entry that forwards to the core, so other code can register a warehouse
        /// without creating the form.
        /// </summary>
        public static bool RegisterWarehouseToEmBainuu(string regno, string db_name, int warehouse_id)
        {
            return FOA_SetEmBainuu.RegisterWarehouseToEmBainuuCore(regno, db_name, warehouse_id);
        }

        /// <summary>
        /// Sends a serialized exec_sql_input to the web API: a target database name, the
        /// registration query, and three parameters (regno and db_name with size 50, warehouse_id
        /// with size 0). The answer is read as a JSON array of rows. Returns true only when the
        /// first cell of the first row is not the marker value and converts to true, so '[[true]]'
        /// and '[[1]]' give true, while '[]' or an empty response give false.
        /// </summary>
        private static bool RegisterWarehouseToEmBainuuCore(string regno, string db_name, int warehouse_id)
        {
            bool returned = false;
            PluginInterface.FormPlugin.exec_sql_input sql_exec = new PluginInterface.FormPlugin.exec_sql_input();
            sql_exec.db_name = StringLookup.bp(-1312337704);
            sql_exec.query = StringLookup.bp(-1312337725);
            sql_exec.add_param(StringLookup.bp(-1312309161), StringLookup.bp(-1312307545), 50, regno);
            sql_exec.add_param(StringLookup.bp(-1312308199), StringLookup.bp(-1312307545), 50, db_name);
            sql_exec.add_param(StringLookup.bp(-1312309174), StringLookup.bp(-1312307654), 0, warehouse_id);
            string response = PluginInterface.FormPlugin.GetResultFromWebapi(StringLookup.bp(-1312293267), Newtonsoft.Json.JsonConvert.SerializeObject(sql_exec), StringLookup.bp(-1312337500), false);

            // The request's parameters and query are cleared once the answer has been captured in
            // response.
            if (sql_exec.sql_params != null) { sql_exec.sql_params.Clear(); }

            sql_exec.query = string.Empty;

            // Responses equal to one marker value, or empty, skip parsing and return false. Any
            // other text that is not a JSON array of arrays makes DeserializeObject throw, and
            // nothing here catches it.
            if (response != StringLookup.bp(-1312293354) && response != string.Empty)
            {
                List<List<Object>> jsonResult = Newtonsoft.Json.JsonConvert.DeserializeObject<List<List<Object>>>(response);
                if (jsonResult.Count > 0 && jsonResult[0].Count > 0 && jsonResult[0][0].ToString() != StringLookup.bp(-1312315587))
                {
                    // Convert.ToBoolean accepts a bool, a 'True' or 'False' string, or a number,
                    // where non-zero is true. Any other string, such as 'yes', throws
                    // FormatException.
                    returned = Convert.ToBoolean(jsonResult[0][0]);
                }
            }
            return returned;
        }

        /// <summary>
        /// Public static entry that forwards to the core.
        /// </summary>
        public static bool RemoveWarehouseFromEmBainuu(string regno, string db_name, int warehouse_id)
        {
            return FOA_SetEmBainuu.RemoveWarehouseFromEmBainuuCore(regno, db_name, warehouse_id);
        }

        /// <summary>
        /// Builds the same request as registration but with the removal query. Success is judged
        /// only by the response differing from one marker value, so an empty response also returns
        /// true.
        /// </summary>
        private static bool RemoveWarehouseFromEmBainuuCore(string regno, string db_name, int warehouse_id)
        {
            PluginInterface.FormPlugin.exec_sql_input sql_exec = new PluginInterface.FormPlugin.exec_sql_input();
            sql_exec.db_name = StringLookup.bp(-1312337704);
            sql_exec.query = StringLookup.bp(-1312337571);
            sql_exec.add_param(StringLookup.bp(-1312309161), StringLookup.bp(-1312307545), 50, regno);
            sql_exec.add_param(StringLookup.bp(-1312308199), StringLookup.bp(-1312307545), 50, db_name);
            sql_exec.add_param(StringLookup.bp(-1312309174), StringLookup.bp(-1312307654), 0, warehouse_id);
            string response = PluginInterface.FormPlugin.GetResultFromWebapi(StringLookup.bp(-1312293267), Newtonsoft.Json.JsonConvert.SerializeObject(sql_exec), StringLookup.bp(-1312337500), false);

            if (sql_exec.sql_params != null) { sql_exec.sql_params.Clear(); }

            sql_exec.query = string.Empty;

            if (response == StringLookup.bp(-1312293354))
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Runs a command for the active warehouse and closes with OK without calling the web
        /// service. On SqlException the dialog stays open after the message.
        /// </summary>
        private void SkipButton_Click(object sender, EventArgs e)
        {
            SqlCommand cmd = new SqlCommand(StringLookup.bp(-1312336182) + PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id.ToString(), Conn);
            try
            {
                cmd.ExecuteNonQuery();
            }
            catch (SqlException Ex)
            {
                MessageBox.Show(this, StringLookup.bp(-1312337077) + Ex.Message);
                return;
            }

            // Setting DialogResult closes the modal dialog.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Joins the help lines with newlines, leaving a blank line after the first line and
        /// another before the last two.
        /// </summary>
        private void SetEmBainuu_More_Info(object sender, EventArgs e)
        {
            MessageBox.Show(this, StringLookup.bp(-1312336274)   + System.Environment.NewLine
                + System.Environment.NewLine
                + StringLookup.bp(-1312336053)       + System.Environment.NewLine
                + StringLookup.bp(-1312336666)       + System.Environment.NewLine
                + StringLookup.bp(-1312336773)       + System.Environment.NewLine
                + StringLookup.bp(-1312336428)       + System.Environment.NewLine
                + StringLookup.bp(-1312336625)       + System.Environment.NewLine
                + System.Environment.NewLine
                + StringLookup.bp(-1312335198)       + System.Environment.NewLine
                + StringLookup.bp(-1312335295));
        }

        /// <summary>
        /// Disposes the components container only on explicit disposal; the child controls are
        /// released by base.Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds and places the controls. Settings that affect behavior: the required editors
        /// start yellow, and the jurisdiction field and label start hidden. Enter triggers Save
        /// through AcceptButton, while Esc, CancelFormButton and CloseButton end the dialog with
        /// Cancel. The form has no border, and Load and Shown are wired at the end.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FOA_SetEmBainuu));
            mainPanel = new Panel();
            Logo_Panel = new Panel();
            CloseButton = new Button();
            JurisdictionCode_Text = new DevExpress.XtraEditors.TextEdit();
            JurisdictionCode_Label = new DevExpress.XtraEditors.LabelControl();
            Info1_Label = new DevExpress.XtraEditors.LabelControl();
            Info3_Label = new DevExpress.XtraEditors.LabelControl();
            Info2_Label = new DevExpress.XtraEditors.LabelControl();
            EBarimtWebsite_Label = new DevExpress.XtraEditors.LabelControl();
            Title_Label = new DevExpress.XtraEditors.LabelControl();
            isLegalPerson_Checkedit = new DevExpress.XtraEditors.CheckEdit();
            buttons_Panel = new Panel();
            SkipButton = new DevExpress.XtraEditors.SimpleButton();
            DeleteWarehouseButton = new DevExpress.XtraEditors.SimpleButton();
            CancelFormButton = new DevExpress.XtraEditors.SimpleButton();
            SaveButton = new DevExpress.XtraEditors.SimpleButton();
            CompanyCode_Label = new DevExpress.XtraEditors.LabelControl();
            CompanyTIN_TextEdit = new DevExpress.XtraEditors.TextEdit();
            CompanyCode_TextEdit = new DevExpress.XtraEditors.TextEdit();
            CompanyCategory_Label = new DevExpress.XtraEditors.LabelControl();
            staff_category_lookupedit = new DevExpress.XtraEditors.LookUpEdit();
            CompanyTIN_Label = new DevExpress.XtraEditors.LabelControl();
            CompanyCategoryType_Label = new DevExpress.XtraEditors.LabelControl();
            CompanyName_Memoext = new DevExpress.XtraEditors.MemoEdit();
            staff_category_code_lookupedit = new DevExpress.XtraEditors.LookUpEdit();
            CompanyName_Label = new DevExpress.XtraEditors.LabelControl();
            MoreInfoButton = new DevExpress.XtraEditors.SimpleButton();
            mainPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)JurisdictionCode_Text.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)isLegalPerson_Checkedit.Properties).BeginInit();
            buttons_Panel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)CompanyTIN_TextEdit.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)CompanyCode_TextEdit.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)staff_category_lookupedit.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)CompanyName_Memoext.Properties).BeginInit();
            ((System.ComponentModel.ISupportInitialize)staff_category_code_lookupedit.Properties).BeginInit();
            SuspendLayout();
            // 
            // mainPanel
            // 
            mainPanel.BackColor = Color.White;
            mainPanel.BorderStyle = BorderStyle.FixedSingle;
            mainPanel.Controls.Add(MoreInfoButton);
            mainPanel.Controls.Add(Logo_Panel);
            mainPanel.Controls.Add(CloseButton);
            mainPanel.Controls.Add(JurisdictionCode_Text);
            mainPanel.Controls.Add(JurisdictionCode_Label);
            mainPanel.Controls.Add(Info1_Label);
            mainPanel.Controls.Add(Info3_Label);
            mainPanel.Controls.Add(Info2_Label);
            mainPanel.Controls.Add(EBarimtWebsite_Label);
            mainPanel.Controls.Add(Title_Label);
            mainPanel.Controls.Add(isLegalPerson_Checkedit);
            mainPanel.Controls.Add(buttons_Panel);
            mainPanel.Controls.Add(CompanyCode_Label);
            mainPanel.Controls.Add(CompanyTIN_TextEdit);
            mainPanel.Controls.Add(CompanyCode_TextEdit);
            mainPanel.Controls.Add(CompanyCategory_Label);
            mainPanel.Controls.Add(staff_category_lookupedit);
            mainPanel.Controls.Add(CompanyTIN_Label);
            mainPanel.Controls.Add(CompanyCategoryType_Label);
            mainPanel.Controls.Add(CompanyName_Memoext);
            mainPanel.Controls.Add(staff_category_code_lookupedit);
            mainPanel.Controls.Add(CompanyName_Label);
            mainPanel.Dock = DockStyle.Fill;
            mainPanel.Location = new Point(0, 0);
            mainPanel.Name = StringLookup.bp(-1312340025);
            mainPanel.Size = new Size(734, 410);
            mainPanel.TabIndex = 0;
            // 
            // Logo_Panel
            // 
            Logo_Panel.BackgroundImage = (Image)resources.GetObject(StringLookup.bp(-1312334910));
            Logo_Panel.BackgroundImageLayout = ImageLayout.Center;
            Logo_Panel.Location = new Point(107, 34);
            Logo_Panel.Name = StringLookup.bp(-1312340121);
            Logo_Panel.Size = new Size(167, 52);
            Logo_Panel.TabIndex = 65;
            // 
            // CloseButton
            // 
            CloseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            CloseButton.DialogResult = DialogResult.Cancel;
            CloseButton.Image = (Image)resources.GetObject(StringLookup.bp(-1312339053));
            CloseButton.Location = new Point(705, 3);
            CloseButton.Name = StringLookup.bp(-1312339073);
            CloseButton.Size = new Size(24, 23);
            CloseButton.TabIndex = 64;
            CloseButton.UseVisualStyleBackColor = true;
            // 
            // JurisdictionCode_Text
            // 
            JurisdictionCode_Text.EditValue = string.Empty;
            JurisdictionCode_Text.Location = new Point(489, 224);
            JurisdictionCode_Text.Name = StringLookup.bp(-1312334939);
            JurisdictionCode_Text.Properties.Appearance.BackColor = Color.White;
            JurisdictionCode_Text.Properties.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f);
            JurisdictionCode_Text.Properties.Appearance.Options.UseBackColor = true;
            JurisdictionCode_Text.Properties.Appearance.Options.UseFont = true;
            JurisdictionCode_Text.Properties.ReadOnly = true;
            JurisdictionCode_Text.Size = new Size(146, 22);
            JurisdictionCode_Text.TabIndex = 63;
            JurisdictionCode_Text.Visible = false;
            // 
            // JurisdictionCode_Label
            // 
            JurisdictionCode_Label.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f);
            JurisdictionCode_Label.Appearance.ForeColor = Color.Navy;
            JurisdictionCode_Label.Location = new Point(394, 226);
            JurisdictionCode_Label.Name = StringLookup.bp(-1312334957);
            JurisdictionCode_Label.Size = new Size(92, 16);
            JurisdictionCode_Label.TabIndex = 62;
            JurisdictionCode_Label.Text = StringLookup.bp(-1312334975);
            JurisdictionCode_Label.Visible = false;
            // 
            // Info1_Label
            // 
            Info1_Label.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f);
            Info1_Label.Appearance.ForeColor = Color.DarkOrchid;
            Info1_Label.LineColor = Color.Red;
            Info1_Label.LineLocation = DevExpress.XtraEditors.LineLocation.Bottom;
            Info1_Label.LineOrientation = DevExpress.XtraEditors.LabelLineOrientation.Horizontal;
            Info1_Label.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            Info1_Label.Location = new Point(217, 112);
            Info1_Label.Name = StringLookup.bp(-1312335010);
            Info1_Label.Size = new Size(78, 16);
            Info1_Label.TabIndex = 61;
            Info1_Label.Text = StringLookup.bp(-1312335031);
            // 
            // Info3_Label
            // 
            Info3_Label.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f);
            Info3_Label.Appearance.ForeColor = Color.DarkOrchid;
            Info3_Label.LineColor = Color.Red;
            Info3_Label.LineLocation = DevExpress.XtraEditors.LineLocation.Bottom;
            Info3_Label.LineOrientation = DevExpress.XtraEditors.LabelLineOrientation.Horizontal;
            Info3_Label.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            Info3_Label.Location = new Point(366, 112);
            Info3_Label.Name = StringLookup.bp(-1312335049);
            Info3_Label.Size = new Size(157, 16);
            Info3_Label.TabIndex = 60;
            Info3_Label.Text = StringLookup.bp(-1312335069);
            // 
            // Info2_Label
            // 
            Info2_Label.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f);
            Info2_Label.Appearance.ForeColor = Color.DarkOrchid;
            Info2_Label.LineColor = Color.Red;
            Info2_Label.LineLocation = DevExpress.XtraEditors.LineLocation.Bottom;
            Info2_Label.LineOrientation = DevExpress.XtraEditors.LabelLineOrientation.Horizontal;
            Info2_Label.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            Info2_Label.Location = new Point(301, 112);
            Info2_Label.Name = StringLookup.bp(-1312335636);
            Info2_Label.Size = new Size(59, 16);
            Info2_Label.TabIndex = 59;
            Info2_Label.Text = StringLookup.bp(-1312335656);
            // 
            // EBarimtWebsite_Label
            // 
            EBarimtWebsite_Label.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f);
            EBarimtWebsite_Label.Appearance.ForeColor = Color.Navy;
            EBarimtWebsite_Label.Cursor = Cursors.Hand;
            EBarimtWebsite_Label.LineColor = Color.Red;
            EBarimtWebsite_Label.LineLocation = DevExpress.XtraEditors.LineLocation.Bottom;
            EBarimtWebsite_Label.LineOrientation = DevExpress.XtraEditors.LabelLineOrientation.Horizontal;
            EBarimtWebsite_Label.LineStyle = System.Drawing.Drawing2D.DashStyle.Dash;
            EBarimtWebsite_Label.Location = new Point(263, 159);
            EBarimtWebsite_Label.Name = StringLookup.bp(-1312335681);
            EBarimtWebsite_Label.Size = new Size(203, 16);
            EBarimtWebsite_Label.TabIndex = 57;
            EBarimtWebsite_Label.Text = StringLookup.bp(-1312335696);
            EBarimtWebsite_Label.Click += new EventHandler(EBarimtWebsite_Label_Click);
            // 
            // Title_Label
            // 
            Title_Label.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f, FontStyle.Bold);
            Title_Label.Appearance.ForeColor = Color.Navy;
            Title_Label.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            Title_Label.Location = new Point(280, 54);
            Title_Label.Name = StringLookup.bp(-1312335765);
            Title_Label.Size = new Size(301, 16);
            Title_Label.TabIndex = 54;
            Title_Label.Text = StringLookup.bp(-1312335785);
            // 
            // isLegalPerson_Checkedit
            // 
            isLegalPerson_Checkedit.Location = new Point(162, 178);
            isLegalPerson_Checkedit.Name = StringLookup.bp(-1312335862);
            isLegalPerson_Checkedit.Properties.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f, FontStyle.Bold);
            isLegalPerson_Checkedit.Properties.Appearance.ForeColor = Color.Black;
            isLegalPerson_Checkedit.Properties.Appearance.Options.UseFont = true;
            isLegalPerson_Checkedit.Properties.Appearance.Options.UseForeColor = true;
            isLegalPerson_Checkedit.Properties.Appearance.Options.UseTextOptions = true;
            isLegalPerson_Checkedit.Properties.Appearance.TextOptions.WordWrap = DevExpress.Utils.WordWrap.Wrap;
            isLegalPerson_Checkedit.Properties.AutoWidth = true;
            isLegalPerson_Checkedit.Properties.Caption = StringLookup.bp(-1312335364);
            isLegalPerson_Checkedit.Size = new Size(497, 20);
            isLegalPerson_Checkedit.TabIndex = 53;
            // 
            // buttons_Panel
            // 
            buttons_Panel.BackColor = Color.Honeydew;
            buttons_Panel.Controls.Add(SkipButton);
            buttons_Panel.Controls.Add(DeleteWarehouseButton);
            buttons_Panel.Controls.Add(CancelFormButton);
            buttons_Panel.Controls.Add(SaveButton);
            buttons_Panel.Dock = DockStyle.Bottom;
            buttons_Panel.Location = new Point(0, 366);
            buttons_Panel.Name = StringLookup.bp(-1312338978);
            buttons_Panel.Size = new Size(732, 42);
            buttons_Panel.TabIndex = 1;
            // 
            // SkipButton
            // 
            SkipButton.Appearance.BackColor = Color.White;
            SkipButton.Appearance.BackColor2 = Color.White;
            SkipButton.Appearance.BorderColor = Color.White;
            SkipButton.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f);
            SkipButton.Appearance.Options.UseBackColor = true;
            SkipButton.Appearance.Options.UseBorderColor = true;
            SkipButton.Appearance.Options.UseFont = true;
            SkipButton.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            SkipButton.Location = new Point(301, 8);
            SkipButton.Name = StringLookup.bp(-1312335503);
            SkipButton.Size = new Size(104, 23);
            SkipButton.TabIndex = 4;
            SkipButton.Text = StringLookup.bp(-1312335521);
            SkipButton.Click += new EventHandler(SkipButton_Click);
            // 
            // DeleteWarehouseButton
            // 
            DeleteWarehouseButton.Appearance.BackColor = Color.White;
            DeleteWarehouseButton.Appearance.BackColor2 = Color.White;
            DeleteWarehouseButton.Appearance.BorderColor = Color.White;
            DeleteWarehouseButton.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f);
            DeleteWarehouseButton.Appearance.Options.UseBackColor = true;
            DeleteWarehouseButton.Appearance.Options.UseBorderColor = true;
            DeleteWarehouseButton.Appearance.Options.UseFont = true;
            DeleteWarehouseButton.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            DeleteWarehouseButton.Location = new Point(496, 8);
            DeleteWarehouseButton.Name = StringLookup.bp(-1312335550);
            DeleteWarehouseButton.Size = new Size(81, 23);
            DeleteWarehouseButton.TabIndex = 3;
            DeleteWarehouseButton.Text = StringLookup.bp(-1312335578);
            DeleteWarehouseButton.ToolTip = StringLookup.bp(-1312335603);
            DeleteWarehouseButton.Click += new EventHandler(DeleteWarehouseButton_Click);
            // 
            // CancelFormButton
            // 
            CancelFormButton.Appearance.BackColor = Color.White;
            CancelFormButton.Appearance.BackColor2 = Color.White;
            CancelFormButton.Appearance.BorderColor = Color.White;
            CancelFormButton.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f);
            CancelFormButton.Appearance.Options.UseBackColor = true;
            CancelFormButton.Appearance.Options.UseBorderColor = true;
            CancelFormButton.Appearance.Options.UseFont = true;
            CancelFormButton.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            CancelFormButton.DialogResult = DialogResult.Cancel;
            CancelFormButton.Location = new Point(411, 8);
            CancelFormButton.Name = StringLookup.bp(-1312338991);
            CancelFormButton.Size = new Size(79, 23);
            CancelFormButton.TabIndex = 1;
            CancelFormButton.Text = StringLookup.bp(-1312339006);
            // 
            // SaveButton
            // 
            SaveButton.Appearance.BackColor = Color.FromArgb(192, 255, 192);
            SaveButton.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f, FontStyle.Bold);
            SaveButton.Appearance.Options.UseBackColor = true;
            SaveButton.Appearance.Options.UseFont = true;
            SaveButton.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            SaveButton.Location = new Point(162, 8);
            SaveButton.Name = StringLookup.bp(-1312339021);
            SaveButton.Size = new Size(133, 23);
            SaveButton.TabIndex = 0;
            SaveButton.Text = StringLookup.bp(-1312334150);
            SaveButton.Click += new EventHandler(SaveButton_Click);
            // 
            // CompanyCode_Label
            // 
            CompanyCode_Label.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f);
            CompanyCode_Label.Appearance.ForeColor = Color.Navy;
            CompanyCode_Label.Location = new Point(496, 251);
            CompanyCode_Label.Name = StringLookup.bp(-1312340147);
            CompanyCode_Label.Size = new Size(78, 16);
            CompanyCode_Label.TabIndex = 52;
            CompanyCode_Label.Text = StringLookup.bp(-1312334169);
            // 
            // CompanyTIN_TextEdit
            // 
            CompanyTIN_TextEdit.EditValue = string.Empty;
            CompanyTIN_TextEdit.Location = new Point(162, 224);
            CompanyTIN_TextEdit.Name = StringLookup.bp(-1312338964);
            CompanyTIN_TextEdit.Properties.Appearance.BackColor = Color.Yellow;
            CompanyTIN_TextEdit.Properties.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f);
            CompanyTIN_TextEdit.Properties.Appearance.Options.UseBackColor = true;
            CompanyTIN_TextEdit.Properties.Appearance.Options.UseFont = true;
            CompanyTIN_TextEdit.Properties.NullText = StringLookup.bp(-1312340737);
            CompanyTIN_TextEdit.Size = new Size(208, 22);
            CompanyTIN_TextEdit.TabIndex = 0;
            CompanyTIN_TextEdit.EditValueChanged += new EventHandler(CompanyTIN_Text_EditValueChanged);
            // 
            // CompanyCode_TextEdit
            // 
            CompanyCode_TextEdit.EditValue = string.Empty;
            CompanyCode_TextEdit.Location = new Point(577, 248);
            CompanyCode_TextEdit.Name = StringLookup.bp(-1312340194);
            CompanyCode_TextEdit.Properties.Appearance.BackColor = Color.Yellow;
            CompanyCode_TextEdit.Properties.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f);
            CompanyCode_TextEdit.Properties.Appearance.Options.UseBackColor = true;
            CompanyCode_TextEdit.Properties.Appearance.Options.UseFont = true;
            CompanyCode_TextEdit.Properties.Mask.EditMask = StringLookup.bp(-1312340212);
            CompanyCode_TextEdit.Properties.Mask.MaskType = DevExpress.XtraEditors.Mask.MaskType.RegEx;
            CompanyCode_TextEdit.Properties.NullText = StringLookup.bp(-1312340737);
            CompanyCode_TextEdit.Size = new Size(58, 22);
            CompanyCode_TextEdit.TabIndex = 3;
            CompanyCode_TextEdit.ToolTip = StringLookup.bp(-1312340770);
            CompanyCode_TextEdit.EditValueChanged += new EventHandler(CompanyCode_TextEdit_EditValueChanged);
            // 
            // CompanyCategory_Label
            // 
            CompanyCategory_Label.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f);
            CompanyCategory_Label.Appearance.ForeColor = Color.Navy;
            CompanyCategory_Label.Location = new Point(73, 251);
            CompanyCategory_Label.Name = StringLookup.bp(-1312339421);
            CompanyCategory_Label.Size = new Size(86, 16);
            CompanyCategory_Label.TabIndex = 43;
            CompanyCategory_Label.Text = StringLookup.bp(-1312339441);
            // 
            // staff_category_lookupedit
            // 
            staff_category_lookupedit.Location = new Point(162, 248);
            staff_category_lookupedit.Name = StringLookup.bp(-1312339399);
            staff_category_lookupedit.Properties.Appearance.BackColor = Color.Yellow;
            staff_category_lookupedit.Properties.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f);
            staff_category_lookupedit.Properties.Appearance.Options.UseBackColor = true;
            staff_category_lookupedit.Properties.Appearance.Options.UseFont = true;
            staff_category_lookupedit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            staff_category_lookupedit.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
                new DevExpress.XtraEditors.Controls.LookUpColumnInfo(StringLookup.bp(-1312297505), StringLookup.bp(-1312339302))});
            staff_category_lookupedit.Properties.DisplayMember = StringLookup.bp(-1312297505);
            staff_category_lookupedit.Properties.NullText = string.Empty;
            staff_category_lookupedit.Properties.ValueMember = StringLookup.bp(-1312339331);
            staff_category_lookupedit.Size = new Size(115, 22);
            staff_category_lookupedit.TabIndex = 1;
            staff_category_lookupedit.EditValueChanged += new EventHandler(CompanyCategory_lookupedit_EditValueChanged);
            // 
            // CompanyTIN_Label
            // 
            CompanyTIN_Label.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f);
            CompanyTIN_Label.Appearance.ForeColor = Color.Navy;
            CompanyTIN_Label.Location = new Point(17, 227);
            CompanyTIN_Label.Name = StringLookup.bp(-1312340600);
            CompanyTIN_Label.Size = new Size(142, 16);
            CompanyTIN_Label.TabIndex = 49;
            CompanyTIN_Label.Text = StringLookup.bp(-1312334200);
            // 
            // CompanyCategoryType_Label
            // 
            CompanyCategoryType_Label.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f);
            CompanyCategoryType_Label.Appearance.ForeColor = Color.Navy;
            CompanyCategoryType_Label.Location = new Point(283, 251);
            CompanyCategoryType_Label.Name = StringLookup.bp(-1312339342);
            CompanyCategoryType_Label.Size = new Size(83, 16);
            CompanyCategoryType_Label.TabIndex = 45;
            CompanyCategoryType_Label.Text = StringLookup.bp(-1312334253);
            // 
            // CompanyName_Memoext
            // 
            CompanyName_Memoext.Location = new Point(162, 272);
            CompanyName_Memoext.Name = StringLookup.bp(-1312340642);
            CompanyName_Memoext.Properties.Appearance.BackColor = Color.Yellow;
            CompanyName_Memoext.Properties.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f);
            CompanyName_Memoext.Properties.Appearance.Options.UseBackColor = true;
            CompanyName_Memoext.Properties.Appearance.Options.UseFont = true;
            CompanyName_Memoext.Size = new Size(473, 46);
            CompanyName_Memoext.TabIndex = 4;
            CompanyName_Memoext.EditValueChanged += new EventHandler(CompanyName_Memoext_EditValueChanged);
            // 
            // staff_category_code_lookupedit
            // 
            staff_category_code_lookupedit.Location = new Point(369, 248);
            staff_category_code_lookupedit.Name = StringLookup.bp(-1312339280);
            staff_category_code_lookupedit.Properties.Appearance.BackColor = Color.Yellow;
            staff_category_code_lookupedit.Properties.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f);
            staff_category_code_lookupedit.Properties.Appearance.Options.UseBackColor = true;
            staff_category_code_lookupedit.Properties.Appearance.Options.UseFont = true;
            staff_category_code_lookupedit.Properties.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
                new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.Combo)});
            staff_category_code_lookupedit.Properties.Columns.AddRange(new DevExpress.XtraEditors.Controls.LookUpColumnInfo[] {
                new DevExpress.XtraEditors.Controls.LookUpColumnInfo(StringLookup.bp(-1312297505), StringLookup.bp(-1312339302))});
            staff_category_code_lookupedit.Properties.DisplayMember = StringLookup.bp(-1312297505);
            staff_category_code_lookupedit.Properties.NullText = string.Empty;
            staff_category_code_lookupedit.Properties.ValueMember = StringLookup.bp(-1312339331);
            staff_category_code_lookupedit.Size = new Size(121, 22);
            staff_category_code_lookupedit.TabIndex = 2;
            staff_category_code_lookupedit.EditValueChanged += new EventHandler(CompanyCategoryType_lookupedit_EditValueChanged);
            // 
            // CompanyName_Label
            // 
            CompanyName_Label.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f);
            CompanyName_Label.Appearance.ForeColor = Color.Navy;
            CompanyName_Label.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Far;
            CompanyName_Label.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            CompanyName_Label.Location = new Point(15, 274);
            CompanyName_Label.Name = StringLookup.bp(-1312340663);
            CompanyName_Label.Size = new Size(145, 32);
            CompanyName_Label.TabIndex = 47;
            CompanyName_Label.Text = StringLookup.bp(-1312334286);
            // 
            // MoreInfoButton
            // 
            MoreInfoButton.Appearance.BackColor = Color.White;
            MoreInfoButton.Appearance.BackColor2 = Color.White;
            MoreInfoButton.Appearance.BorderColor = Color.White;
            MoreInfoButton.Appearance.Font = new Font(StringLookup.bp(-1312340134), 10f);
            MoreInfoButton.Appearance.Options.UseBackColor = true;
            MoreInfoButton.Appearance.Options.UseBorderColor = true;
            MoreInfoButton.Appearance.Options.UseFont = true;
            MoreInfoButton.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            MoreInfoButton.Location = new Point(529, 108);
            MoreInfoButton.Name = StringLookup.bp(-1312333865);
            MoreInfoButton.Size = new Size(23, 23);
            MoreInfoButton.TabIndex = 66;
            MoreInfoButton.Text = StringLookup.bp(-1312314612);
            MoreInfoButton.Click += new EventHandler(SetEmBainuu_More_Info);
            // 
            // FOA_SetEmBainuu
            // 
            AcceptButton = SaveButton;
            AutoScaleDimensions = new SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = CancelFormButton;
            ClientSize = new Size(734, 410);
            Controls.Add(mainPanel);
            FormBorderStyle = FormBorderStyle.None;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = StringLookup.bp(-1312333889);
            ShowIcon = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = StringLookup.bp(-1312339108);
            Load += new EventHandler(FOA_SetEmBainuu_Load);
            Shown += new EventHandler(FOA_SetEmBainuu_Shown);
            mainPanel.ResumeLayout(false);
            mainPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)JurisdictionCode_Text.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)isLegalPerson_Checkedit.Properties).EndInit();
            buttons_Panel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)CompanyTIN_TextEdit.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)CompanyCode_TextEdit.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)staff_category_lookupedit.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)CompanyName_Memoext.Properties).EndInit();
            ((System.ComponentModel.ISupportInitialize)staff_category_code_lookupedit.Properties).EndInit();
            ResumeLayout(false);
        }

        /// <summary>
        /// Sends the same removal request as RemoveWarehouseFromEmBainuuCore, but takes the regno
        /// from FormPlugin.com_regno and passes true as the last GetResultFromWebapi argument. The
        /// response is ignored, so the completion message runs whatever the service answers.
        /// </summary>
        private void RemoveCurrentWarehouseFromEmBainuu()
        {
            PluginInterface.FormPlugin.exec_sql_input sql_exec = new PluginInterface.FormPlugin.exec_sql_input();
            sql_exec.db_name = StringLookup.bp(-1312337704);
            sql_exec.query = StringLookup.bp(-1312337571);
            sql_exec.add_param(StringLookup.bp(-1312309161), StringLookup.bp(-1312307545), 50, PluginInterface.FormPlugin.com_regno);
            sql_exec.add_param(StringLookup.bp(-1312308199), StringLookup.bp(-1312307545), 50, Conn.Database);
            sql_exec.add_param(StringLookup.bp(-1312309174), StringLookup.bp(-1312307654), 0, PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id);
            PluginInterface.FormPlugin.GetResultFromWebapi(StringLookup.bp(-1312293267), Newtonsoft.Json.JsonConvert.SerializeObject(sql_exec), StringLookup.bp(-1312333911), true);

            if (sql_exec.sql_params != null) { sql_exec.sql_params.Clear(); }

            sql_exec.query = string.Empty;
        }

        private void ShowWarehouseRemovedMessage()
        {
            // The jurisdiction field defaults to an empty string in InitializeComponent, so
            // ToString works even when the field stayed hidden. Setting OK afterwards closes the
            // dialog.
            MessageBox.Show(this, StringLookup.bp(-1312334030) + JurisdictionCode_Text.EditValue.ToString() + StringLookup.bp(-1312334038));
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Third ShowLoading delegate in both Save and Delete. It ends the modal dialog with
        /// Cancel.
        /// </summary>
        private void CancelDialog()
        {
            DialogResult = DialogResult.Cancel;
        }
    }
}
