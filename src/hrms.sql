-- The hrms database: the tables this program reads and writes.
CREATE DATABASE IF NOT EXISTS hrms;
USE hrms;

-- toAttendanceMachine checks the first seven columns by position: keep their order.
CREATE TABLE IF NOT EXISTS attendance_machine (
    machine_id INT PRIMARY KEY,
    machine_ip VARCHAR(50),
    port_number INT,
    machine_name VARCHAR(100),
    site_id INT,
    status VARCHAR(50),
    last_sync_date DATETIME,
    machine_status INT NOT NULL DEFAULT 1,
    machine_type VARCHAR(50) NOT NULL DEFAULT 'ZKTECO',
    total_users INT NOT NULL DEFAULT 0
);

CREATE TABLE IF NOT EXISTS colony_attendance_machine (
    machine_id INT PRIMARY KEY,
    machine_ip VARCHAR(50),
    port_number INT,
    machine_name VARCHAR(100),
    site_id INT,
    status VARCHAR(50),
    last_sync_date DATETIME
);

CREATE TABLE IF NOT EXISTS attendance_log (
    ac_no VARCHAR(50),
    checktime DATETIME,
    processed TINYINT(1),
    machine_id INT,
    in_out_type_id INT,
    machine_ip VARCHAR(50),
    date DATETIME
);

-- A punch read again replaces itself (AttendanceDAO.AddColony uses REPLACE INTO).
CREATE TABLE IF NOT EXISTS colony_attendance_log (
    ac_no VARCHAR(50),
    checktime DATETIME,
    processed TINYINT(1),
    machine_id INT,
    in_out_type_id INT,
    machine_ip VARCHAR(50),
    date DATETIME,
    UNIQUE KEY (machine_id, ac_no, checktime)
);

-- toAttendanceMachineUser checks the first five columns by position: keep their order. The flags are INT,
-- since DeleteFromDbAndMachine compares them as the text "0" and "1".
CREATE TABLE IF NOT EXISTS attendance_machine_user (
    machine_id INT,
    serial_number VARCHAR(50),
    employee_name VARCHAR(100),
    is_deletion_requested INT NOT NULL DEFAULT 0,
    is_deleted INT NOT NULL DEFAULT 0,
    UNIQUE KEY (machine_id, serial_number)
);

CREATE TABLE IF NOT EXISTS attendance_machine_face_templates (
    serial_no VARCHAR(50),
    template_zkteco TEXT,
    created_date DATETIME,
    is_active INT NOT NULL DEFAULT 1
);
