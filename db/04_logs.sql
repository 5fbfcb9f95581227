CREATE TABLE frmPosMain_sql (
    LastSql nvarchar(500) NULL,
    suulgats_id int NULL
)
GO
CREATE TABLE harvalt.user_session (
    _id int IDENTITY(1,1) PRIMARY KEY,
    created_date datetime NOT NULL DEFAULT (GETDATE()),
    modified_date datetime NULL,
    user_id int NULL,
    user_login_name nvarchar(50) NULL,
    warehouse_id int NULL
)
GO
CREATE TABLE harvalt.employee_atbank (
    _id int IDENTITY(1,1) PRIMARY KEY,
    created_date datetime NOT NULL DEFAULT (GETDATE()),
    created_by int NULL,
    company_regno nvarchar(50) NULL,
    company_name nvarchar(50) NULL,
    company_taxpayer_code nvarchar(50) NULL,
    company_address nvarchar(50) NULL,
    company_bank_name nvarchar(200) NULL,
    company_bank_account_number nvarchar(50) NULL,
    company_license_number nvarchar(50) NULL,
    company_register nvarchar(500) NULL,
    last_name nvarchar(50) NULL,
    first_name nvarchar(50) NULL,
    employee_regno nvarchar(50) NULL,
    employee_role_id nvarchar(50) NULL,
    employee_role_name nvarchar(50) NULL,
    employee_company_work_title nvarchar(50) NULL,
    employee_external_phone_number nvarchar(50) NULL,
    employee_mac_address nvarchar(50) NULL,
    employee_email_address nvarchar(50) NULL,
    employee_id int NULL,
    employee_warehouse_id int NULL,
    alter_work_title nvarchar(50) NULL,
    internal_phone_number nvarchar(50) NULL,
    company_bank_bank_register nvarchar(50) NULL,
    company_server_db nvarchar(50) NULL,
    company_server_name nvarchar(50) NULL,
    used_swift553acc_id nvarchar(50) NULL,
    used_swift910acc_id nvarchar(50) NULL,
    used_emd_dan_id nvarchar(50) NULL,
    used_emd_ebarimt_dan_id nvarchar(50) NULL,
    used_swift553acc_name nvarchar(50) NULL,
    used_swift910acc_name nvarchar(50) NULL,
    used_emd_dan_name nvarchar(50) NULL,
    used_emd_ebarimt_dan_name nvarchar(50) NULL,
    iban_swift553acc nvarchar(50) NULL,
    iban_swift910acc nvarchar(50) NULL,
    iban_emd_dan nvarchar(50) NULL,
    iban_emd_ebarimt_dan nvarchar(50) NULL,
    is_registered_in_emd bit NULL
)
GO
CREATE TABLE cs_user_action (
    co_regno nvarchar(50) NOT NULL,
    [db_name] nvarchar(50) NOT NULL,
    i_ts nvarchar(50) NOT NULL,
    si_suulgats_id int NOT NULL,
    ln_user_id nvarchar(200) NULL,
    c_module_id nvarchar(200) NULL,
    c_submodule_id nvarchar(50) NULL,
    c_form_id nvarchar(50) NULL,
    c_command nvarchar(50) NULL,
    d_action_ts datetime NULL,
    c_process_id nvarchar(50) NULL,
    f_duration float NULL,
    [message] nvarchar(200) NULL,
    d_base_add_ts datetime NULL,
    PRIMARY KEY (co_regno, [db_name], i_ts, si_suulgats_id)
)
GO
CREATE TABLE cs_email_send (
    i_send_log_id int IDENTITY(1,1) PRIMARY KEY,
    f_db_send_add_ts datetime NULL
)
GO
CREATE TABLE com_proc_phrase (
    ln_proc_phrase_id int IDENTITY(1,1) PRIMARY KEY,
    c_code nvarchar(50) NOT NULL,
    ln_suulgats_id int NULL,
    is_db_online bit NULL,
    d_add_ts datetime NOT NULL DEFAULT (GETDATE())
)
GO
