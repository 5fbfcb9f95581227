CREATE TABLE M_Sale_Payments (
    Ebarimt_ID int NULL,
    Warehouse_ID int NOT NULL,
    ReceiptCode nvarchar(50) NULL,
    PaymentType int NULL,
    Pay_Type int NULL,
    Pay_Status int NULL,
    Source_Info nvarchar(20) NULL,
    MasterialPresent int NULL,
    Add_Date datetime NOT NULL DEFAULT (GETDATE())
)
GO
CREATE TABLE M_Sale_Ebarimt_Body (
    Ebarimt_Body_ID nvarchar(50) NOT NULL PRIMARY KEY,
    Ebarimt_ID int NOT NULL,
    Warehouse_ID int NOT NULL,
    Ebarimt_dealType_ID int NULL,
    Ebarimt_Data_Incomed bit NOT NULL DEFAULT 0,
    Incomed_Actor_ID int NULL,
    Incomed_Date datetime NULL,
    Ebarimt_status int NULL,
    Ebarimt_err nvarchar(50) NULL,
    Ebarimt_sub_err nvarchar(50) NULL,
    Checked_Date datetime NULL
)
GO
CREATE TABLE M_Sale_Offers (
    Offer_ID int NOT NULL PRIMARY KEY,
    Instruction_ID int NULL,
    Kind_ID int NULL,
    Add_Date datetime NOT NULL DEFAULT (GETDATE())
)
GO
CREATE TABLE M_Ebarimt_Offer_Instructions (
    Instruction_ID int NOT NULL PRIMARY KEY,
    ReceiptCode nvarchar(50) NULL,
    Ebarimt_dealType_ID nvarchar(50) NULL,
    Instructed decimal(18,2) NULL
)
GO
CREATE TABLE emd_jor_vat_bills (
    vat_bill_id nvarchar(50) NOT NULL PRIMARY KEY,
    record_no nvarchar(50) NULL,
    emd_jor_no nvarchar(50) NULL,
    emd_jor_office_orgn_no nvarchar(50) NULL,
    warehouse_id int NOT NULL,
    bill_date datetime NOT NULL DEFAULT (GETDATE()),
    sent_date datetime NULL,
    resent_date datetime NULL,
    checked_user_id int NULL
)
GO
CREATE TABLE EMD_Consts (
    id int IDENTITY(1,1) PRIMARY KEY,
    const_name nvarchar(100) NOT NULL,
    const_value nvarchar(max) NULL
)
GO
CREATE TABLE see_price_goods (
    plan_id int NOT NULL,
    reported_code nvarchar(50) NULL,
    Barcod nvarchar(50) NULL,
    WasteVode nvarchar(50) NULL,
    GoodsName nvarchar(200) NULL,
    GoodsName_mof nvarchar(200) NULL,
    BarcodName nvarchar(50) NULL,
    IkpuName int NULL,
    UnitOfMeasure int NULL,
    BarcodValidPeriod int NULL,
    Quantity decimal(18,2) NULL,
    ProducerName nvarchar(200) NULL,
    ProducePeriod datetime NULL
)
GO
CREATE TABLE EMYaam_balance_rows (
    partner_id int NOT NULL,
    balance_date datetime NOT NULL,
    org_reg_no nvarchar(50) NULL,
    org_type nvarchar(50) NULL,
    origin nvarchar(50) NULL,
    special_type nvarchar(50) NULL,
    registration_no nvarchar(50) NULL,
    barcode nvarchar(50) NULL,
    batch_no nvarchar(50) NULL,
    quantity decimal(18,2) NULL,
    unit_price decimal(18,2) NULL,
    branch_no nvarchar(50) NULL,
    expiry_date nvarchar(50) NULL,
    manufacture_date nvarchar(50) NULL,
    item_type nvarchar(50) NULL
)
GO
CREATE TABLE EMYaam_send_log (
    RowID int IDENTITY(1,1) PRIMARY KEY,
    balance_date datetime NOT NULL,
    balance_or_null bit NULL,
    idempotency_key nvarchar(100) NULL,
    RowCountSent int NULL,
    SendDate datetime NULL,
    SuccededRowCount int NULL
)
GO
CREATE TABLE sync_total_queue (
    posid int NOT NULL,
    sync_type int NOT NULL,
    sending bit NOT NULL DEFAULT 0,
    TIME_DONE datetime NULL
)
GO
CREATE TABLE ads.suulgaltin_huudas (
    id int NOT NULL PRIMARY KEY,
    poscompid int NOT NULL,
    suulgaltin_dugaar int NULL,
    khuulga_dugaar nvarchar(50) NULL,
    suulgaltin_turul int NULL,
    sent_to_ebarimt bit NULL,
    ebarimt_sent_date datetime NULL
)
GO
CREATE TABLE ads.of_sync_detail (
    model_id int NOT NULL,
    model_name nvarchar(100) NOT NULL,
    status nvarchar(50) NULL
)
GO
CREATE TABLE co_issue_XNAT (
    in_state_code nvarchar(50) NULL,
    co_add_ts datetime NOT NULL DEFAULT (GETDATE())
)
GO
