CREATE PROCEDURE webapi_nd_Zaavar_Huuli_get_where_id @warehouse_id int
AS
BEGIN
    SELECT id, name
    FROM t_warehouse_point_cred
    WHERE warehouse_id = @warehouse_id
      AND (ISNULL(nd_username, N'') = N'' OR ISNULL(nd_password, N'') = N'')
END
GO
CREATE PROCEDURE EPPA_Sun_Employee_Tree_SeePrice @Planid int = NULL
AS
BEGIN
    SELECT reported_code AS BarCod, Barcod, WasteVode, GoodsName, GoodsName_mof, BarcodName,
           IkpuName, UnitOfMeasure, BarcodValidPeriod, Quantity, ProducerName, ProducePeriod
    FROM see_price_goods
    WHERE plan_id = ISNULL(@Planid, plan_id)
END
GO
CREATE PROCEDURE usp_s01_load_data_EMYaam @partner_id int = NULL
AS
BEGIN
    SELECT balance_date, org_reg_no, org_type, origin, special_type, registration_no, barcode, batch_no,
           quantity, unit_price, branch_no, expiry_date, manufacture_date, item_type
    FROM EMYaam_balance_rows
    WHERE partner_id = ISNULL(@partner_id, partner_id)
END
GO
CREATE PROCEDURE usp_s02_load_send_data_log_list_EMYaam @date1 datetime = NULL, @date2 datetime = NULL
AS
BEGIN
    SELECT RowID, balance_date AS [date], balance_or_null, idempotency_key AS [key], RowCountSent, SendDate, SuccededRowCount
    FROM EMYaam_send_log
    WHERE CAST(balance_date AS date) >= CAST(ISNULL(@date1, balance_date) AS date)
      AND CAST(balance_date AS date) <= CAST(ISNULL(@date2, balance_date) AS date)
    ORDER BY balance_date DESC
END
GO
CREATE PROCEDURE usp_s07_load_send_data_log_EMYaam @log_id int = NULL, @date datetime = NULL
AS
BEGIN
    SELECT RowID, balance_date AS [date], balance_or_null, idempotency_key AS [key], RowCountSent, SendDate, SuccededRowCount
    FROM EMYaam_send_log
    WHERE RowID = ISNULL(@log_id, RowID)
      AND CAST(balance_date AS date) = CAST(ISNULL(@date, balance_date) AS date)
END
GO
CREATE PROCEDURE usp_w_update_SalePanelSetups_IsSendData @IsSendData bit
AS
BEGIN
    UPDATE SalePanelSetups SET SendDataToEmdFromSale = @IsSendData
END
GO
CREATE PROCEDURE Check_Emd_Err_1_DB @dravonix_id_1635049293 int = NULL, @dravonix_id_1015332911 datetime = NULL
AS
BEGIN
    SELECT record_no, emd_jor_no, vat_bill_id, emd_jor_office_orgn_no
    FROM emd_jor_vat_bills
    WHERE warehouse_id = ISNULL(@dravonix_id_1635049293, warehouse_id)
      AND bill_date >= ISNULL(@dravonix_id_1015332911, bill_date)
      AND sent_date IS NULL
      AND resent_date IS NULL
END
GO
CREATE PROCEDURE di_Check_Emd_Err_1_DB @vat_bill_id nvarchar(50), @sent_date datetime = NULL, @resent_date datetime = NULL, @user_id int = NULL
AS
BEGIN
    UPDATE emd_jor_vat_bills
    SET sent_date = @sent_date, resent_date = @resent_date, checked_user_id = @user_id
    WHERE vat_bill_id = @vat_bill_id
END
GO
CREATE PROCEDURE del_EMD_Consts
AS
BEGIN
    DELETE FROM EMD_Consts
END
GO
CREATE PROCEDURE e_bichig_uldegdel_sp_warehouse_sel @warehouse_id int
AS
BEGIN
    SELECT wh_register, aimag_id, duureg_id, sale_tel, sale_addr
    FROM stock_warehouse
    WHERE _id = @warehouse_id
END
GO
CREATE PROCEDURE fd_suulgach_merchant_sp_data_sel
AS
BEGIN
    DECLARE @wh_register nvarchar(50)
    DECLARE @asuult nvarchar(500)
    SELECT TOP 1 @wh_register = wh_register, @asuult = asuult FROM fd_suulgach_merchant
    SELECT @wh_register AS wh_register, @asuult AS asuult
END
GO
CREATE PROCEDURE dbo.fd_suulgalt_sp_aimMedeelelAvah2
AS
BEGIN
    SELECT aimag_id AS id, name FROM fd_aimag ORDER BY name
END
GO
CREATE PROCEDURE dbo.fd_suulgalt_sp_sumDuuregMedeelelAvah2 @aimag_id nvarchar(50) = NULL
AS
BEGIN
    SELECT duureg_id AS id, name FROM fd_sum_duureg WHERE aimag_id = @aimag_id ORDER BY name
END
GO
CREATE PROCEDURE dbo.fd_suulgach_sp_dansInfo_update @warehouse_id int, @register nvarchar(50), @aimag_id nvarchar(50),
    @duureg_id nvarchar(50), @phone nvarchar(50), @hayag nvarchar(500)
AS
BEGIN
    UPDATE stock_warehouse
    SET wh_register = @register, aimag_id = @aimag_id, duureg_id = @duureg_id, sale_tel = @phone, sale_addr = @hayag
    WHERE _id = @warehouse_id
END
GO
CREATE PROCEDURE dbo.COMSP_CA_New16 @ln_proc_phrase_id int = 0, @ln_suulgats_id int = NULL, @is_db_online bit = 1
AS
BEGIN
    INSERT INTO com_proc_phrase (c_code, ln_suulgats_id, is_db_online) VALUES (N'Maaminfo', @ln_suulgats_id, @is_db_online)
    SELECT TOP 1 ln_proc_phrase_id FROM com_proc_phrase ORDER BY ln_proc_phrase_id DESC
END
GO
CREATE FUNCTION dbo.com_ProcPhrase_Sys (@c_code nvarchar(50))
RETURNS datetime
AS
BEGIN
    RETURN (SELECT MAX(d_add_ts) FROM com_proc_phrase WHERE c_code = @c_code)
END
GO
