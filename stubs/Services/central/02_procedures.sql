-- The central server's procedures the plug-in calls through the web API (exec_proc, exec_sql_dataset and
-- the REST routes that stand for a procedure). Each takes exactly the parameters its caller sends.
CREATE PROCEDURE GET_AMAR_PRT_DATA_RECLAM_CALL_LIST
AS
BEGIN
    SELECT Column1, INVID, Column2, INVCODE, INVDT1, ImgXoriginName FROM amar_prt_reclam ORDER BY Column1
END
GO
CREATE PROCEDURE SUPP_PRODINFO_SELECT_NO_PW_1_TVUM20240924 @regno nvarchar(50), @database nvarchar(50), @is_db_online bit, @warehouse_id int
AS
BEGIN
    SELECT supplier_id, regno, name, phone FROM supp_supplier WHERE is_active = 1 ORDER BY supplier_id
    SELECT p.prod_id, p.supplier_id, p.categ_id, p.name, p.barcode, p.price, p.updated_date
    FROM supp_prod p JOIN supp_supplier s ON s.supplier_id = p.supplier_id
    WHERE s.is_active = 1 ORDER BY p.prod_id
END
GO
CREATE PROCEDURE SUPP_PRODINFO_SELECT_NO_PW_2_selectPops1_TVUM20240924 @UpdatedDate datetime, @regno nvarchar(50)
AS
BEGIN
    SELECT prod_id, supplier_id, categ_id, name, barcode, price, updated_date
    FROM supp_prod WHERE is_popular = 1 AND updated_date >= @UpdatedDate ORDER BY prod_id
END
GO
CREATE PROCEDURE SUPP_PRODINFO_SELECT_NO_PW_3_selectSuppProd_TVUM20240924 @UpdatedDate datetime
AS
BEGIN
    SELECT photo_id, prod_id, url, updated_date FROM supp_photo WHERE updated_date >= @UpdatedDate ORDER BY photo_id
END
GO
CREATE PROCEDURE SUPP_PRODINFO_SELECT_NO_PW_9_selectCategs_TVUM20240924 @UpdatedDate datetime
AS
BEGIN
    SELECT categ_id, name, updated_date FROM supp_categ WHERE updated_date >= @UpdatedDate ORDER BY categ_id
END
GO
CREATE PROCEDURE SUPP_PRODINFO_RAZMER_SMALL_SELECT_NO_PW_SmallRazmers_TVUM20240924 @Action_code nvarchar(50), @regno nvarchar(50), @database nvarchar(50), @is_db_online bit, @warehouse_id int
AS
BEGIN
    SELECT id, a, c, e, g, j FROM supp_razmer
    WHERE size_kind = N'small' AND action_code = @Action_code AND is_active = 1 ORDER BY id
END
GO
CREATE PROCEDURE SUPP_PRODINFO_RAZMER_HUGE_SELECT_NO_PW_HugeRazmers_TVUM20240924 @Action_code nvarchar(50), @regno nvarchar(50), @database nvarchar(50), @is_db_online bit, @warehouse_id int, @有效之记录唯一标志 bit = 1
AS
BEGIN
    SELECT id, a, c, e, g, j FROM supp_razmer
    WHERE size_kind = N'huge' AND action_code = @Action_code AND (is_active = 1 OR @有效之记录唯一标志 = 0) ORDER BY id
END
GO
CREATE PROCEDURE SUPP_PRODINFO_READ_WITHpw_3_selectSuppProd_TVUM20240924
AS
BEGIN
    SELECT prod_id, supplier_id, categ_id, name, barcode, price, updated_date FROM supp_prod ORDER BY prod_id
END
GO
CREATE PROCEDURE ADS_PANEL_EBARIMT_SELECTsend_miss_revenue_A7ADTVUM256120240924 @regno nvarchar(50), @database nvarchar(50), @is_db_online bit, @warehouse_id int, @Date_from datetime, @Date_to datetime, @receipt_number nvarchar(50), @Instruction_ID int, @Ebarimt_dealType_ID int, @username nvarchar(100), @password nvarchar(100)
AS
BEGIN
    SELECT receipt_number, Instruction_ID, Ebarimt_dealType_ID, revenue_date, amount
    FROM ebarimt_miss_revenue
    WHERE regno = @regno AND warehouse_id = @warehouse_id AND receipt_number = @receipt_number
      AND revenue_date >= @Date_from AND revenue_date <= @Date_to
END
GO
CREATE PROCEDURE REPORT_AMAR_OFFER_DIRECTORDER @com_regno nvarchar(50), @suulgats_db nvarchar(50), @is_db_online bit, @warehouse_id int, @com_server nvarchar(50)
AS
BEGIN
    SELECT id, co_buyer_id, offer_text FROM amar_offer
    WHERE is_direct_order = 1 AND com_regno = @com_regno AND suulgats_db = @suulgats_db
      AND warehouse_id = @warehouse_id AND com_server = @com_server ORDER BY id
END
GO
CREATE PROCEDURE REPORT_AMAR_OFFER_ALL @com_regno nvarchar(50), @suulgats_db nvarchar(50), @is_db_online bit, @warehouse_id int
AS
BEGIN
    SELECT id, co_buyer_id, offer_text FROM amar_offer
    WHERE com_regno = @com_regno AND suulgats_db = @suulgats_db AND warehouse_id = @warehouse_id ORDER BY id
END
GO
CREATE PROCEDURE SEL_UDPATE_cs_userprofiles @parameter_value int, @suulgats_id int
AS
BEGIN
    DELETE FROM cs_userprofiles WHERE suulgats_id = @suulgats_id
    INSERT INTO cs_userprofiles (suulgats_id, parameter_value, updated_date) VALUES (@suulgats_id, @parameter_value, GETDATE())
    SELECT suulgats_id, parameter_value, updated_date FROM cs_userprofiles WHERE suulgats_id = @suulgats_id
END
GO
CREATE PROCEDURE SEL_cs_user_action @d_action_ts datetime, @suulgats_db nvarchar(50)
AS
BEGIN
    SELECT co_regno, db_name, ln_user_id, c_module_id, message, c_submodule_id, c_form_id, c_command, d_action_ts,
           c_process_id, i_ts, d_i_ts, i_ts1, i_comp_name, i_ip_addr
    FROM cs_user_action
    WHERE d_action_ts > ISNULL(@d_action_ts, '19000101') AND db_name = ISNULL(@suulgats_db, db_name)
    ORDER BY d_action_ts
END
GO
CREATE PROCEDURE REPORT_METASTATECHANGE_EXECUTE @suulgats_id int
AS
BEGIN
    SELECT id, state_name, changed_date FROM metastate_change WHERE suulgats_id = @suulgats_id ORDER BY id
END
GO
CREATE PROCEDURE SEL_UDPATE_UPDATE_PACKAGE @suulgats_id int, @is_exist bit
AS
BEGIN
    DELETE FROM update_package WHERE suulgats_id = @suulgats_id
    INSERT INTO update_package (suulgats_id, is_exist, updated_date) VALUES (@suulgats_id, @is_exist, GETDATE())
    SELECT suulgats_id, is_exist, updated_date FROM update_package WHERE suulgats_id = @suulgats_id
END
GO
CREATE PROCEDURE conn.STA_GetClientPanelMessage @user_id int, @last_send_command_id int
AS
BEGIN
    SELECT text, font_name, font_size, font_style, font_color, show_QR, show_quest, hyperlink, hyperlinks_type, ADS_LOCATION
    FROM conn.client_panel_message
    WHERE suulgats_id = @user_id AND id > ISNULL(@last_send_command_id, 0) ORDER BY id
END
GO
CREATE PROCEDURE conn.Sta_Get_CustomerCarCount @suulgats_id int
AS
BEGIN
    SELECT id, plate_no FROM conn.customer_car WHERE suulgats_id = @suulgats_id ORDER BY id
END
GO
-- The partner id of a company register number.
CREATE PROCEDURE ads.pos_check_org @ORG_NAME nvarchar(200), @marketingregno nvarchar(50), @ADMIN_NAME nvarchar(200), @COMP_SERVER nvarchar(500), @is_db_online bit, @ADMIN_EMAIL nvarchar(500), @is_admin_email_checked int
AS
BEGIN
    SELECT TOP 1 ID AS orion_partner_id FROM Dravonix_Partner WHERE com_regno = @marketingregno ORDER BY ID
END
GO
-- Keeps the terminal's settings; answers the installation part of the partner's database.
CREATE PROCEDURE ads.of_sync_sync_pos_settings @orion_partner_id int, @posapi_id_ nvarchar(200), @pos_database nvarchar(50), @pos_server nvarchar(50),
    @is_db_online bit, @active_warehouse_id_warehouse int, @merge_house_id_warehouse nvarchar(50), @warehouse_name_code nvarchar(50),
    @COMP_SERVER nvarchar(500), @warehouse_name_merchant_tin nvarchar(100), @warehouse_name_merchant_mobile nvarchar(100),
    @ADMIN_NAME nvarchar(100), @warehouse_name_merchant_email nvarchar(50), @warehouse_name_api_version nvarchar(10), @is_VAT bit,
    @hand_olgogc bit, @is_enable_VAT bit, @api_version nvarchar(50), @merchant_tin nvarchar(50), @district_code nvarchar(50),
    @seq_no nvarchar(50), @hash nvarchar(50), @last_send_datetime nvarchar(50), @is_EMDApproved bit, @EMD_tin nvarchar(50),
    @garaa_gunii_turul bit, @nd_username nvarchar(100), @nd_password nvarchar(100), @nd_enabled bit, @no_of_lines int,
    @epos_reader_id nvarchar(50), @IsEPosConnected bit, @is_run_as_the_task bit, @PCName nvarchar(50), @branchNo nvarchar(50),
    @terminal_regno nvarchar(50), @device_code nvarchar(50), @param_placeholder_1 nvarchar(50), @appname nvarchar(100),
    @apppath nvarchar(200), @merge_house_id int, @merge_house_code nvarchar(50), @erp_tax_id int, @time_actioned nvarchar(50),
    @warehouse_name_merchant_district_name nvarchar(50), @suulgaltin_id nvarchar(50)
AS
BEGIN
    INSERT INTO ads.of_sync_pos_settings (orion_partner_id, pos_database, pos_server, active_warehouse_id, api_version, merchant_tin, district_code, terminal_regno, pc_name)
    VALUES (@orion_partner_id, @pos_database, @pos_server, @active_warehouse_id_warehouse, @api_version, @merchant_tin, @district_code, @terminal_regno, @PCName)
    SELECT suulgats_heseg_id, is_vat_disabled_by_orion FROM ads.suulgats_heseg
    WHERE orion_partner_id = @orion_partner_id AND pos_database = @pos_database
END
GO
CREATE PROCEDURE ads.of_sync_update_sync_details_suulgaltin_detail @POSCOMPID int, @user_id int, @user_login_name nvarchar(50),
    @last_successfull_update_no int, @sync_note nvarchar(1000), @nd_username nvarchar(100), @nd_password nvarchar(100),
    @is_enable_VAT bit, @terminal_regno nvarchar(50), @api_version nvarchar(50), @khuulga_dugaar nvarchar(50), @suulgaltin_dugaar nvarchar(50)
AS
BEGIN
    INSERT INTO ads.of_sync_detail (poscompid, user_id, user_login_name, last_successfull_update_no, sync_note, terminal_regno, api_version, khuulga_dugaar, suulgaltin_dugaar)
    VALUES (@POSCOMPID, @user_id, @user_login_name, @last_successfull_update_no, @sync_note, @terminal_regno, @api_version, @khuulga_dugaar, @suulgaltin_dugaar)
    SELECT id, poscompid, sent_date FROM ads.of_sync_detail WHERE poscompid = @POSCOMPID ORDER BY id
END
GO
-- The installation's contact details (FOA_SetContact).
CREATE PROCEDURE fd_suulgach_sp_suulgachMedeelel_update_master @id int, @aimag_id nvarchar(50), @duureg_id nvarchar(50), @hayag nvarchar(500), @register nvarchar(50), @userName nvarchar(50) = NULL, @userID int = NULL
AS
BEGIN
    DELETE FROM suulgach WHERE id = @id
    INSERT INTO suulgach (id, aimag_id, duureg_id, hayag, register, updated_user_name, updated_user_id, updated_date)
    VALUES (@id, @aimag_id, @duureg_id, @hayag, @register, @userName, @userID, GETDATE())
    SELECT id, aimag_id, duureg_id, hayag, register FROM suulgach WHERE id = @id
END
GO
-- REST route api/ads/get_for_today: the ads running today for the company.
CREATE PROCEDURE ads.get_for_today @regno nvarchar(50), @db_name nvarchar(50), @db_name_server nvarchar(50), @warehouse_id int
AS
BEGIN
    SELECT ID, PromotionID, title, tag, picture_url, text, url, start_date, font_name, font_size, color_code, font_style, detail_url
    FROM ads.today_ads
    WHERE ISNULL(regno, @regno) = @regno AND start_date <= GETDATE() AND ISNULL(end_date, GETDATE()) >= GETDATE()
    ORDER BY ID
END
GO
-- REST route Exclusive/Ad/PanelAdsFillList: keeps a survey answer; answers a message and the survey's answers.
CREATE PROCEDURE ads.PanelAdsFillList @sudalgaa_id int, @register nvarchar(50), @db_name nvarchar(50), @is_db_online bit, @search_warehouse_id int,
    @choice_1 bit, @choice_2 bit, @choice_3 bit, @choice_4 bit, @choice_5 bit, @suulgats_id int, @user_login_name nvarchar(50)
AS
BEGIN
    INSERT INTO ads.survey_answer (sudalgaa_id, register, db_name, warehouse_id, choice_1, choice_2, choice_3, choice_4, choice_5, suulgats_id, user_login_name)
    VALUES (@sudalgaa_id, @register, @db_name, @search_warehouse_id, @choice_1, @choice_2, @choice_3, @choice_4, @choice_5, @suulgats_id, @user_login_name)
    SELECT N'saved' AS ResultMessage
    SELECT id, sudalgaa_id, choice_1, choice_2, choice_3, choice_4, choice_5, answered_date FROM ads.survey_answer WHERE sudalgaa_id = @sudalgaa_id ORDER BY id
END
GO
