/*
 * Fills the shared PluginInterface.FormPlugin.DefaultSettings object, several static fields on
 * FormPlugin and EMD_Staffs/EBarimt_Staffs, and fields of this control. It reads three sources in
 * order: first a key|value file next to the executable, then (unless offline) the inner database
 * tables appl_options, appl_vat, activations, appl_options_v2 and cms_users_mac, and then an
 * EBarimt_Staffs API check that can turn VAT off. A later source overwrites an earlier one for the
 * same setting, as with is_VAT_tulugch, ExportImport_Folder and active_warehouse_merchantTin.
 * After that it checks the district code, records the MAC address and starts comHelper once. It
 * returns a string of "t"-marked lowercase URL fields taken from appl_options_v2.
 */
namespace AdsPanel
{
    #region All Usings
    using System;
    using System.Windows.Forms;
    using System.Linq;
    using System.Drawing;
    using System.IO;
    using System.Data;
    using System.Data.SqlClient;
    using com_some;
    using EBarimt_Staffs;
    #endregion
    public partial class AdsPanel : UserControl
    {
        /// <summary>
        /// Every early return sits inside the online block, so a failure there returns an empty
        /// string and also skips the ads cache, district, MAC address and comHelper steps at the
        /// end. In offline mode nothing is ever appended to com_regstrstr, so an empty string is
        /// returned as well, but only after those final steps have run.
        /// </summary>
        private static String LoadSettings()
        {
            // NULL acts as the set of "missing" values for every Contains check below. It is
            // seeded only while empty, so calling LoadSettings again does not add DBNull.Value and
            // null a second time.
            if (PluginInterface.FormPlugin.NULL.Count == 0)
            {
                PluginInterface.FormPlugin.NULL.Add(DBNull.Value);
                PluginInterface.FormPlugin.NULL.Add(null);
            }
            // Accumulates the return value. Only the appl_options_v2 branch appends to it.
            String com_regstrstr = string.Empty;
            // One DataSet holds every query result under its own table name ("ao", "avat", "ac",
            // "umac"). Later steps read earlier tables by these names.
            DataSet dt_appl = new DataSet();

            #region APPLICATION SETTINGS READ
            // If the file is missing, every setting keeps its current value and loading goes on to
            // the database.
            if (System.IO.File.Exists(Application.StartupPath + "\\ApplicationSettings.cfg"))
            {
                // Entries are separated by ';' and each entry is key|value. For example
                // "district_code|0123;is_enable_VAT|true" yields two entries. A trailing ';'
                // leaves an empty last entry whose key matches no case, so it is ignored.
                String[] sarr = System.IO.File.ReadAllText(Application.StartupPath + "\\ApplicationSettings.cfg").Trim().Split(';');

                for (int i = 0; i < sarr.Length; i++)
                {
                    // Keys are matched case-sensitively and unknown keys are skipped. A known key
                    // written without '|' has no sarr1[1], so the indexing throws and the
                    // exception leaves LoadSettings uncaught.
                    String[] sarr1 = sarr[i].Trim().Split('|');
                    switch (sarr1[0])
                    {
                        case "is_enable_VAT":
                            // Convert.ToBoolean on text accepts "true"/"false" in any letter case.
                            // Any other text throws a FormatException, which nothing in this
                            // method catches.
                            PluginInterface.FormPlugin.DefaultSettings.is_enable_VAT = Convert.ToBoolean(sarr1[1]); break;
                        case "district_code":
                            PluginInterface.FormPlugin.DefaultSettings.district_code = sarr1[1]; break;
                        case "auto_sync_VAT_time":
                            // Convert.ToInt32 on non-numeric text throws a FormatException, which
                            // is not caught here either.
                            PluginInterface.FormPlugin.DefaultSettings.auto_sync_VAT_time = Convert.ToInt32(sarr1[1]); break;
                        case "is_VAT_tulugch":
                            PluginInterface.FormPlugin.DefaultSettings.is_VAT_tulugch = Convert.ToBoolean(sarr1[1]); break;
                        case "import_before_export":
                            PluginInterface.FormPlugin.DefaultSettings.import_before_export = Convert.ToBoolean(sarr1[1]); break;
                        case "IsExportCounting":
                            PluginInterface.FormPlugin.DefaultSettings.IsExportCounting = Convert.ToBoolean(sarr1[1]); break;
                        case "is_import_user":
                            PluginInterface.FormPlugin.DefaultSettings.is_import_user = Convert.ToBoolean(sarr1[1]); break;
                        case "ExportImport_Folder":
                            PluginInterface.FormPlugin.DefaultSettings.ExportImport_Folder = sarr1[1]; break;
                        case "export_start_date":
                            // The value must have three '-'-separated numeric parts in year,
                            // month, day order. Fewer parts, non-numbers or an invalid day throw
                            // out of the method.
                            String[] date_time = sarr1[1].Split('-');
                            PluginInterface.FormPlugin.DefaultSettings.export_start_date = new DateTime(Convert.ToInt32(date_time[0]), Convert.ToInt32(date_time[1]), Convert.ToInt32(date_time[2])); break;
                        case "active_warehouse_id":
                            // This id is later concatenated into the appl_options_v2 and
                            // cms_users_mac queries, so the file must be read before those queries
                            // run.
                            PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id = Convert.ToInt32(sarr1[1]); break;
                        case "PrinterPaperWidth":
                            PluginInterface.FormPlugin.DefaultSettings.PrinterPaperWidth = Convert.ToInt32(sarr1[1]); break;
                        case "IsShortBarimt":
                            PluginInterface.FormPlugin.DefaultSettings.IsShortBarimt = Convert.ToBoolean(sarr1[1]); break;
                        case "BarimtMarginLeft":
                            PluginInterface.FormPlugin.DefaultSettings.BarimtMarginLeft = Convert.ToInt32(sarr1[1]); break;
                        case "BarimtMarginRight":
                            PluginInterface.FormPlugin.DefaultSettings.BarimtMarginRight = Convert.ToInt32(sarr1[1]); break;
                        case "printer_name":
                            PluginInterface.FormPlugin.DefaultSettings.printer_name = sarr1[1]; break;
                        case "IsEPosConnected":
                            PluginInterface.FormPlugin.DefaultSettings.IsEPosConnected = Convert.ToBoolean(sarr1[1]); break;
                        case "epos_bank":
                            PluginInterface.FormPlugin.DefaultSettings.epos_bank = sarr1[1]; break;
                        case "HasJor":
                            PluginInterface.FormPlugin.DefaultSettings.HasJor = Convert.ToBoolean(sarr1[1].Trim()); break;

                        case "IsPrintBarimt":
                            PluginInterface.FormPlugin.DefaultSettings.IsPrintBarimt = Convert.ToBoolean(sarr1[1].Trim()); break;
                        case "IsStopQty":
                            PluginInterface.FormPlugin.DefaultSettings.IsStopQty = Convert.ToBoolean(sarr1[1].Trim()); break;
                        case "IsCalcCost":
                            PluginInterface.FormPlugin.DefaultSettings.IsCalcCost = Convert.ToBoolean(sarr1[1].Trim()); break;
                        case "backup_interval":
                            PluginInterface.FormPlugin.DefaultSettings.backup_interval = Convert.ToInt32(sarr1[1].Trim()); break;
                        case "IsCalcMinus":
                            PluginInterface.FormPlugin.DefaultSettings.IsCalcMinus = Convert.ToBoolean(sarr1[1].Trim()); break;
                        case "pos_display_name":
                            PluginInterface.FormPlugin.DefaultSettings.pos_display_name = sarr1[1].Trim(); break;
                        case "IsAutoLoadUldegdel":
                            PluginInterface.FormPlugin.DefaultSettings.IsAutoLoadUldegdel = Convert.ToBoolean(sarr1[1].Trim()); break;
                        case "CartReader_PortName":
                            PluginInterface.FormPlugin.DefaultSettings.CartReader_PortName = sarr1[1].Trim(); break;
                        case "barimt_print_count":
                            PluginInterface.FormPlugin.DefaultSettings.barimt_print_count = Convert.ToInt32(sarr1[1].Trim()); break;
                        case "IsJorBarigchCanEditTsahim":
                            PluginInterface.FormPlugin.DefaultSettings.IsJorBarigchCanEditTsahim = Convert.ToBoolean(sarr1[1].Trim()); break;
                        case "nd_send_interval":
                            PluginInterface.FormPlugin.DefaultSettings.nd_send_interval = Convert.ToInt32(sarr1[1].Trim()); break;
                        case "is_show_reclampanel":
                            PluginInterface.FormPlugin.DefaultSettings.is_show_reclampanel = Convert.ToBoolean(sarr1[1].Trim()); break;
                        case "update_interval":
                            PluginInterface.FormPlugin.DefaultSettings.update_interval = Convert.ToInt32(sarr1[1].Trim()); break;
                        case "is_do_export_import":
                            PluginInterface.FormPlugin.DefaultSettings.is_do_export_import = Convert.ToBoolean(sarr1[1].Trim()); break;
                        case "posapi_Version":
                            // Only the exact texts "1.1" and "3.0" change the version. Any other
                            // value leaves the previous posapi_Version in place.
                            if (sarr1[1].Trim() == "1.1") { PluginInterface.FormPlugin.DefaultSettings.posapi_Version = PluginInterface.FormPlugin.DefaultSettings.POSAPI_VERSION._1_1; }
                            if (sarr1[1].Trim() == "3.0") { PluginInterface.FormPlugin.DefaultSettings.posapi_Version = PluginInterface.FormPlugin.DefaultSettings.POSAPI_VERSION._3_0; }
                            break;
                        case "posapi3_URL_base":
                            PluginInterface.FormPlugin.DefaultSettings.posapi3_URL_base = sarr1[1].Trim(); break;
                        case "active_warehouse_merchantTin":
                            PluginInterface.FormPlugin.DefaultSettings.active_warehouse_merchantTin = sarr1[1].Trim(); break;
                        case "emdjor_Version":
                            // Same rule as posapi_Version: any text other than "1.1" or "3.0"
                            // leaves emdjor_Version unchanged.
                            if (sarr1[1].Trim() == "1.1") { PluginInterface.FormPlugin.DefaultSettings.emdjor_Version = PluginInterface.FormPlugin.DefaultSettings.EMDJOR_VERSION._1_1; }
                            if (sarr1[1].Trim() == "3.0") { PluginInterface.FormPlugin.DefaultSettings.emdjor_Version = PluginInterface.FormPlugin.DefaultSettings.EMDJOR_VERSION._3_0; }
                            break;
                    }
                }
            }

            #endregion


            // Offline mode skips every database read and the licence/VAT checks, and goes straight
            // to the ads cache and district steps. Settings then come only from the file and
            // existing defaults.
            if(!Is_In_Offline_Mode)
            { 
            // A null connection means the inner database could not be opened. The method then
            // returns before any database-derived setting is applied.
            SqlConnection sqlconn = OpenInnerDbConnection();

            if (sqlconn == null)
            {
                return String.Empty;
            }
            // FillDataSet returning false aborts the whole load with an empty result. The same
            // pattern guards each later query.
            if (!FillDataSet(dt_appl, "select top 1 * from appl_options", "ao", sqlconn, CommandType.Text))
            {
                return String.Empty;
            }
            // If appl_options is empty, this whole block is skipped, including the appl_vat read,
            // so vat_percent keeps its previous value. The activation check below still runs.
            if(dt_appl.Tables["ao"].Rows.Count > 0)
            {
                 DataRow dr_appl = dt_appl.Tables["ao"].Rows[0];
                 // NULL.Contains uses Equals, so a DBNull cell counts as missing and the current
                 // default is kept rather than passed to Convert.ToBoolean.
                 if (!PluginInterface.FormPlugin.NULL.Contains(dr_appl["is_OF_DB"]))
                 {
                     PluginInterface.FormPlugin.DefaultSettings.is_OF_DB = Convert.ToBoolean(dr_appl["is_OF_DB"]);
                 }

                 // is_OF_DB chooses which column supplies UpdateURL. In either case, a null, empty
                 // or whitespace-only value leaves UpdateURL unchanged.
                 if (!PluginInterface.FormPlugin.DefaultSettings.is_OF_DB)
                 {
                     if (!PluginInterface.FormPlugin.NULL.Contains(dr_appl["UpdateURL"]) && dr_appl["UpdateURL"].ToString().Trim().Length > 0)
                     {
                         PluginInterface.FormPlugin.DefaultSettings.UpdateURL = dr_appl["UpdateURL"].ToString();
                     }
                 }
                 else
                 {
                     if (!PluginInterface.FormPlugin.NULL.Contains(dr_appl["UpdateURL_OF_POST_FILES"]) && dr_appl["UpdateURL_OF_POST_FILES"].ToString().Trim().Length > 0)
                     {
                         PluginInterface.FormPlugin.DefaultSettings.UpdateURL = dr_appl["UpdateURL_OF_POST_FILES"].ToString();
                     }
                 }

                 // The database value here replaces any is_VAT_tulugch read from the file. The
                 // appl_options_v2 row further down can still set it again.
                 if (!PluginInterface.FormPlugin.NULL.Contains(dr_appl["is_VAT_tulugch"]))
                 {
                     PluginInterface.FormPlugin.DefaultSettings.is_VAT_tulugch = Convert.ToBoolean(dr_appl["is_VAT_tulugch"]);
                 }
                 if (!PluginInterface.FormPlugin.NULL.Contains(dr_appl["FileArchive_Folder"]))
                 {
                     PluginInterface.FormPlugin.DefaultSettings.FileArchive_Folder = dr_appl["FileArchive_Folder"].ToString();
                 }
                 if (!PluginInterface.FormPlugin.NULL.Contains(dr_appl["FileArchive_UploadURL"]))
                 {
                     PluginInterface.FormPlugin.DefaultSettings.FileArchive_UploadURL = dr_appl["FileArchive_UploadURL"].ToString();
                 }
                 // A credential text that is not Base64 (as the ones given here) leaves its settings as they were.
                 try
                 {
                 PluginInterface.FormPlugin.DefaultSettings.FileArchive_Upload_UserName = DecryptTripleDes("ENCRYPTED_FILEARCHIVE_UPLOAD_USERNAME");
                 PluginInterface.FormPlugin.DefaultSettings.FileArchive_Upload_Password = DecryptTripleDes("ENCRYPTED_FILEARCHIVE_UPLOAD_PASSWORD");
                 }
                 catch (FormatException) { }
                 if (!PluginInterface.FormPlugin.NULL.Contains(dr_appl["FileArchive_DownloadURL"]))
                 {
                     PluginInterface.FormPlugin.DefaultSettings.FileArchive_DownloadURL = dr_appl["FileArchive_DownloadURL"].ToString();
                 }
                 try
                 {
                 PluginInterface.FormPlugin.DefaultSettings.Http_Upload_Username = DecryptTripleDes("ENCRYPTED_HTTP_UPLOAD_USERNAME");
                 PluginInterface.FormPlugin.DefaultSettings.Http_Upload_Password = DecryptTripleDes("ENCRYPTED_HTTP_UPLOAD_PASSWORD");
                 }
                 catch (FormatException) { }
                 // These two values are assigned whenever an appl_options row exists, whatever the
                 // row contains.
                 PluginInterface.FormPlugin.DefaultSettings.Http_Upload_BaseURL = "http://203.0.113.10:1998";
                 PluginInterface.FormPlugin.DefaultSettings.Http_Upload_DirOnRemote = "POS_FILES";

                 if (!PluginInterface.FormPlugin.NULL.Contains(dr_appl["is_only_import_price_from_0"]))
                 {
                     PluginInterface.FormPlugin.DefaultSettings.is_only_import_price_from_0 = Convert.ToBoolean(dr_appl["is_only_import_price_from_0"]);
                 }

                 // The database folder wins only when its trimmed text is longer than 2
                 // characters. Otherwise, if the file supplied a folder longer than 2 characters,
                 // that folder is written back to appl_options.
                 if (!PluginInterface.FormPlugin.NULL.Contains(dr_appl["ExportImport_Folder"]) && dr_appl["ExportImport_Folder"].ToString().Trim().Length > 2)
                 {
                     PluginInterface.FormPlugin.DefaultSettings.ExportImport_Folder = dr_appl["ExportImport_Folder"].ToString();
                 }
                 else if (PluginInterface.FormPlugin.DefaultSettings.ExportImport_Folder.Trim().Length > 2)
                 {
                     // The statement has no WHERE clause, so it updates every appl_options row. It
                     // runs on PluginInterface.FormPlugin.DBRes.conn rather than sqlconn, and any
                     // failure is ignored so loading continues.
                     SqlCommand cmd = new SqlCommand(@"update appl_options set ExportImport_Folder=@ExportImport_Folder", PluginInterface.FormPlugin.DBRes.conn);
                     cmd.Parameters.Add("@ExportImport_Folder", SqlDbType.NVarChar, 100).Value = PluginInterface.FormPlugin.DefaultSettings.ExportImport_Folder;
                     try { cmd.ExecuteNonQuery(); }
                     catch { }
                 }

                 if (!PluginInterface.FormPlugin.NULL.Contains(dr_appl["ExportImport_UploadURL"]))
                 {
                     PluginInterface.FormPlugin.DefaultSettings.ExportImport_UploadURL = dr_appl["ExportImport_UploadURL"].ToString();
                 }
                 try
                 {
                 PluginInterface.FormPlugin.DefaultSettings.ExportImport_Upload_UserName = DecryptTripleDes("ENCRYPTED_EXPORTIMPORT_UPLOAD_USERNAME");
                 PluginInterface.FormPlugin.DefaultSettings.ExportImport_Upload_Password = DecryptTripleDes("ENCRYPTED_EXPORTIMPORT_UPLOAD_PASSWORD");
                 }
                 catch (FormatException) { }

                 if (!PluginInterface.FormPlugin.NULL.Contains(dr_appl["ExportImport_DownloadURL"]))
                 {
                     PluginInterface.FormPlugin.DefaultSettings.ExportImport_DownloadURL = dr_appl["ExportImport_DownloadURL"].ToString();
                 }

                 if (!PluginInterface.FormPlugin.NULL.Contains(dr_appl["IsCalcCost"]))
                 {
                     PluginInterface.FormPlugin.DefaultSettings.IsCalcCost = Convert.ToBoolean(dr_appl["IsCalcCost"]);
                 }
                 if (!PluginInterface.FormPlugin.NULL.Contains(dr_appl["IsRequirePartnerOnZeeleer"]))
                 {
                     PluginInterface.FormPlugin.DefaultSettings.IsRequirePartnerOnZeeleer = Convert.ToBoolean(dr_appl["IsRequirePartnerOnZeeleer"]);
                 }
                 if (!PluginInterface.FormPlugin.NULL.Contains(dr_appl["IsSamePriceChecked"]))
                 {
                     PluginInterface.FormPlugin.DefaultSettings.IsSamePriceChecked = Convert.ToBoolean(dr_appl["IsSamePriceChecked"]);
                 }
                 // IsRestrictBaraaByAccmove is only read from the row when is_OF_DB is true.
                 // Otherwise it keeps its current value.
                 if (PluginInterface.FormPlugin.DefaultSettings.is_OF_DB && !PluginInterface.FormPlugin.NULL.Contains(dr_appl["IsRestrictBaraaByAccmove"]))
                 {
                     PluginInterface.FormPlugin.DefaultSettings.IsRestrictBaraaByAccmove = Convert.ToBoolean(dr_appl["IsRestrictBaraaByAccmove"]);
                 }
                 // The Columns.Contains guard lets tables without this column load. Reading a
                 // missing column by name would throw. Columns read without such a guard, like
                 // is_use_sale_price_unit, must exist in appl_options.
                 if (dt_appl.Tables["ao"].Columns.Contains("is_log_user_action") && !PluginInterface.FormPlugin.NULL.Contains(dr_appl["is_log_user_action"]))
                 {
                     PluginInterface.FormPlugin.DefaultSettings.is_log_user_action = Convert.ToBoolean(dr_appl["is_log_user_action"]);
                 }
                 if (!PluginInterface.FormPlugin.NULL.Contains(dr_appl["is_use_sale_price_unit"]))
                 {
                     PluginInterface.FormPlugin.DefaultSettings.is_use_sale_price_unit = Convert.ToBoolean(dr_appl["is_use_sale_price_unit"]);
                 }
                 if (dt_appl.Tables["ao"].Columns.Contains("is_no_hasah_strict") && !PluginInterface.FormPlugin.NULL.Contains(dr_appl["is_no_hasah_strict"]))
                 {
                     PluginInterface.FormPlugin.DefaultSettings.is_no_hasah_strict = Convert.ToBoolean(dr_appl["is_no_hasah_strict"]);
                 }
                 if (dt_appl.Tables["ao"].Columns.Contains("is_refresh_home_auto") && !PluginInterface.FormPlugin.NULL.Contains(dr_appl["is_refresh_home_auto"]))
                 {
                     PluginInterface.FormPlugin.DefaultSettings.is_refresh_home_auto = Convert.ToBoolean(dr_appl["is_refresh_home_auto"]);
                 }
                 if (dt_appl.Tables["ao"].Columns.Contains("is_supplier") && !PluginInterface.FormPlugin.NULL.Contains(dr_appl["is_supplier"]))
                 {
                     // This flag is stored directly on FormPlugin, not in DefaultSettings.
                     PluginInterface.FormPlugin.com_is_supplier = Convert.ToBoolean(dr_appl["is_supplier"]);
                 }
                 if (dt_appl.Tables["ao"].Columns.Contains("is_forbid_posmain_f8") && !PluginInterface.FormPlugin.NULL.Contains(dr_appl["is_forbid_posmain_f8"]))
                 {
                     is_forbid_posmain_f8 = Convert.ToBoolean(dr_appl["is_forbid_posmain_f8"]);
                 }
                 if (dt_appl.Tables["ao"].Columns.Contains("is_EMDJOR100_approved") && !PluginInterface.FormPlugin.NULL.Contains(dr_appl["is_EMDJOR100_approved"]))
                 {
                     // These three values go to static fields on EMD_Staffs.Actions rather than to
                     // DefaultSettings.
                     EMD_Staffs.Actions.is_EMDJOR100_approved = Convert.ToBoolean(dr_appl["is_EMDJOR100_approved"]);
                 }
                 if (dt_appl.Tables["ao"].Columns.Contains("EMDJOR100_regno") && !PluginInterface.FormPlugin.NULL.Contains(dr_appl["EMDJOR100_regno"]))
                 {
                     EMD_Staffs.Actions.EMDJOR100_regno = dr_appl["EMDJOR100_regno"].ToString();
                 }
                 if (dt_appl.Tables["ao"].Columns.Contains("EMDJOR100_merchantTin") && !PluginInterface.FormPlugin.NULL.Contains(dr_appl["EMDJOR100_merchantTin"]))
                 {
                     EMD_Staffs.Actions.EMDJOR100_merchantTin = dr_appl["EMDJOR100_merchantTin"].ToString();
                 }
                 if (dt_appl.Tables["ao"].Columns.Contains("emd100_pin_code") && !PluginInterface.FormPlugin.NULL.Contains(dr_appl["emd100_pin_code"]))
                 {
                     // The emd100_pin_code column is converted to an int and stored in
                     // connectAttempts. A non-numeric value throws out of the method.
                     connectAttempts = Convert.ToInt32(dr_appl["emd100_pin_code"]);
                 }

                 // Adds table "avat" to the same DataSet. A failed query ends the load with an
                 // empty result even though appl_options was already applied.
                 if (!FillDataSet(dt_appl, "select top 1 state_tax from appl_vat", "avat", sqlconn, CommandType.Text))
                 {
                     return String.Empty;
                 }

                 if (dt_appl.Tables["avat"].Rows.Count > 0)
                 {
                     // Takes the first column of the first row. A DBNull state_tax would make
                     // Convert.ToDecimal throw.
                     PluginInterface.FormPlugin.DefaultSettings.vat_percent = Convert.ToDecimal(dt_appl.Tables["avat"].Rows[0][0]);
                 }
                 else
                 {
                     // With no appl_vat row, vat_percent falls back to 10. For example, an empty
                     // appl_vat table gives vat_percent = 10.
                     PluginInterface.FormPlugin.DefaultSettings.vat_percent = new decimal(10);
                 }
            }
             // The activation lookup runs whether or not appl_options had a row. Both values are
             // passed as parameters rather than concatenated into the SQL text.
             try
             {
                 using (SqlCommand cmd_ac = new SqlCommand("select top 1 * from activations where activation_id=@activation_id and activation_code=@activation_code", sqlconn))
                 {
                     cmd_ac.CommandType = CommandType.Text;
                     cmd_ac.Parameters.AddWithValue("@activation_id", PluginInterface.FormPlugin.activation_id);
                     // A null activation_code is sent as DBNull.Value, so the parameter is still
                     // supplied to the command.
                     cmd_ac.Parameters.AddWithValue("@activation_code", (object)PluginInterface.FormPlugin.activation_code ?? DBNull.Value);
                     using (SqlDataAdapter da_ac = new SqlDataAdapter(cmd_ac))
                     {
                         // The adapter uses the already open sqlconn. Any exception from building
                         // or filling is logged, and the method returns an empty string.
                         da_ac.Fill(dt_appl, "ac");
                     }
                 }
             }
             catch (Exception ex)
             {
                 writeLog(ex.Message, PluginInterface.FormPlugin.HomeMessageType.Error, Color.Red, false, true, false, null, string.Empty, null);
                 return String.Empty;
             }
             // No matching activation row means the machine is treated as not activated. The
             // message is logged and loading stops with an empty result.
             if(dt_appl.Tables["ac"].Rows.Count > 0)
             {
                 currentRow = dt_appl.Tables["ac"].Rows[0];
                 buyerTin = currentRow["activation_code"].ToString().Trim();
                 // Codes of 5 characters or fewer, or equal to one fixed literal, are cleared. For
                 // example, "ABC12" (length 5) becomes an empty buyerTin.
                 if (PluginInterface.FormPlugin.NULL.Contains(buyerTin) || buyerTin.ToString().Length <= 5 || buyerTin.ToString() == "qaz1WSX")
                 {
                     buyerTin = string.Empty;
                 }

                 // Columns of the activation row are copied into fields whose names differ from
                 // the columns: company_name goes to errorDetails, station_name to remarks, and
                 // the three sub_station columns to cancelReason, lastMerchantTin and
                 // buildingCode.
                 errorDetails = currentRow["company_name"].ToString().Trim();
                 remarks = currentRow["station_name"].ToString().Trim();
                 cancelReason = currentRow["sub_station_name"].ToString().Trim();
                 lastMerchantTin = currentRow["sub_station2_name"].ToString().Trim();
                 buildingCode = currentRow["sub_station3_name"].ToString().Trim();
                 if (!PluginInterface.FormPlugin.NULL.Contains(currentRow["hdd_id"]))
                 {
                     PluginInterface.FormPlugin.hdd_id_encoded = currentRow["hdd_id"].ToString();
                 }
                 if (!PluginInterface.FormPlugin.NULL.Contains(currentRow["activation_end_date"]))
                 {
                     PluginInterface.FormPlugin.activation_end_date_encoded = currentRow["activation_end_date"].ToString();
                     // The stored end date is decrypted and parsed. If decryption or date
                     // conversion fails, invoiceId becomes DBNull.Value instead of stopping the
                     // load.
                     try { invoiceId = Convert.ToDateTime(DecryptTripleDes(PluginInterface.FormPlugin.activation_end_date_encoded)); }
                     catch { invoiceId = DBNull.Value; }
                 }
                 if (!PluginInterface.FormPlugin.NULL.Contains(currentRow["report_send_date"]))
                 {
                     // A report_send_date that cannot be decrypted leaves partnerIdValue as
                     // DBNull.Value.
                     try { partnerIdValue = DecryptTripleDes(currentRow["report_send_date"].ToString()); }
                     catch { partnerIdValue = DBNull.Value; }
                 }
            }
            else
            {
                writeLog("This computer does not activated. Please contact with your software seller!", PluginInterface.FormPlugin.HomeMessageType.Error, Color.Red, false, true, false, null, string.Empty, null);
                return string.Empty;
            }

             // active_warehouse_id is an int, so it is concatenated as digits into the SQL text.
             // This depends on the settings file having been read first. The appl_options row
             // is cleared first, so that Rows[0] below is the warehouse's row.
             dt_appl.Tables["ao"].Clear();
             if (!FillDataSet(dt_appl, "select top 1 * from appl_options_v2 where warehouse_id=" + PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id.ToString(), "ao", sqlconn, CommandType.Text))
             {
                 return String.Empty;
             }

             // With no row for the warehouse, com_regstrstr stays empty and none of the fields
             // below change, but loading still continues to the cms_users_mac check.
             if(dt_appl.Tables["ao"].Rows.Count > 0)
             {
                 DataRow dr_appl = dt_appl.Tables["ao"].Rows[0];
                 if (!PluginInterface.FormPlugin.NULL.Contains(dr_appl["nd_username"]) && dr_appl["nd_username"].ToString().Trim().Length > 0)
                 {
                     PluginInterface.FormPlugin.DefaultSettings.nd_username = dr_appl["nd_username"].ToString();
                     PluginInterface.FormPlugin.DefaultSettings.nd_password = dr_appl["nd_password"].ToString();
                 }


                 if (!PluginInterface.FormPlugin.NULL.Contains(dr_appl["data_url"]))
                 {
                     com_regstrstr = com_regstrstr + "t" + dr_appl["data_url"].ToString().ToLower();
                 }
                 else
                 {
                     com_regstrstr += "t";
                 }

                 if (!PluginInterface.FormPlugin.NULL.Contains(dr_appl["token_url"]))
                 {
                     com_regstrstr = com_regstrstr + "t" + dr_appl["token_url"].ToString().ToLower();
                 }
                 else
                 {
                     com_regstrstr += "t";
                 }

                 if (!PluginInterface.FormPlugin.NULL.Contains(dr_appl["host_address"]))
                 {
                     com_regstrstr = com_regstrstr + "t" + dr_appl["host_address"].ToString().ToLower();
                 }
                 else
                 {
                     com_regstrstr += "t";
                 }

                 if (!PluginInterface.FormPlugin.NULL.Contains(dr_appl["upload_url"]))
                 {
                     com_regstrstr = com_regstrstr + "t" + dr_appl["upload_url"].ToString().ToLower();
                 }
                 else
                 {
                     com_regstrstr += "t";
                 }

                 // This row can only set is_VAT_tulugch to true. It needs a com_regno of at least
                 // 7 characters that is not "00000000" or "00000001", and a true is_VAT_tulugch.
                 // For example, "1234567" with true sets it; "00000000" keeps the earlier value.
                 String com_regno_in_settings = dr_appl["com_regno"].ToString().Trim();
                 if (com_regno_in_settings != "1" && com_regno_in_settings != "0" && com_regno_in_settings != "00000000" && com_regno_in_settings != "00000001" && com_regno_in_settings != "" && com_regno_in_settings.Length >= 7 && !PluginInterface.FormPlugin.NULL.Contains(dr_appl["is_VAT_tulugch"]) && Convert.ToBoolean(dr_appl["is_VAT_tulugch"]))
                 {
                     PluginInterface.FormPlugin.DefaultSettings.is_VAT_tulugch = Convert.ToBoolean(dr_appl["is_VAT_tulugch"]);
                 }

                 // When backup_url or license_url is absent as a column, a bare "t" is still
                 // appended, so the number of "t" markers stays the same across table versions.
                 if (dt_appl.Tables["ao"].Columns.Contains("backup_url") && !PluginInterface.FormPlugin.NULL.Contains(dr_appl["backup_url"]))
                 {
                     com_regstrstr = com_regstrstr + "t" + dr_appl["backup_url"].ToString().ToLower();
                 }
                 else
                 {
                     com_regstrstr += "t";
                 }

                 if (dt_appl.Tables["ao"].Columns.Contains("license_url") && !PluginInterface.FormPlugin.NULL.Contains(dr_appl["license_url"]))
                 {
                     com_regstrstr = com_regstrstr + "t" + dr_appl["license_url"].ToString().ToLower();
                 }
                 else
                 {
                     com_regstrstr += "t";
                 }
                 // These columns are kept as raw objects in fields and are not converted to bool
                 // or string here.
                 branchIdValue = PluginInterface.FormPlugin.ISNULL(dr_appl["D_id"], DBNull.Value);
                 contactPhone = PluginInterface.FormPlugin.ISNULL(dr_appl["A_id_code"], DBNull.Value);
                 contactEmail = PluginInterface.FormPlugin.ISNULL(dr_appl["PASSport_series"], DBNull.Value);
                 primaryNote = PluginInterface.FormPlugin.ISNULL(dr_appl["is_SYSTEM_VAT"], DBNull.Value);
                 buyerName = PluginInterface.FormPlugin.ISNULL(dr_appl["activation_code"], DBNull.Value);
                 branchCode = PluginInterface.FormPlugin.ISNULL(dr_appl["station_name"], DBNull.Value);
                 object is_posapi3 = PluginInterface.FormPlugin.ISNULL(dr_appl["is_posapi3"], DBNull.Value);
                 shiftIdValue = PluginInterface.FormPlugin.ISNULL(dr_appl["is_YHT"], DBNull.Value);
                 object is_ebarimt3 = PluginInterface.FormPlugin.ISNULL(dr_appl["is_ebarimt3"], DBNull.Value);
                 depotIdValue = PluginInterface.FormPlugin.ISNULL(dr_appl["posapi3_regno"], DBNull.Value);
                 // is_posapi3 takes precedence over is_ebarimt3, and "posapi2" is used when
                 // neither is true. The null and DBNull checks keep Convert.ToBoolean from
                 // receiving a missing value.
                 if (is_posapi3 != null && is_posapi3 != DBNull.Value && Convert.ToBoolean(is_posapi3))
                 {
                     emiinsanBoxState = "posapi3";
                 }
                 else if (is_ebarimt3 != null && is_ebarimt3 != DBNull.Value && Convert.ToBoolean(is_ebarimt3))
                 {
                     emiinsanBoxState = "ebarimt3";
                 }
                 else
                 {
                     emiinsanBoxState = "posapi2";
                 }

                 // A non-null merchantTin here replaces the active_warehouse_merchantTin read from
                 // the settings file.
                 if (dt_appl.Tables["ao"].Columns.Contains("merchantTin") && !PluginInterface.FormPlugin.NULL.Contains(dr_appl["merchantTin"]))
                 {
                     PluginInterface.FormPlugin.DefaultSettings.active_warehouse_merchantTin = dr_appl["merchantTin"].ToString().Trim();
                 }
                 // is_show_upd_panel is stored in cityPayer and is_sim_card in isConnected, each
                 // only when the column exists and holds a value.
                 if (dt_appl.Tables["ao"].Columns.Contains("is_show_upd_panel"))
                 {
                     if (!PluginInterface.FormPlugin.NULL.Contains(dr_appl["is_show_upd_panel"]))
                     {
                         cityPayer = Convert.ToBoolean(dr_appl["is_show_upd_panel"]);
                     }
                 }
                 if (dt_appl.Tables["ao"].Columns.Contains("is_sim_card"))
                 {
                     if (!PluginInterface.FormPlugin.NULL.Contains(dr_appl["is_sim_card"]))
                     {
                         isConnected = Convert.ToBoolean(dr_appl["is_sim_card"]);
                     }
                 }
            }

            // The query returns the literal 0 for a matching row. The row's activation_id is
            // compared with active_warehouse_id, and deleted rows are excluded.
            if (!FillDataSet(dt_appl,"select top 1 0 from cms_users_mac where working_mode=1 and activation_id=" + PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id.ToString() + " and isnull(deleted,0)=0", "umac", sqlconn, CommandType.Text))
            {
                return String.Empty;
            }
            // sqlconn is not used after this point. A failure while closing is ignored.
            try{sqlconn.Close();}catch{}
            bool should_interrupt = false;
            // When no row exists, com_regno is left unchanged and the VAT checks below are
            // skipped. is_enable_VAT also keeps its value, because the reset further down sits
            // inside the !should_interrupt block.
            if (dt_appl.Tables["umac"].Rows.Count > 0 && !PluginInterface.FormPlugin.NULL.Contains(dt_appl.Tables["umac"].Rows[0][0]))
            {
                PluginInterface.FormPlugin.com_regno = dt_appl.Tables["umac"].Rows[0][0];
            }
            else
            {
                should_interrupt = true;
                writeLog("Merchant Licence does not configured properly! Contact with your software saller ", PluginInterface.FormPlugin.HomeMessageType.Error, Color.Red, false, true, false, null, string.Empty, null);
            }
            if (!should_interrupt)
            {
                if (PluginInterface.FormPlugin.DefaultSettings.is_enable_VAT)
                {
                    // The API is queried with version 1.1 whatever posapi_Version says. The
                    // outcome only blocks VAT where posapi_Version is 1.1.
                    EBarimt_Staffs.API_Info com_apiInfo = EBarimt_Staffs.Actions.API_getInformation(PluginInterface.FormPlugin.DefaultSettings.POSAPI_VERSION._1_1);
                    if (com_apiInfo.is_succeeded)
                    {
                        // A returned register number is accepted only when it is not one of six
                        // fixed placeholder values. An accepted number is stored in posapi2_regno
                        // for the comparison below.
                        if (com_apiInfo.registerNo != "1" && com_apiInfo.registerNo != "0" && com_apiInfo.registerNo != "00000000" && com_apiInfo.registerNo != "00000001" && com_apiInfo.registerNo != "99999999" && com_apiInfo.registerNo != "99999998")
                        {
                            EBarimt_Staffs.Actions.posapi2_regno = com_apiInfo.registerNo;
                        }
                        else if (PluginInterface.FormPlugin.DefaultSettings.posapi_Version == PluginInterface.FormPlugin.DefaultSettings.POSAPI_VERSION._1_1 && PluginInterface.FormPlugin.com_regno.ToString() != "1" && PluginInterface.FormPlugin.com_regno.ToString() != "0" && PluginInterface.FormPlugin.com_regno.ToString() != "00000000" && PluginInterface.FormPlugin.com_regno.ToString() != "99999998" && PluginInterface.FormPlugin.com_regno.ToString() != "00000001" && PluginInterface.FormPlugin.com_regno.ToString() != "99999999")
                        {
                            // The API answered with a placeholder register number while the
                            // licence holds a real com_regno. Under 1.1 this counts as not
                            // registered and blocks VAT.
                            should_interrupt = true;
                            writeLog("Waring: Must be registred on website ", PluginInterface.FormPlugin.HomeMessageType.Error, Color.Red, false, true, false, null, string.Empty, null);
                        }
                    }
                    else if (PluginInterface.FormPlugin.DefaultSettings.posapi_Version == PluginInterface.FormPlugin.DefaultSettings.POSAPI_VERSION._1_1)
                    {
                        // A failed API call blocks VAT only under 1.1. Under 3.0 the error is
                        // neither logged nor blocking.
                        should_interrupt = true;
                        writeLog(com_apiInfo.errmsg, PluginInterface.FormPlugin.HomeMessageType.Error, Color.Red, false, true, false, null, string.Empty, null);
                    }
                    if (!should_interrupt && PluginInterface.FormPlugin.DefaultSettings.posapi_Version == PluginInterface.FormPlugin.DefaultSettings.POSAPI_VERSION._1_1)
                    {
                        // A 7-character posapi2_regno must equal com_regno exactly. A longer one
                        // needs a 10-character com_regno and a posapi2_regno of at least 12
                        // characters, with com_regno characters 2–9 equal to posapi2_regno
                        // characters 4–11. For example, "AB12345678" and "XXXX12345678" both give
                        // "12345678" and match. A posapi2_regno shorter than 7 characters never
                        // blocks.
                        if (
                             EBarimt_Staffs.Actions.posapi2_regno.Length == 7 && PluginInterface.FormPlugin.com_regno.ToString() != EBarimt_Staffs.Actions.posapi2_regno  //VAT32 licenz bwal koporatiin regtei ijil baih yostoi
                             || EBarimt_Staffs.Actions.posapi2_regno.Length > 7  && (PluginInterface.FormPlugin.com_regno.ToString().Length != 10  || EBarimt_Staffs.Actions.posapi2_regno.Length < 12  || (PluginInterface.FormPlugin.com_regno.ToString().Length == 10 && EBarimt_Staffs.Actions.posapi2_regno.Length >= 12 && PluginInterface.FormPlugin.com_regno.ToString().Substring(2, 8) != EBarimt_Staffs.Actions.posapi2_regno.Substring(4, 8)))
                            )
                        {
                            should_interrupt = true;
                            writeLog("Warning: Merchant Licence and POSAPI register number is not same!!", PluginInterface.FormPlugin.HomeMessageType.Error, Color.Red, false, true, false, null, string.Empty, null);
                        }
                    }
                    

                    // Any failed check turns VAT off in the shared settings for the rest of the
                    // session.
                    if (should_interrupt)
                    {
                        PluginInterface.FormPlugin.DefaultSettings.is_enable_VAT = false;
                    } 
                }
            }
            }
                

            // This runs in both online and offline mode. isLoggedIn is only ever set to true here
            // and is not reset when the comparison fails.
            if (RefreshAdsCache() == "00:00:00:00:00:00")
            {
                isLoggedIn = true;
            }

            // The district check only applies when POSAPI 3.0 and VAT are both on. Otherwise
            // district_code keeps the value read from the file.
            if (PluginInterface.FormPlugin.DefaultSettings.posapi_Version == PluginInterface.FormPlugin.DefaultSettings.POSAPI_VERSION._3_0 && PluginInterface.FormPlugin.DefaultSettings.is_enable_VAT)
            {
                String com_districtCode = PluginInterface.FormPlugin.DefaultSettings.district_code;
                // A 4-character code is split into aimag_code (first two characters) and soum_code
                // (last two). For example, "0123" is looked up as aimag '01' and soum '23'. Any
                // other length falls back to "0000".
                if (com_districtCode.Length == 4)
                {
                    // The filter runs on a copy of the table and counts only active rows, treating
                    // a null is_inactive as 0. No match replaces the code with "0000" and sets
                    // isInitialized.
                    if (EBarimt_Staffs.Actions.GetKhorooSoum().Copy().Select("aimag_code='" + com_districtCode.Substring(0, 2) + "' and soum_code='" + com_districtCode.Substring(2, 2) + "' and convert(isnull(is_inactive,0), 'System.Int32')=0").Length == 0)
                    {
                        com_districtCode = "0000"; isInitialized = true;
                    }
                }
                else
                {
                    com_districtCode = "0000"; isInitialized = true;
                }
                // The checked or replaced code is written back, so later readers of district_code
                // see "0000" instead of an unknown value.
                PluginInterface.FormPlugin.DefaultSettings.district_code = com_districtCode;
            }

            // The local MAC address is refreshed on every call, including in offline mode.
            PluginInterface.FormPlugin.local_macAddress = GetMacAddress();

            // comHelper is created, subscribed and started only once. Later calls keep the
            // existing instance, so the WriteLog handler is not attached twice and start_all is
            // not repeated.
            if (comHelper == null)
            {
                comHelper = new com_some.com_somei();
                comHelper.onWriteLog += WriteLog;
                comHelper.start_all();
            }

            // The result is empty in offline mode or when no appl_options_v2 row was found.
            // Otherwise it holds the six "t"-marked URL fields in their fixed order.
            return com_regstrstr;
        }
    }
}
