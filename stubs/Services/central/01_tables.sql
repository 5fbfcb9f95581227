-- The central (Orion) server's database, as the plug-in's web API queries name it: its schemas and
-- tables. The server's, not the program's; the services stand-in loads it fresh at start. T-SQL, GO-separated.
CREATE SCHEMA ads
GO
CREATE SCHEMA conn
GO
CREATE SCHEMA harvalt
GO
-- The partners (merchants): partner id, default warehouse, the announcement (ForRamadan*), main
-- background (app_*) and login background (login_back_*) pictures.
CREATE TABLE Dravonix_Partner (
    ID int IDENTITY(1,1) PRIMARY KEY,
    com_regno nvarchar(50) NULL,
    com_dbname nvarchar(50) NULL,
    com_server nvarchar(50) NULL,
    org_name nvarchar(200) NULL,
    DefaultWarehouseID int NULL,
    lang int NULL,
    ForRamadanJpgURL nvarchar(500) NULL,
    ForRamadanJpgID int NULL,
    ForRamadanJpgTill_ByDate datetime NULL,
    app_url nvarchar(500) NULL,
    app_id int NULL,
    String1 nvarchar(500) NULL,
    login_back_url nvarchar(500) NULL,
    login_back_id int NULL,
    login_back_date datetime NULL
)
GO
-- Devices of a company (CheckLicense counts those not yet involved).
CREATE TABLE Dravonix_Devices (
    ID int IDENTITY(1,1) PRIMARY KEY,
    com_regno nvarchar(50) NULL,
    device_name nvarchar(50) NULL,
    com_id nvarchar(50) NULL,
    is_involved bit NOT NULL DEFAULT 0
)
GO
-- E-receipt cashiers registered on the server (CountUnlinkedCashiers counts those not yet linked).
CREATE TABLE Emd_Cashier (
    ID int IDENTITY(1,1) PRIMARY KEY,
    com_regno nvarchar(50) NULL,
    local_name nvarchar(50) NULL,
    cashier_name nvarchar(200) NULL,
    is_involved bit NOT NULL DEFAULT 0
)
GO
-- Staff bank accounts, read by position (ImportStaffBankAccounts): keep the column order.
CREATE TABLE harvalt.employee_atbank (
    employee_role_name nvarchar(200) NULL,
    last_name nvarchar(100) NULL,
    first_name nvarchar(100) NULL,
    company_name nvarchar(200) NULL,
    company_taxpayer_code nvarchar(50) NULL,
    company_address nvarchar(500) NULL,
    company_bank_name nvarchar(200) NULL,
    company_bank_account_number nvarchar(50) NULL,
    company_license_number nvarchar(50) NULL,
    company_register nvarchar(50) NULL,
    employee_company_work_title nvarchar(200) NULL,
    employee_regno nvarchar(50) NULL,
    employee_role_id int NULL,
    swift553_bank_name nvarchar(200) NULL,
    swift553_regno nvarchar(50) NULL,
    swift553_account_number nvarchar(50) NULL,
    swift910_bank_name nvarchar(200) NULL,
    swift910_regno nvarchar(50) NULL,
    swift910_account_number nvarchar(50) NULL,
    emd_dan_bank_name nvarchar(200) NULL,
    emd_dan_regno nvarchar(50) NULL,
    emd_dan_account_number nvarchar(50) NULL,
    is_registered_in_emd bit NOT NULL DEFAULT 0,
    employee_id int NOT NULL,
    _id int IDENTITY(1,1) PRIMARY KEY,
    is_active bit NOT NULL DEFAULT 1,
    company_regno nvarchar(50) NULL,
    company_server_db nvarchar(50) NULL,
    company_server_name nvarchar(50) NULL
)
GO
CREATE TABLE toots (
    id int IDENTITY(1,1) PRIMARY KEY,
    merge_id int NULL,
    active_warehouse_id int NULL
)
GO
CREATE TABLE TulbuurBodolt (
    Id int IDENTITY(1,1) PRIMARY KEY,
    Active bit NOT NULL DEFAULT 1,
    PaymentId int NULL,
    Turul int NULL,
    Marketing nvarchar(50) NULL
)
GO
CREATE TABLE reason_warehouse (
    reason_warehouse_id int NOT NULL PRIMARY KEY,
    reason_warehouse_valute nvarchar(50) NULL,
    reason_warehouse_code int NULL
)
GO
CREATE TABLE acc_movements (
    acc_movements_id int IDENTITY(1,1) PRIMARY KEY,
    warehouse_id int NULL,
    acc_movements_act_date datetime NULL,
    acc_movements_no nvarchar(200) NULL,
    reason_warehouse_id int NULL
)
GO
-- The partner's picture list (GET_AMAR_PRT_DATA_RECLAM_CALL_LIST).
CREATE TABLE amar_prt_reclam (
    Column1 int NOT NULL PRIMARY KEY,
    INVID int NULL,
    Column2 nvarchar(200) NULL,
    INVCODE nvarchar(500) NULL,
    INVDT1 datetime NULL,
    ImgXoriginName nvarchar(500) NULL
)
GO
-- Suppliers' product information (SUPP_PRODINFO_*).
CREATE TABLE supp_supplier (
    supplier_id int NOT NULL PRIMARY KEY,
    regno nvarchar(50) NULL,
    name nvarchar(200) NULL,
    phone nvarchar(50) NULL,
    is_active bit NOT NULL DEFAULT 1
)
GO
CREATE TABLE supp_prod (
    prod_id int NOT NULL PRIMARY KEY,
    supplier_id int NOT NULL,
    categ_id int NULL,
    name nvarchar(200) NULL,
    barcode nvarchar(50) NULL,
    price decimal(18,2) NULL,
    is_popular bit NOT NULL DEFAULT 0,
    updated_date datetime NOT NULL DEFAULT (GETDATE())
)
GO
CREATE TABLE supp_photo (
    photo_id int NOT NULL PRIMARY KEY,
    prod_id int NOT NULL,
    url nvarchar(500) NULL,
    updated_date datetime NOT NULL DEFAULT (GETDATE())
)
GO
CREATE TABLE supp_categ (
    categ_id int NOT NULL PRIMARY KEY,
    name nvarchar(200) NULL,
    updated_date datetime NOT NULL DEFAULT (GETDATE())
)
GO
-- Ad pictures in two sizes; the panel names its cache file from a (date), c, e, g and loads j (URL).
CREATE TABLE supp_razmer (
    id int IDENTITY(1,1) PRIMARY KEY,
    size_kind nvarchar(10) NOT NULL,
    action_code nvarchar(50) NULL,
    a datetime NULL,
    c nvarchar(50) NULL,
    e nvarchar(50) NULL,
    g int NULL,
    j nvarchar(500) NULL,
    is_active bit NOT NULL DEFAULT 1
)
GO
-- E-receipts the tax office is missing (ADS_PANEL_EBARIMT_SELECTsend_miss_revenue_*).
CREATE TABLE ebarimt_miss_revenue (
    id int IDENTITY(1,1) PRIMARY KEY,
    regno nvarchar(50) NULL,
    warehouse_id int NULL,
    receipt_number nvarchar(50) NULL,
    Instruction_ID int NULL,
    Ebarimt_dealType_ID int NULL,
    revenue_date datetime NULL,
    amount decimal(18,2) NULL
)
GO
-- Offers to the merchant (REPORT_AMAR_OFFER_*).
CREATE TABLE amar_offer (
    id int IDENTITY(1,1) PRIMARY KEY,
    co_buyer_id int NULL,
    com_regno nvarchar(50) NULL,
    suulgats_db nvarchar(50) NULL,
    warehouse_id int NULL,
    com_server nvarchar(50) NULL,
    is_direct_order bit NOT NULL DEFAULT 0,
    offer_text nvarchar(500) NULL
)
GO
CREATE TABLE cs_userprofiles (
    suulgats_id int NOT NULL PRIMARY KEY,
    parameter_value int NULL,
    updated_date datetime NULL
)
GO
-- User actions, copied into the local cs_user_action (SEL_cs_user_action).
CREATE TABLE cs_user_action (
    id int IDENTITY(1,1) PRIMARY KEY,
    co_regno nvarchar(50) NULL,
    db_name nvarchar(50) NULL,
    ln_user_id int NULL,
    c_module_id nvarchar(50) NULL,
    message nvarchar(500) NULL,
    c_submodule_id nvarchar(50) NULL,
    c_form_id nvarchar(50) NULL,
    c_command nvarchar(50) NULL,
    d_action_ts datetime NULL,
    c_process_id nvarchar(50) NULL,
    i_ts int NULL,
    d_i_ts datetime NULL,
    i_ts1 int NULL,
    i_comp_name nvarchar(100) NULL,
    i_ip_addr nvarchar(50) NULL
)
GO
-- Meta-state changes of an installation (REPORT_METASTATECHANGE_EXECUTE).
CREATE TABLE metastate_change (
    id int IDENTITY(1,1) PRIMARY KEY,
    suulgats_id int NOT NULL,
    state_name nvarchar(100) NULL,
    changed_date datetime NOT NULL DEFAULT (GETDATE())
)
GO
CREATE TABLE update_package (
    suulgats_id int NOT NULL PRIMARY KEY,
    is_exist bit NULL,
    updated_date datetime NULL
)
GO
-- Installations (suulgach) and their details (fd_suulgach_sp_suulgachMedeelel_update_master).
CREATE TABLE suulgach (
    id int NOT NULL PRIMARY KEY,
    aimag_id nvarchar(50) NULL,
    duureg_id nvarchar(50) NULL,
    hayag nvarchar(500) NULL,
    register nvarchar(50) NULL,
    updated_user_name nvarchar(50) NULL,
    updated_user_id int NULL,
    updated_date datetime NULL
)
GO
-- Installation parts of a partner and the terminal settings it sends (ads.of_sync_*).
CREATE TABLE ads.suulgats_heseg (
    suulgats_heseg_id int NOT NULL PRIMARY KEY,
    orion_partner_id int NOT NULL,
    pos_database nvarchar(50) NULL,
    is_vat_disabled_by_orion bit NULL
)
GO
CREATE TABLE ads.of_sync_pos_settings (
    id int IDENTITY(1,1) PRIMARY KEY,
    orion_partner_id int NULL,
    pos_database nvarchar(50) NULL,
    pos_server nvarchar(50) NULL,
    active_warehouse_id int NULL,
    api_version nvarchar(50) NULL,
    merchant_tin nvarchar(50) NULL,
    district_code nvarchar(50) NULL,
    terminal_regno nvarchar(50) NULL,
    pc_name nvarchar(50) NULL,
    sent_date datetime NOT NULL DEFAULT (GETDATE())
)
GO
CREATE TABLE ads.of_sync_detail (
    id int IDENTITY(1,1) PRIMARY KEY,
    poscompid int NULL,
    user_id int NULL,
    user_login_name nvarchar(50) NULL,
    last_successfull_update_no int NULL,
    sync_note nvarchar(1000) NULL,
    terminal_regno nvarchar(50) NULL,
    api_version nvarchar(50) NULL,
    khuulga_dugaar nvarchar(50) NULL,
    suulgaltin_dugaar nvarchar(50) NULL,
    sent_date datetime NOT NULL DEFAULT (GETDATE())
)
GO
-- Today's ads (api/ads/get_for_today).
CREATE TABLE ads.today_ads (
    ID int IDENTITY(1,1) PRIMARY KEY,
    regno nvarchar(50) NULL,
    PromotionID int NULL,
    title nvarchar(200) NULL,
    tag nvarchar(100) NULL,
    picture_url nvarchar(500) NULL,
    text nvarchar(1000) NULL,
    url nvarchar(500) NULL,
    start_date datetime NULL,
    end_date datetime NULL,
    font_name nvarchar(100) NULL,
    font_size int NULL,
    color_code nvarchar(50) NULL,
    font_style nvarchar(50) NULL,
    detail_url nvarchar(500) NULL
)
GO
-- Survey answers (Exclusive/Ad/PanelAdsFillList).
CREATE TABLE ads.survey_answer (
    id int IDENTITY(1,1) PRIMARY KEY,
    sudalgaa_id int NULL,
    register nvarchar(50) NULL,
    db_name nvarchar(50) NULL,
    warehouse_id int NULL,
    choice_1 bit NULL,
    choice_2 bit NULL,
    choice_3 bit NULL,
    choice_4 bit NULL,
    choice_5 bit NULL,
    choice_6 bit NULL,
    suulgats_id int NULL,
    user_login_name nvarchar(50) NULL,
    answered_date datetime NOT NULL DEFAULT (GETDATE())
)
GO
-- Home-panel messages and customer cars of an installation (conn.*).
CREATE TABLE conn.client_panel_message (
    id int IDENTITY(1,1) PRIMARY KEY,
    suulgats_id int NOT NULL,
    text nvarchar(1000) NULL,
    font_name nvarchar(100) NULL,
    font_size int NULL,
    font_style nvarchar(50) NULL,
    font_color nvarchar(50) NULL,
    show_QR bit NULL,
    show_quest bit NULL,
    hyperlink nvarchar(500) NULL,
    hyperlinks_type nvarchar(50) NULL,
    ADS_LOCATION int NULL
)
GO
CREATE TABLE conn.customer_car (
    id int IDENTITY(1,1) PRIMARY KEY,
    suulgats_id int NOT NULL,
    plate_no nvarchar(20) NULL
)
GO
