-- What the tax (POSAPI / e-barimt), insurance (EMD) and payment (QPay) service stand-ins keep and answer
-- from. A test or try fills them through the web API (exec_sql); the services add to them as they are called.
CREATE TABLE posapi_terminal (
    id int IDENTITY(1,1) PRIMARY KEY,
    register_no nvarchar(50) NOT NULL
)
GO
CREATE TABLE posapi_district (
    aimag_code nvarchar(10) NOT NULL,
    soum_code nvarchar(10) NOT NULL,
    is_inactive bit NOT NULL DEFAULT 0
)
GO
CREATE TABLE posapi_vat_receipt (
    id int IDENTITY(1,1) PRIMARY KEY,
    bill_id nvarchar(100) NULL,
    record_no nvarchar(100) NULL,
    sent_date datetime NOT NULL DEFAULT (GETDATE())
)
GO
CREATE TABLE posapi3_exchange_url (
    id int IDENTITY(1,1) PRIMARY KEY,
    base_url nvarchar(500) NULL,
    url nvarchar(500) NULL
)
GO
CREATE TABLE posapi3_emiinsan_box (
    base_url nvarchar(500) NOT NULL,
    is_set bit NOT NULL
)
GO
CREATE TABLE tax_taxpayer (
    regno nvarchar(50) NOT NULL PRIMARY KEY,
    merchant_tin nvarchar(50) NULL,
    citypayer bit NOT NULL DEFAULT 0,
    vatpayer bit NOT NULL DEFAULT 0
)
GO
CREATE TABLE emd_jor_sent (
    jor_no nvarchar(50) NOT NULL,
    office_org_no nvarchar(50) NULL
)
GO
CREATE TABLE emd_receipt_check (
    id int IDENTITY(1,1) PRIMARY KEY,
    receipt_code nvarchar(50) NOT NULL,
    check_status nvarchar(50) NULL,
    ins_amt decimal(18,2) NULL
)
GO
CREATE TABLE emd_data_balance (
    id int IDENTITY(1,1) PRIMARY KEY,
    balance_date nvarchar(50) NULL,
    idempotency_key nvarchar(100) NULL,
    row_total int NULL,
    body nvarchar(max) NULL,
    received_date datetime NOT NULL DEFAULT (GETDATE())
)
GO
CREATE TABLE qpay_bank_account (
    account_number nvarchar(50) NOT NULL PRIMARY KEY,
    iban nvarchar(50) NULL,
    holder_name nvarchar(200) NULL
)
GO
CREATE TABLE qpay_request (
    id int IDENTITY(1,1) PRIMARY KEY,
    with_link bit NULL,
    payment_status nvarchar(20) NOT NULL,
    requested_date datetime NOT NULL DEFAULT (GETDATE())
)
GO
