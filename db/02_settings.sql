CREATE TABLE appl_options (
    is_OF_DB bit NULL,
    UpdateURL nvarchar(500) NULL,
    UpdateURL_OF_POST_FILES nvarchar(500) NULL,
    is_VAT_tulugch bit NULL,
    FileArchive_Folder nvarchar(500) NULL,
    FileArchive_UploadURL nvarchar(500) NULL,
    FileArchive_DownloadURL nvarchar(500) NULL,
    is_only_import_price_from_0 bit NULL,
    ExportImport_Folder nvarchar(100) NULL,
    ExportImport_UploadURL nvarchar(500) NULL,
    ExportImport_DownloadURL nvarchar(500) NULL,
    IsCalcCost bit NULL,
    IsRequirePartnerOnZeeleer bit NULL,
    IsSamePriceChecked bit NULL,
    IsRestrictBaraaByAccmove bit NULL,
    is_log_user_action bit NULL,
    is_use_sale_price_unit bit NULL,
    is_no_hasah_strict bit NULL,
    is_refresh_home_auto bit NULL,
    is_supplier bit NULL,
    is_forbid_posmain_f8 bit NULL,
    is_EMDJOR100_approved bit NULL,
    EMDJOR100_regno nvarchar(50) NULL,
    EMDJOR100_merchantTin nvarchar(50) NULL,
    emd100_pin_code int NULL
)
GO
CREATE TABLE appl_vat (
    state_tax decimal(18,2) NOT NULL
)
GO
CREATE TABLE activations (
    activation_id int NOT NULL PRIMARY KEY,
    activation_code nvarchar(100) NULL,
    company_name nvarchar(200) NULL,
    station_name nvarchar(200) NULL,
    sub_station_name nvarchar(200) NULL,
    sub_station2_name nvarchar(200) NULL,
    sub_station3_name nvarchar(200) NULL,
    hdd_id nvarchar(500) NULL,
    activation_end_date nvarchar(500) NULL,
    report_send_date nvarchar(500) NULL,
    posapi_id int NULL,
    merchant_in nvarchar(50) NULL,
    active_warehouse_id_warehouse int NULL,
    suulgats_heseg_id nvarchar(50) NULL
)
GO
CREATE TABLE appl_options_v2 (
    warehouse_id int NOT NULL PRIMARY KEY,
    nd_username nvarchar(200) NULL,
    nd_password nvarchar(200) NULL,
    data_url nvarchar(500) NULL,
    token_url nvarchar(500) NULL,
    host_address nvarchar(500) NULL,
    upload_url nvarchar(500) NULL,
    backup_url nvarchar(500) NULL,
    license_url nvarchar(500) NULL,
    com_regno nvarchar(50) NULL,
    is_VAT_tulugch bit NULL,
    D_id int NULL,
    A_id_code nvarchar(50) NULL,
    PASSport_series nvarchar(50) NULL,
    is_SYSTEM_VAT bit NULL,
    activation_code nvarchar(100) NULL,
    station_name nvarchar(200) NULL,
    is_posapi3 bit NULL,
    is_YHT bit NULL,
    is_ebarimt3 bit NULL,
    posapi3_regno nvarchar(50) NULL,
    merchantTin nvarchar(50) NULL,
    is_show_upd_panel bit NULL,
    is_sim_card bit NULL
)
GO
CREATE TABLE cms_users_mac (
    activation_id int NOT NULL,
    working_mode int NOT NULL,
    deleted bit NULL
)
GO
CREATE TABLE stock_warehouse (
    _id int NOT NULL PRIMARY KEY,
    nd_user_time datetime NULL,
    active_warehouse_merchantTin nvarchar(50) NULL,
    posapi_url_receipt_api_json nvarchar(max) NULL,
    wh_register nvarchar(50) NULL,
    aimag_id nvarchar(50) NULL,
    duureg_id nvarchar(50) NULL,
    sale_tel nvarchar(50) NULL,
    sale_addr nvarchar(500) NULL
)
GO
CREATE TABLE t_warehouse_point_cred (
    id int IDENTITY(1,1) PRIMARY KEY,
    name nvarchar(200) NOT NULL,
    nd_staff_reg_no nvarchar(50) NULL,
    warehouse_id int NOT NULL,
    nd_username nvarchar(200) NULL,
    nd_password nvarchar(200) NULL
)
GO
CREATE TABLE SalePanelSetups (
    SendDataToEmdFromSale bit NULL
)
GO
INSERT INTO SalePanelSetups (SendDataToEmdFromSale) VALUES (0)
GO
CREATE TABLE Suhuudiinernemjiintalbar (
    Isdefault bit NULL,
    is_vat_tulugch bit NULL,
    hand_olgogc bit NULL
)
GO
CREATE TABLE cs_userprofiles (
    in_id int NOT NULL PRIMARY KEY,
    is_enabled bit NOT NULL DEFAULT 0,
    current_attrib_suulgats_id int NULL,
    last_updatedate datetime NULL
)
GO
CREATE TABLE fd_suulgach_merchant (
    wh_register nvarchar(50) NULL,
    asuult nvarchar(500) NULL
)
GO
CREATE TABLE fd_aimag (
    aimag_id nvarchar(50) NOT NULL PRIMARY KEY,
    name nvarchar(100) NOT NULL
)
GO
CREATE TABLE fd_sum_duureg (
    duureg_id nvarchar(50) NOT NULL PRIMARY KEY,
    aimag_id nvarchar(50) NOT NULL,
    name nvarchar(100) NOT NULL
)
GO
