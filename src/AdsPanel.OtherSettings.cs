/*
 * Fills the shared static settings in FormPlugin.DefaultSettings and several static fields of this
 * class. It reads from two sources in a fixed order: first a Settings.txt file next to the
 * executable, then, unless offline mode is on, the SQL tables main, activation, warehouse and
 * banner. A database value that is not null replaces the file value for the same setting, as with
 * is_VAT_tulugch, IsCalcCost and ExportImport_Folder. Each failed query closes the connection and
 * returns at once, which also skips the activation check and the service start at the end. A
 * missing activation row does the same.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Data;
using System.Data.SqlClient;
using PluginInterface;
using System.IO;
using System.IO.Compression;

namespace AdsPanel
{
    public partial class AdsPanel : UserControl
    {
        /// <summary>
        /// Static, so it works only on static state. Calling it again re-reads the file and the
        /// database over values already set. Many database fields are assigned only when their
        /// column is not null, so those keep whatever an earlier call or the file left in them.
        /// </summary>
        private static void LoadSettings()
        {
            // Seeds the shared NULL list with both DBNull.Value and null, so every later
            // NULL.Contains check treats a database null and a C# null alike as "no value". The
            // count guard stops a second call from adding duplicates.
            if (PluginInterface.FormPlugin.NULL.Count == 0)
            {
                PluginInterface.FormPlugin.NULL.Add(DBNull.Value);
                PluginInterface.FormPlugin.NULL.Add(null);
            }
            // With no settings file, every file-driven setting keeps its default and loading goes
            // straight on to the database block.
            if (File.Exists(Application.StartupPath + @"\Settings.txt"))
            {
                // Entries are separated by ';' and each key is separated from its value by '|',
                // for example "active_warehouse_id|3;is_enable_VAT|true". The outer Trim removes
                // whitespace around the whole text. A trailing ';' produces an empty entry, and
                // its empty key falls to the default case without reading pair[1].
                foreach (string setting in File.ReadAllText(Application.StartupPath + @"\Settings.txt").Trim().Split(';'))
                {
                    // Each entry is trimmed so that keys placed on new lines still match. A
                    // recognised key must be followed by '|' and a value, because pair[1] is read
                    // without a length check. A value containing '|' is cut at that character:
                    // "printer_name|A|B" gives "A".
                    string[] pair = setting.Trim().Split('|');
                    // Keys are matched case-sensitively, and key names mix styles (for example
                    // "hasJor" but "IsStopQty"). A key that is not listed here is ignored.
                    switch (pair[0])
                    {
                        case "ExportImport_Folder":
                            // This may be replaced by the main table's ExportImport_Folder. If
                            // that column holds too short a value, this file value is written back
                            // to the database instead.
                            PluginInterface.FormPlugin.DefaultSettings.ExportImport_Folder = pair[1];
                            break;
                        case "Export_start_date":
                            // The value must be numeric year-month-day parts split by '-'. A
                            // non-numeric part makes Convert.ToInt32 throw, and an out-of-range
                            // month or day makes the DateTime constructor throw. Neither is caught
                            // in this method.
                            string[] yms = pair[1].Split('-');
                            PluginInterface.FormPlugin.DefaultSettings.export_start_date = new DateTime( Convert.ToInt32(yms[0]),Convert.ToInt32(yms[1]),Convert.ToInt32(yms[2]));
                            break;

                        case "active_warehouse_id":
                            // This warehouse id selects the warehouse row in both warehouse
                            // queries further down. A non-numeric value throws FormatException out
                            // of LoadSettings.
                            PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id = Convert.ToInt32(pair[1]);
                            break;
                        case "district_code":
                            // When POSAPI3 and VAT are both on, this code is checked against the
                            // district table further down and may be replaced there.
                            PluginInterface.FormPlugin.DefaultSettings.district_code = pair[1];
                            break;
                        case "is_enable_VAT":
                            // Can be forced back to false later when the first DEVICE row has no
                            // usable first column.
                            PluginInterface.FormPlugin.DefaultSettings.is_enable_VAT = Convert.ToBoolean(pair[1]);
                            break;
                        case "auto_sync_VAT_time":
                            PluginInterface.FormPlugin.DefaultSettings.auto_sync_VAT_time = Convert.ToInt32(pair[1]);
                            break;
                        case "is_VAT_tulugch":
                            // Can be overwritten twice later: first by the main table, then by the
                            // warehouse row when its regno and is_VAT_receive conditions hold.
                            PluginInterface.FormPlugin.DefaultSettings.is_VAT_tulugch = Convert.ToBoolean(pair[1]);
                            break;
                        case "PrinterPaperWidth":
                            PluginInterface.FormPlugin.DefaultSettings.PrinterPaperWidth = Convert.ToInt32(pair[1]);
                            break;
                        case "IsShortBarimt":
                            // Is reset to false further down when product_version ends up as
                            // "Standard".
                            PluginInterface.FormPlugin.DefaultSettings.IsShortBarimt = Convert.ToBoolean(pair[1]);
                            break;
                        case "barimt_margin_left":
                            PluginInterface.FormPlugin.DefaultSettings.BarimtMarginLeft = Convert.ToInt32(pair[1]);
                            break;
                        case "barimt_margin_right":
                            PluginInterface.FormPlugin.DefaultSettings.BarimtMarginRight = Convert.ToInt32(pair[1]);
                            break;
                        case "printer_name":
                            PluginInterface.FormPlugin.DefaultSettings.printer_name = pair[1];
                            break;
                        case "hasJor":
                            PluginInterface.FormPlugin.DefaultSettings.HasJor = Convert.ToBoolean(pair[1].Trim());
                            break;
                        case "is_print_barimt":
                            PluginInterface.FormPlugin.DefaultSettings.IsPrintBarimt = Convert.ToBoolean(pair[1].Trim());
                            break;
                        case "IsStopQty":
                            PluginInterface.FormPlugin.DefaultSettings.IsStopQty = Convert.ToBoolean(pair[1].Trim());
                            break;
                        case "IsCalcCost":
                            // Is overwritten by the main table's IsCalcCost column when that
                            // column is not null.
                            PluginInterface.FormPlugin.DefaultSettings.IsCalcCost = Convert.ToBoolean(pair[1].Trim());
                            break;
                        case "backup_interval":
                            PluginInterface.FormPlugin.DefaultSettings.backup_interval = Convert.ToInt32(pair[1].Trim());
                            break;
                        case "IsCalcMinus":
                            PluginInterface.FormPlugin.DefaultSettings.IsCalcMinus = Convert.ToBoolean(pair[1].Trim());
                            break;
                        case "pos_display_name":
                            PluginInterface.FormPlugin.DefaultSettings.pos_display_name = pair[1].Trim();
                            break;
                        case "IsAutoLoadUldegdel":
                            PluginInterface.FormPlugin.DefaultSettings.IsAutoLoadUldegdel = Convert.ToBoolean(pair[1].Trim());
                            break;
                        case "CartReader_PortName":
                            PluginInterface.FormPlugin.DefaultSettings.CartReader_PortName = pair[1].Trim();
                            break;
                        case "barimt_print_count":
                            PluginInterface.FormPlugin.DefaultSettings.barimt_print_count = Convert.ToInt32(pair[1].Trim());
                            break;
                        case "IsJorBarigchCanEditTsahim":
                            PluginInterface.FormPlugin.DefaultSettings.IsJorBarigchCanEditTsahim = Convert.ToBoolean(pair[1].Trim());
                            break;
                        case "nd_send_interval":
                            PluginInterface.FormPlugin.DefaultSettings.nd_send_interval = Convert.ToInt32(pair[1].Trim());
                            break;
                        case "is_show_reclampanel":
                            PluginInterface.FormPlugin.DefaultSettings.is_show_reclampanel = Convert.ToBoolean(pair[1].Trim());
                            break;
                        case "update_interval":
                            PluginInterface.FormPlugin.DefaultSettings.update_interval = Convert.ToInt32(pair[1].Trim());
                            break;
                        case "is_do_export_import":
                            PluginInterface.FormPlugin.DefaultSettings.is_do_export_import = Convert.ToBoolean(pair[1].Trim());
                            break;
                        case "import_before_export":
                            PluginInterface.FormPlugin.DefaultSettings.import_before_export = Convert.ToBoolean(pair[1].Trim());
                            break;
                        case "IsExportCounting":
                            PluginInterface.FormPlugin.DefaultSettings.IsExportCounting = Convert.ToBoolean(pair[1].Trim());
                            break;
                        case "is_import_user":
                            PluginInterface.FormPlugin.DefaultSettings.is_import_user = Convert.ToBoolean(pair[1].Trim());
                            break;
                        case "posapi_Version":
                            // Only the values "2" and "3" change the version, through two
                            // independent checks. Any other value leaves posapi_Version as it was.
                            if (pair[1].Trim() == "2") // POSAPI_VERSION = 2.0
                            {
                                PluginInterface.FormPlugin.DefaultSettings.posapi_Version = PluginInterface.FormPlugin.DefaultSettings.POSAPI_VERSION.POSAPI2;
                            }
                            if (pair[1].Trim() == "3") // POSAPI_VERSION = 3.0
                            {
                                PluginInterface.FormPlugin.DefaultSettings.posapi_Version = PluginInterface.FormPlugin.DefaultSettings.POSAPI_VERSION.POSAPI3;
                            }  
                            break;
                        case "posapi3_URL_base":
                            PluginInterface.FormPlugin.DefaultSettings.posapi3_URL_base = pair[1].Trim();
                            break;
                        case "Active_Warehouse_merchantTin":
                            // Can be replaced by the warehouse query's
                            // active_warehouse_merchantTin column when that column exists and is
                            // not null.
                            PluginInterface.FormPlugin.DefaultSettings.active_warehouse_merchantTin = pair[1].Trim();
                            break;
                        case "EMD_Type":
                            // "2" maps to EMD_100 and "3" maps to JOR_100. Any other value leaves
                            // emdjor_Version unchanged.
                            if (pair[1].Trim() == "2") // EMD_VERSION = 2.0
                            {
                                PluginInterface.FormPlugin.DefaultSettings.emdjor_Version = PluginInterface.FormPlugin.DefaultSettings.EMDJOR_VERSION.EMD_100;
                            }
                            if (pair[1].Trim() == "3") // EMD_VERSION = 3.0
                            {
                                PluginInterface.FormPlugin.DefaultSettings.emdjor_Version = PluginInterface.FormPlugin.DefaultSettings.EMDJOR_VERSION.JOR_100;
                            }  
                            break;
                        case "IsEPosConnected":
                            PluginInterface.FormPlugin.DefaultSettings.IsEPosConnected = Convert.ToBoolean(pair[1]);
                            break;
                        case "epos_bank":
                            PluginInterface.FormPlugin.DefaultSettings.epos_bank = pair[1];
                            break;
                        case "epos_kanb_prg_name":
                            PluginInterface.FormPlugin.DefaultSettings.epos_kanb_prg_name = pair[1];
                            break;
                        case "epos_reader_id":
                            PluginInterface.FormPlugin.DefaultSettings.epos_reader_id = pair[1];
                            break;
                        default:
                            break;
                    }

                }
            }



            #region MAIN CODE
            // In offline mode the whole database block is skipped, and control goes straight to
            // the activation check and the service start.
            if (!Is_In_Offline_Mode)
            {
                // A null connection returns at once. That skips all database settings,
                // CheckActivationStatus, the MAC lookup and the service start.
                SqlConnection conn = conn_super();
                if (conn == null)
                {
                    return;
                }
                // This one DataSet is reused for every later query, each filled under its own
                // table name. The name "MAIN" is used again for the warehouse query.
                DataSet ds = new DataSet();
                // FillDataSet reports success as a bool. On failure the connection is closed, any
                // close error is swallowed, and the method returns. Each later query follows the
                // same pattern.
                if (!FillDataSet(ds, @"
SELECT * FROM main
", "MAIN", conn, CommandType.Text))
                {
                    try
                    {
                        conn.Close();
                    }
                    catch
                    {
                    }
                    return;
                }
                // If main has no rows, every main-table setting below is skipped, vat_percent
                // included, but loading goes on with the activation query.
                if (ds.Tables["MAIN"].Rows.Count > 0)
                {
                    // Only the first row of main is read, so main is treated as one row of
                    // settings.
                    DataRow dr = ds.Tables["MAIN"].Rows[0];
                    // Columns read without a Columns.Contains guard, such as is_OF_DB here, must
                    // exist in main or the DataRow indexer throws. A null value just leaves the
                    // setting unchanged.
                    if (PluginInterface.FormPlugin.NULL.Contains(dr["is_OF_DB"])==false)
                    {
                        PluginInterface.FormPlugin.DefaultSettings.is_OF_DB = Convert.ToBoolean(dr["is_OF_DB"]);
                    }
                    
                    // is_OF_DB chooses which column supplies UpdateURL: UpdateURL when it is
                    // false, UpdateURL2 when it is true. A blank or whitespace-only URL leaves the
                    // previous value in place.
                    if (PluginInterface.FormPlugin.DefaultSettings.is_OF_DB == false)
                    {
                        if (PluginInterface.FormPlugin.NULL.Contains(dr["UpdateURL"]) == false && dr["UpdateURL"].ToString().Trim().Length > 0)
                        {
                            PluginInterface.FormPlugin.DefaultSettings.UpdateURL = dr["UpdateURL"].ToString().ToString();
                        }
                    }
                    else
                    {
                        if (PluginInterface.FormPlugin.NULL.Contains(dr["UpdateURL2"]) == false && dr["UpdateURL2"].ToString().Trim().Length > 0)
                        {
                            PluginInterface.FormPlugin.DefaultSettings.UpdateURL = dr["UpdateURL2"].ToString().ToString();
                        }
                    }
                    if (PluginInterface.FormPlugin.NULL.Contains(dr["is_VAT_tulugch"]) == false)
                    {
                        PluginInterface.FormPlugin.DefaultSettings.is_VAT_tulugch = Convert.ToBoolean(dr["is_VAT_tulugch"]);
                    }
                    if (PluginInterface.FormPlugin.NULL.Contains(dr["FileArchive_Folder"]) == false)
                    {
                        PluginInterface.FormPlugin.DefaultSettings.FileArchive_Folder = dr["FileArchive_Folder"].ToString();
                    }
                    if (PluginInterface.FormPlugin.NULL.Contains(dr["FileArchive_UploadURL"]) == false)
                    {
                        PluginInterface.FormPlugin.DefaultSettings.FileArchive_UploadURL = dr["FileArchive_UploadURL"].ToString();
                    }
                    PluginInterface.FormPlugin.DefaultSettings.FileArchive_Upload_UserName = Decrypt("Ry0kvW4xwdRafKSQ3y6TkA4cJd-1942A");
                    PluginInterface.FormPlugin.DefaultSettings.FileArchive_Upload_Password = Decrypt("FguqIHe_PuN8CK8TbL5DCW5jFH-2633Q");
                    if (PluginInterface.FormPlugin.NULL.Contains(dr["FileArchive_DownloadURL"]) == false)
                    {
                        PluginInterface.FormPlugin.DefaultSettings.FileArchive_DownloadURL = dr["FileArchive_DownloadURL"].ToString();
                    }


                    PluginInterface.FormPlugin.DefaultSettings.Http_Upload_Username = Decrypt("mCYCMs1T_kzeiRQ055q5JA4cSM-1942A");
                    PluginInterface.FormPlugin.DefaultSettings.Http_Upload_Password = Decrypt("DeMHc8xe4ZI-Z3q34ZHXTo6rYI-5015S");
                    PluginInterface.FormPlugin.DefaultSettings.Http_Upload_BaseURL = "http://fileserver.allevo.com:8091";
                    PluginInterface.FormPlugin.DefaultSettings.Http_Upload_DirOnRemote = "./html/Public/Home/zurag/";

                    if (PluginInterface.FormPlugin.NULL.Contains(dr["is_only_import_price_from_0"]) == false)
                    {
                        PluginInterface.FormPlugin.DefaultSettings.is_only_import_price_from_0 = Convert.ToBoolean(dr["is_only_import_price_from_0"]);
                    }
                    // A database folder is used only when its trimmed text is longer than two
                    // characters. For example, "C:" is rejected. In that case, a file value longer
                    // than two characters, such as "D:\Ex", is written into main instead.
                    if (PluginInterface.FormPlugin.NULL.Contains(dr["ExportImport_Folder"]) == false && dr["ExportImport_Folder"].ToString().Trim().Length > 2)
                    {
                        PluginInterface.FormPlugin.DefaultSettings.ExportImport_Folder = dr["ExportImport_Folder"].ToString();
                    }
                    else
                    {
                        if (PluginInterface.FormPlugin.DefaultSettings.ExportImport_Folder.Trim().Length > 2)
                        {
                            // The statement has no WHERE clause, so it sets the folder on every
                            // row of main. It runs on FormPlugin.DBRes.conn rather than on the
                            // local conn. Any failure is swallowed, so loading goes on.
                            SqlCommand cmd = new SqlCommand(@"UPDATE MAIN SET ExportImport_Folder=@v", FormPlugin.DBRes.conn);
                            cmd.Parameters.Add("v",SqlDbType.NVarChar,100).Value = PluginInterface.FormPlugin.DefaultSettings.ExportImport_Folder;
                            try
                            {
                                cmd.ExecuteNonQuery();
                            }
                            catch
                            {
                            }
                        }
                    }
                    if (PluginInterface.FormPlugin.NULL.Contains(dr["ExportImport_UploadURL"]) == false)
                    {
                        PluginInterface.FormPlugin.DefaultSettings.ExportImport_UploadURL = dr["ExportImport_UploadURL"].ToString();
                    }
                    PluginInterface.FormPlugin.DefaultSettings.ExportImport_Upload_UserName = Decrypt("V9I0HSRuc03Ls-16lUzvJA4cOF-1942A");
                    PluginInterface.FormPlugin.DefaultSettings.ExportImport_Upload_Password = Decrypt("CspoApW4aPpoPPYTbrBvuB2yIc-8730R");
                    if (PluginInterface.FormPlugin.NULL.Contains(dr["ExportImport_DownloadURL"]) == false)
                    {
                        PluginInterface.FormPlugin.DefaultSettings.ExportImport_DownloadURL = dr["ExportImport_DownloadURL"].ToString();
                    }

                    if (PluginInterface.FormPlugin.NULL.Contains(dr["IsCalcCost"]) == false)
                    {
                        PluginInterface.FormPlugin.DefaultSettings.IsCalcCost = Convert.ToBoolean(dr["IsCalcCost"]);
                    }

                    if (PluginInterface.FormPlugin.NULL.Contains(dr["is_need_namtar"]) == false)
                    {
                        // The column is_need_namtar feeds the differently named
                        // IsRequirePartnerOnZeeleer.
                        PluginInterface.FormPlugin.DefaultSettings.IsRequirePartnerOnZeeleer = Convert.ToBoolean(dr["is_need_namtar"]);
                    }
                    if (PluginInterface.FormPlugin.NULL.Contains(dr["IsSamePriceChecked"]) == false)
                    {
                        PluginInterface.FormPlugin.DefaultSettings.IsSamePriceChecked = Convert.ToBoolean(dr["IsSamePriceChecked"]);
                    }
                    // This restriction flag is read only for databases marked is_OF_DB. Otherwise
                    // it keeps its earlier value.
                    if (PluginInterface.FormPlugin.DefaultSettings.is_OF_DB)
                    {
                        if (PluginInterface.FormPlugin.NULL.Contains(dr["is_restrict_baraa_by_accmove"]) == false)
                        {
                            PluginInterface.FormPlugin.DefaultSettings.IsRestrictBaraaByAccmove = Convert.ToBoolean(dr["is_restrict_baraa_by_accmove"]);
                        }
                    }
                    // Guarded columns may be missing from main. When one is missing, its setting
                    // stays unchanged instead of the indexer throwing ArgumentException.
                    if (ds.Tables["MAIN"].Columns.Contains("is_log_user_action")==true)
                    {
                        if (PluginInterface.FormPlugin.NULL.Contains(dr["is_log_user_action"]) == false)
                        {
                            PluginInterface.FormPlugin.DefaultSettings.is_log_user_action = Convert.ToBoolean(dr["is_log_user_action"]);
                        }
                    }
                    if (PluginInterface.FormPlugin.NULL.Contains(dr["is_use_sale_price_unit"]) == false)
                    {
                        PluginInterface.FormPlugin.DefaultSettings.is_use_sale_price_unit = Convert.ToBoolean(dr["is_use_sale_price_unit"]);
                    }
                    if (ds.Tables["MAIN"].Columns.Contains("is_no_hasah_strict")==true)
                    {
                        if (PluginInterface.FormPlugin.NULL.Contains(dr["is_no_hasah_strict"]) == false)
                        {
                            PluginInterface.FormPlugin.DefaultSettings.is_no_hasah_strict = Convert.ToBoolean(dr["is_no_hasah_strict"]);
                        }
                    }
                    if (ds.Tables["MAIN"].Columns.Contains("is_refresh_home_auto") == true)
                    {
                        if (PluginInterface.FormPlugin.NULL.Contains(dr["is_refresh_home_auto"]) == false)
                        {
                            PluginInterface.FormPlugin.DefaultSettings.is_refresh_home_auto = Convert.ToBoolean(dr["is_refresh_home_auto"]);
                        }
                    }
                    if (ds.Tables["MAIN"].Columns.Contains("com_is_supplier") == true)
                    {
                        if (PluginInterface.FormPlugin.NULL.Contains(dr["com_is_supplier"]) == false)
                        {
                            // Unlike most values here, this one goes to a static field on
                            // FormPlugin, not to DefaultSettings.
                            PluginInterface.FormPlugin.com_is_supplier = Convert.ToBoolean(dr["com_is_supplier"]);
                        }
                    }
                    if (ds.Tables["MAIN"].Columns.Contains("is_forbid_posmain_f8") == true)
                    {
                        if (PluginInterface.FormPlugin.NULL.Contains(dr["is_forbid_posmain_f8"]) == false)
                        {
                            // This is stored in a field of this class, not in the shared settings
                            // object.
                            is_forbid_posmain_f8 = Convert.ToBoolean(dr["is_forbid_posmain_f8"]);
                        }
                    }
                    if (ds.Tables["MAIN"].Columns.Contains("EMDJOR100_ready") == true)
                    {
                        if (PluginInterface.FormPlugin.NULL.Contains(dr["EMDJOR100_ready"]) == false)
                        {
                            // The EMDJOR100 values go to static members of EMD_Staffs.Actions,
                            // where other code can read them.
                            EMD_Staffs.Actions.is_EMDJOR100_approved = Convert.ToBoolean(dr["EMDJOR100_ready"]);
                        }
                    }
                    if (ds.Tables["MAIN"].Columns.Contains("EMDJOR100_regno") == true)
                    {
                        if (PluginInterface.FormPlugin.NULL.Contains(dr["EMDJOR100_regno"]) == false)
                        {
                            EMD_Staffs.Actions.EMDJOR100_regno = dr["EMDJOR100_regno"].ToString();
                        }
                    }
                    if (ds.Tables["MAIN"].Columns.Contains("EMDJOR100_merchantTin") == true)
                    {
                        if (PluginInterface.FormPlugin.NULL.Contains(dr["EMDJOR100_merchantTin"]) == false)
                        {
                            EMD_Staffs.Actions.EMDJOR100_merchantTin = dr["EMDJOR100_merchantTin"].ToString();
                        }
                    }
                    if (ds.Tables["MAIN"].Columns.Contains("district_code") == true)
                    {
                        if (PluginInterface.FormPlugin.NULL.Contains(dr["district_code"]) == false)
                        {
                            // Parsed as an int into district_code101. This is separate from the
                            // string DefaultSettings.district_code taken from the file.
                            district_code101 = Convert.ToInt32(dr["district_code"]);
                        }
                    }
                    //is_db_online
                    if (ds.Tables["MAIN"].Columns.Contains("is_db_online") == false || 
                        (ds.Tables["MAIN"].Columns.Contains("is_db_online") == true && (PluginInterface.FormPlugin.NULL.Contains(dr["is_db_online"]) || (PluginInterface.FormPlugin.NULL.Contains(dr["is_db_online"]) == false && Convert.ToBoolean(dr["is_db_online"]) != PluginInterface.FormPlugin.is_db_online))))
                    {
                        // The update runs when is_db_online is missing from main, is null, or
                        // differs from FormPlugin.is_db_online. For example, if the stored value
                        // is false and the current value is true, it is written back. When the two
                        // are equal, no write happens.
                        SqlCommand cmd = new SqlCommand(@"
UPDATE main SET is_db_online=@v
", conn);
                        cmd.Parameters.Add("@v", SqlDbType.Bit).Value = PluginInterface.FormPlugin.is_db_online;
                        try
                        {
                            cmd.ExecuteNonQuery();
                        }
                        catch (SqlException s)
                        {
                            // Only SqlException is caught and logged, for instance when the column
                            // does not exist and the UPDATE fails. Other exceptions leave
                            // LoadSettings.
                            onWriteLog("[is_db_online]" + s.Message, FormPlugin.HomeMessageType.red, Color.Black, false, false, true, null, string.Empty, null);
                        }
                    }
                    if (ds.Tables["MAIN"].Columns.Contains("is_reload_db_name") == true)
                    {
                        if (PluginInterface.FormPlugin.NULL.Contains(dr["is_reload_db_name"]) == false)
                        {
                            is_reload_db_name = Convert.ToBoolean(dr["is_reload_db_name"]);
                        }
                    }
                    if (ds.Tables["MAIN"].Columns.Contains("PARTNER_USE_BANK") == true)
                    {
                        if (PluginInterface.FormPlugin.NULL.Contains(dr["PARTNER_USE_BANK"]) == false)
                        {
                            PARTNER_USE_BANK = Convert.ToBoolean(dr["PARTNER_USE_BANK"]);
                        }
                    }
                    // vat_percent is fetched by its own query into table "VAT". Failure follows
                    // the same close-and-return path.
                    if (!FillDataSet(ds, @"SELECT vat_percent FROM main", "VAT", conn, CommandType.Text))
                    {
                        try
                        {
                            conn.Close();
                        }
                        catch
                        {
                        }
                        return;
                    }
                    if (ds.Tables["VAT"].Rows.Count > 0)
                    {
                        // Takes the first column of the first row, which is vat_percent.
                        PluginInterface.FormPlugin.DefaultSettings.vat_percent = Convert.ToDecimal(ds.Tables["VAT"].Rows[0][0]);
                    }
                    else
                    {
                        // A value of 10 is used when the VAT query returns no rows.
                        PluginInterface.FormPlugin.DefaultSettings.vat_percent = 10;
                    }
                }


                // Activation
                if (!FillDataSet(ds, @"SELECT * FROM activation WHERE " + PluginInterface.FormPlugin.activation_id.ToString() + @"
", "ACTIVATION", conn, CommandType.Text))
                {
                    try
                    {
                        conn.Close();
                    }
                    catch
                    {
                    }
                    return;
                }
                // Without an activation row, the connection is closed, a red message is logged,
                // and the method returns. That skips the warehouse, device and banner queries, the
                // activation check and the service start.
                if (ds.Tables["ACTIVATION"].Rows.Count > 0)
                {
                    activation_row = ds.Tables["ACTIVATION"].Rows[0];
                    com_regno = activation_row["com_regno"].ToString().Trim();
                    // A company registration number of five characters or fewer, such as "12345",
                    // is cleared. So is the exact value "0000000". Anything longer keeps its
                    // trimmed text.
                    if (PluginInterface.FormPlugin.NULL.Contains(com_regno) || com_regno.ToString().Length <= 5 || com_regno.ToString() == "0000000")
                    {
                        com_regno = String.Empty;
                    }
                    com_name = activation_row["com_name"].ToString().Trim();
                    hdd_noseg = activation_row["hdd_noseg"].ToString().Trim();
                    activation_no = activation_row["activation_no"].ToString().Trim();
                    ash_chadahgui_solih = activation_row["ash_chadahgui_solih"].ToString().Trim();
                    erguuleh_too = activation_row["erguuleh_too"].ToString().Trim();
                    if (PluginInterface.FormPlugin.NULL.Contains(activation_row["hdd_id_encoded"]) == false)
                    {
                        PluginInterface.FormPlugin.hdd_id_encoded = activation_row["hdd_id_encoded"].ToString();
                    }
                    if (PluginInterface.FormPlugin.NULL.Contains(activation_row["activation_end_date_encoded"]) == false)
                    {
                        // The encoded end date is kept as-is on FormPlugin, then decrypted and
                        // parsed. activation_end_date therefore holds either a DateTime or
                        // DBNull.Value.
                        FormPlugin.activation_end_date_encoded = activation_row["activation_end_date_encoded"].ToString();
                        try
                        {
                            activation_end_date = Convert.ToDateTime(Decrypt(FormPlugin.activation_end_date_encoded));
                        }
                        catch
                        {
                            // Any failure, either while decrypting or while converting to a date,
                            // turns into DBNull.Value instead of an exception.
                            activation_end_date = DBNull.Value;
                        }
                    }

                    if (PluginInterface.FormPlugin.NULL.Contains(activation_row["is_allowed_noat"]) == false)
                    {
                        try
                        {
                            // Handled like the end date: the decrypted text on success,
                            // DBNull.Value on any failure. When the column is null, allowed_noat
                            // keeps its previous value.
                            allowed_noat = Decrypt(activation_row["is_allowed_noat"].ToString());
                        }
                        catch
                        {
                            allowed_noat = DBNull.Value;
                        }
                    }
                    
                }
                else
                {
                    try
                    {
                        conn.Close();
                    }
                    catch
                    {
                    }
                    // The message is logged in red with flag values that differ from the
                    // is_db_online log above.
                    onWriteLog("ActivationsonToo olson Tohirgoo olgono uu.Cyvatix Systems ruu hanandana uu.", FormPlugin.HomeMessageType.red, Color.Red, false, true, false, null, string.Empty, null);
                    return;
                }


                // Warehouse UD/DELGUUR hereglegch
                if (!FillDataSet(ds, @"SELECT * FROM warehouse WHERE warehouse_id=" + PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id.ToString(), "MAIN", conn, CommandType.Text))
                {
                    try
                    {
                        conn.Close();
                    }
                    catch
                    {
                        
                    }
                    return;
                }
                if (ds.Tables["MAIN"].Rows.Count > 0)
                {
                    DataRow dr = ds.Tables["MAIN"].Rows[0];
                    // Credentials are copied only when the username is not blank. The password is
                    // taken as stored, and a database null turns into an empty string through
                    // DBNull's ToString.
                    if (PluginInterface.FormPlugin.NULL.Contains(dr["UD_BOSS_hervee_username"]) == false && dr["UD_BOSS_hervee_username"].ToString().Trim().Length > 0)
                    {
                        PluginInterface.FormPlugin.DefaultSettings.nd_username = dr["UD_BOSS_hervee_username"].ToString();
                        PluginInterface.FormPlugin.DefaultSettings.nd_password = dr["UD_BOSS_hervee_password"].ToString();
                    }
                    // All seven warehouse flags are reset to false first. A null column then
                    // yields false rather than a value left over from an earlier call.
                    __is_use_series = false;
                    __CanSellMinus = false;
                    __IsManualDiscount = false;
                    __IsPartner1 = false;
                    __is_series_auto_fifo = false;
                    __is_show_series = false;
                    __is_use_Cyvatix_on_active_wh = false;

                    if (PluginInterface.FormPlugin.NULL.Contains(dr["is_use_series"]) == false)
                    {
                        __is_use_series = Convert.ToBoolean(dr["is_use_series"]);
                    }

                    if (PluginInterface.FormPlugin.NULL.Contains(dr["can_sell_minus"]) == false)
                    {
                        __CanSellMinus = Convert.ToBoolean(dr["can_sell_minus"]);
                    }

                    if (PluginInterface.FormPlugin.NULL.Contains(dr["is_manual_discount_ny_allow"]) == false)
                    {
                        __IsManualDiscount = Convert.ToBoolean(dr["is_manual_discount_ny_allow"]);
                    }

                    // The column name contains a hyphen, which the DataRow string indexer accepts
                    // as it stands.
                    if (PluginInterface.FormPlugin.NULL.Contains(dr["is_negj-unee_harillaga_togtooh"]) == false)
                    {
                        __IsPartner1 = Convert.ToBoolean(dr["is_negj-unee_harillaga_togtooh"]);
                    }

                    if (PluginInterface.FormPlugin.NULL.Contains(dr["is_series_auto_fifo"]) == false)
                    {
                        __is_series_auto_fifo = Convert.ToBoolean(dr["is_series_auto_fifo"]);
                    }

                    if (PluginInterface.FormPlugin.NULL.Contains(dr["f8_mashin_garah_eseh"]) == false)
                    {
                        __is_show_series = Convert.ToBoolean(dr["f8_mashin_garah_eseh"]);
                    }

                    if (PluginInterface.FormPlugin.NULL.Contains(dr["is_junshil_huvi_use"]) == false)
                    {
                        __is_use_Cyvatix_on_active_wh = Convert.ToBoolean(dr["is_junshil_huvi_use"]);
                    }

                    string regno_wh = dr["regno"].ToString().Trim();
                    // The warehouse overrides is_VAT_tulugch only when all of these hold: regno is
                    // not one of the five listed values, regno has at least seven characters, and
                    // is_VAT_receive is not null and true. For example, "1234567" with
                    // is_VAT_receive true applies the override. Short-circuit evaluation keeps
                    // Convert.ToBoolean from ever receiving a null.
                    if (regno_wh != "4444444" && regno_wh != "5555555" && regno_wh != "0000007" && regno_wh != "0000008" && regno_wh != "0000009" &&
                        regno_wh.Length >= 7 && PluginInterface.FormPlugin.NULL.Contains(dr["is_VAT_receive"]) == false && Convert.ToBoolean(dr["is_VAT_receive"]))
                    {
                        if (PluginInterface.FormPlugin.NULL.Contains(dr["is_VAT_tulugch"]) == false)
                        {
                            PluginInterface.FormPlugin.DefaultSettings.is_VAT_tulugch = Convert.ToBoolean(dr["is_VAT_tulugch"]);
                        }
                    }

                    
                    BIGBOSS_ST = FormPlugin.ISNULL(dr["BIGBOSS_ST"], DBNull.Value);
                    master = FormPlugin.ISNULL(dr["MASTER_ST"], DBNull.Value);
                    technologi = FormPlugin.ISNULL(dr["TECH_ST"], DBNull.Value);
                    ceo = FormPlugin.ISNULL(dr["CEO_ST"], DBNull.Value);
                    wh_com_regno = FormPlugin.ISNULL(dr["com_regno"], DBNull.Value);
                    wh_hdd_noseg = FormPlugin.ISNULL(dr["hdd_noseg"], DBNull.Value);
                    Object is_phone57 = FormPlugin.ISNULL(dr["is_phone57"], DBNull.Value);
                    Object is_phone80 = FormPlugin.ISNULL(dr["is_phone80"], DBNull.Value);
                    Object is_phone112 = FormPlugin.ISNULL(dr["is_phone112"], DBNull.Value);

                    // Starts at "Standard". Each later true flag overrides the earlier ones in the
                    // order 57, 80, 112. For example, if is_phone57 and is_phone112 are both true,
                    // the result is "Standard Mini". Null and DBNull are both checked before
                    // Convert.ToBoolean.
                    product_version = "Standard";
                    if (is_phone57 != null && is_phone57 != (Object)DBNull.Value
                        && Convert.ToBoolean(is_phone57))
                    {
                        product_version = "Lite";
                    }
                    if (is_phone80 != null && is_phone80 != (Object)DBNull.Value
                        && Convert.ToBoolean(is_phone80))
                    {
                        product_version = "Super Mini";
                    }
                    if (is_phone112 != null && is_phone112 != (Object)DBNull.Value
                        && Convert.ToBoolean(is_phone112))
                    {
                        product_version = "Standard Mini";
                    }
                    valid_end = FormPlugin.ISNULL(dr["VALID_END"], DBNull.Value);
                    License_No = FormPlugin.ISNULL(dr["License_No"], DBNull.Value);
                    // A short receipt set in the file is honoured only for the three non-Standard
                    // versions.
                    if (PluginInterface.FormPlugin.DefaultSettings.IsShortBarimt && product_version == "Standard")
                    {
                        PluginInterface.FormPlugin.DefaultSettings.IsShortBarimt = false;
                    }
                    // The merchant TIN from this query replaces the one read from Settings.txt,
                    // but only when the column exists and is not null.
                    if (ds.Tables["MAIN"].Columns.Contains("active_warehouse_merchantTin") == true)
                    {
                        if (PluginInterface.FormPlugin.NULL.Contains(dr["active_warehouse_merchantTin"]) == false)
                        {
                            PluginInterface.FormPlugin.DefaultSettings.active_warehouse_merchantTin = dr["active_warehouse_merchantTin"].ToString().Trim();
                        }
                    }
                    if (ds.Tables["MAIN"].Columns.Contains("is_NatAccess_Zuv") == true)
                    {
                        if (PluginInterface.FormPlugin.NULL.Contains(dr["is_NatAccess_Zuv"]) == false)
                        {
                            is_NatAccess_Zuv = Convert.ToBoolean(dr["is_NatAccess_Zuv"]);
                        }
                    }
                    if (ds.Tables["MAIN"].Columns.Contains("send_data_to_ard_auto") == true)
                    {
                        if (PluginInterface.FormPlugin.NULL.Contains(dr["send_data_to_ard_auto"]) == false)
                        {
                            send_data_to_ard_auto = Convert.ToBoolean(dr["send_data_to_ard_auto"]);
                        }
                    }
                    

                }

                // DEVICE bolon BANNER
                if (!FillDataSet(ds, @"
SELECT * FROM warehouse WHERE warehouse_id=" + 
PluginInterface.FormPlugin.DefaultSettings.active_warehouse_id.ToString() 
+ @";

SELECT TOP 500 * FROM banner
WHERE is_for_sold=0
AND 
(start_date IS NULL OR (start_date IS NOT NULL AND start_date<=getdate()))
AND 
(end_date IS NULL OR (end_date IS NOT NULL AND end_date>=getdate()))
ORDER BY NEWID();

SELECT TOP 500 * FROM banner
WHERE is_for_sold=1
AND 
(start_date IS NULL OR (start_date IS NOT NULL AND start_date<=getdate()))
AND 
(end_date IS NULL OR (end_date IS NOT NULL AND end_date>=getdate()))
ORDER BY NEWID()
", "DEVICE", conn, CommandType.Text))
                {
                    try
                    {
                        conn.Close();
                    }
                    catch
                    {

                    }
                    return;
                }
                // The first column of the first DEVICE row becomes FormPlugin.com_regno. If there
                // is no row, or that value is null, VAT is turned off and the problem is logged.
                // That also skips the district check below.
                if (ds.Tables["DEVICE"].Rows.Count > 0 && PluginInterface.FormPlugin.NULL.Contains(ds.Tables["DEVICE"].Rows[0][0]) == false)
                {
                    PluginInterface.FormPlugin.com_regno = ds.Tables["DEVICE"].Rows[0][0];
                }
                else
                {
                    PluginInterface.FormPlugin.DefaultSettings.is_enable_VAT = false;
                    onWriteLog("[warehouse] aguulah moduliinh hiin sungalt doorh TOO-e oldsongui",FormPlugin.HomeMessageType.red,Color.Red,false,true,false,null, string.Empty, null);
                    
                }
                // Under POSAPI3 with VAT enabled, the district code is checked and normalised. The
                // result is written back to DefaultSettings even when it does not change.
                if (PluginInterface.FormPlugin.DefaultSettings.posapi_Version == PluginInterface.FormPlugin.DefaultSettings.POSAPI_VERSION.POSAPI3
                    && PluginInterface.FormPlugin.DefaultSettings.is_enable_VAT)
                {
                    // A four-character code is split into two pairs. For example, "2501" is looked
                    // up as code='25' AND code_duureg='01' in the district table.
                    string district_code_str0 = PluginInterface.FormPlugin.DefaultSettings.district_code;
                    if (district_code_str0.Length == 4)
                    {
                        DataSet dcds = new DataSet();
                        if (!FillDataSet(dcds, @"
SELECT code,code_duureg,name
FROM frmn_ebarimt3_district_codes;
", "district_code", conn, CommandType.Text))
                        {
                            try
                            {
                                conn.Close();
                            }
                            catch
                            {

                            }
                            return;
                        }
                        // When no district row matches the pair, the fixed code "3500" is used and
                        // need_emd_balance_tuluv_update is set.
                        if (dcds.Tables["district_code"].Select("code='" + district_code_str0.Substring(0, 2) + "' AND code_duureg='" + district_code_str0.Substring(2, 2) + "'").Length == 0)
                        {
                            district_code_str0 = "3500";
                            need_emd_balance_tuluv_update = true;
                        }
                    }
                    else
                    {
                        // A code of any length other than four skips the lookup and gets the same
                        // fallback and flag.
                        district_code_str0 = "3500";
                        need_emd_balance_tuluv_update = true;
                    }
                    PluginInterface.FormPlugin.DefaultSettings.district_code = district_code_str0;
                    
                }
                // This is the normal close of the connection, and any error while closing is
                // ignored.
                try
                {
                    conn.Close();
                }
                catch
                {
                }
            }
            // Reached both in offline mode and after a full online load, but never after an early
            // return. This method only ever sets is_activation_valid to true. A successful check
            // that returns false leaves the flag unchanged and logs nothing.
            FormPlugin.Common_Output check_result = CheckActivationStatus();
            if (check_result.is_succeeded && check_result.bool_result)
            {
                is_activation_valid = true;
            }
            if (!check_result.is_succeeded)
            {
                onWriteLog("[activation] " + check_result.msg, FormPlugin.HomeMessageType.red, Color.Red, false, true, false, null, string.Empty, null);
            }
            // The local MAC address is stored on FormPlugin on every call.
            PluginInterface.FormPlugin.local_macAddress = GetLocalMacAddress();


            // The service is created, hooked to WriteLogHandler and started only once. Later calls
            // skip this, so the handler is not attached twice and start_all is not called again.
            if (some_service == null)
            {
                some_service = new com_some.com_somei();
                some_service.onWriteLog += WriteLogHandler;
                some_service.start_all();
            }
            #endregion
        }
    }
    
}
