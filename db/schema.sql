-- Schema of dbhospital that the built jobs run on.
-- current: this year's data; store: closed months.
CREATE SCHEMA IF NOT EXISTS current;
CREATE SCHEMA IF NOT EXISTS store;

-- System parameters (ClsThamSo.GetThamSo, HeThongAdapter.GetSystem)
CREATE TABLE current.system (
    tents varchar(100) PRIMARY KEY,
    giatri varchar(500)
);

-- Accounting months: ketchuyen = true once a month is closed into store
CREATE TABLE current.thangkt (
    thang varchar(2),
    nam varchar(4),
    ketchuyen boolean DEFAULT false
);

-- Activity log (ClsOtherMethods.GhiNhatKy, NhatKyAdapter)
CREATE TABLE current.nhatky (
    id serial PRIMARY KEY,
    taikhoan varchar(50),
    tenmay varchar(100),
    tacvu varchar(200),
    chungtu varchar(100),
    module varchar(100),
    noidung text,
    ngaygio timestamp DEFAULT localtimestamp
);

CREATE TABLE current.dmbenhnhan (
    mabn varchar(20) PRIMARY KEY,
    holot varchar(100),
    ten varchar(50)
);

CREATE TABLE current.dmthuoc (
    mahh varchar(20) PRIMARY KEY,
    tenhh varchar(200),
    dvt varchar(20)
);

-- Documents and their lines
CREATE TABLE current.chungtu (
    sohd varchar(20),
    makh varchar(20),
    mabn varchar(20),
    madv varchar(20),
    loaixn varchar(10),
    ngayhd timestamp,
    xoa integer DEFAULT 0
);

CREATE TABLE current.pshdxn (
    sohd varchar(20),
    makh varchar(20),
    mabn varchar(20),
    loaixn varchar(10),
    stt integer,
    mahh varchar(20),
    giavat numeric(18,2),
    giaban numeric(18,2),
    handung varchar(20),
    cachuong varchar(200),
    soluong numeric(18,2),
    thanhtien numeric(18,2),
    xoa integer DEFAULT 0,
    ngayxoa timestamp,
    taikhoan varchar(50)
);
