-- netcoredev（MySQL）：采集点配置、实时值与历史值、在线状态、报警。表与列即 DAL 的 SQL 所用。
CREATE TABLE IF NOT EXISTS t_dxh_lakes (
  LakesUID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  LakesCode varchar(50),
  LakesName varchar(100)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS t_dxh_point (
  PointUID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  LakesUID int,
  PointCode varchar(50),
  OnLineStatus bit(1) NOT NULL DEFAULT b'0'
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS t_dxh_point_data_set (
  DataPointUID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  PointUID int,
  DataPointName varchar(100),
  ClientID varchar(50),
  Topic varchar(50),
  StationAddress varchar(10),
  StartAddress int,
  ReadLength int,
  DataAddress int,
  DataLength int,
  DataTyype varchar(20),
  AnalyFunction varchar(50)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS t_dxh_alarm_type (
  AlarmTypeUID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  AlarmTypeName varchar(50),
  AlarmTypeOperator varchar(10)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS t_dxh_point_alarm_set (
  AlarmSetUID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  DataPointUID int,
  AlarmType int,
  AlarmValue decimal(18,3)
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS t_dxh_point_value (
  PointVaueUID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  DataPointUID int NOT NULL UNIQUE,
  ValueTime datetime,
  PointValue float
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS t_dxh_point_value_record (
  RecordUID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  DataPointUID int,
  ValueTime datetime,
  PointValue float
) DEFAULT CHARSET=utf8mb4;

CREATE TABLE IF NOT EXISTS t_dxh_alarm_record (
  AlarmRecordUID int NOT NULL AUTO_INCREMENT PRIMARY KEY,
  DataPointUID int,
  AlarmTypeUID int,
  AlarmValue decimal(18,3),
  AlarmTime datetime,
  AlarmReson varchar(200),
  IsReset int NOT NULL DEFAULT 0,
  ResetTime datetime
) DEFAULT CHARSET=utf8mb4;
