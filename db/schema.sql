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
    thang varchar(10),
    thangkt varchar(2),
    namkt varchar(4),
    ngaybd date,
    ngaykt date,
    dakhoa boolean DEFAULT false,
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

-- issue 11: PhieuTaiNan, TaiNanTT, LichTruc
ALTER TABLE current.system ADD COLUMN IF NOT EXISTS id numeric;
ALTER TABLE current.system ADD COLUMN IF NOT EXISTS diengiai varchar(500);
ALTER TABLE current.system ADD COLUMN IF NOT EXISTS loai varchar(10);
ALTER TABLE current.system ADD COLUMN IF NOT EXISTS module varchar(20);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS soctnb varchar(20);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS namkt varchar(4);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS tutruc varchar(20);

CREATE TABLE IF NOT EXISTS current.psdangky (mabn varchar(20));
ALTER TABLE current.psdangky ADD COLUMN IF NOT EXISTS makb varchar(20);

CREATE TABLE IF NOT EXISTS current.bnnoitru (mabn varchar(20));
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS maba varchar(20);
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS tngt integer;

CREATE TABLE IF NOT EXISTS current.dmnhanvien (manv varchar(20));
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS holot varchar(100);
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS ten varchar(50);
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS taikhoan varchar(50);
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS madv varchar(20);
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS trangthai varchar(1);
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS duockham varchar(1);

CREATE TABLE IF NOT EXISTS current.dmdonvi (madv varchar(20));
ALTER TABLE current.dmdonvi ADD COLUMN IF NOT EXISTS tendv varchar(200);
ALTER TABLE current.dmdonvi ADD COLUMN IF NOT EXISTS khoaduoc integer;
ALTER TABLE current.dmdonvi ADD COLUMN IF NOT EXISTS xoa integer;

CREATE TABLE IF NOT EXISTS current.cauhinhmay (tenmayw varchar(100));
ALTER TABLE current.cauhinhmay ADD COLUMN IF NOT EXISTS madv varchar(20);
ALTER TABLE current.cauhinhmay ADD COLUMN IF NOT EXISTS module varchar(100);
ALTER TABLE current.cauhinhmay ADD COLUMN IF NOT EXISTS khott varchar(20);
ALTER TABLE current.cauhinhmay ADD COLUMN IF NOT EXISTS tenkhott varchar(200);
ALTER TABLE current.cauhinhmay ADD COLUMN IF NOT EXISTS khottnhathuoc varchar(20);
ALTER TABLE current.cauhinhmay ADD COLUMN IF NOT EXISTS tenkhottnhathuoc varchar(200);

CREATE TABLE IF NOT EXISTS current.dmloaixn (loaixn varchar(20));
ALTER TABLE current.dmloaixn ADD COLUMN IF NOT EXISTS diengiai varchar(200);

CREATE TABLE IF NOT EXISTS current.capsoct (namkt varchar(4));
ALTER TABLE current.capsoct ADD COLUMN IF NOT EXISTS thangkt varchar(2);
ALTER TABLE current.capsoct ADD COLUMN IF NOT EXISTS tenmay varchar(100);
ALTER TABLE current.capsoct ADD COLUMN IF NOT EXISTS loaixn varchar(20);
ALTER TABLE current.capsoct ADD COLUMN IF NOT EXISTS stt numeric;
ALTER TABLE current.capsoct ADD COLUMN IF NOT EXISTS maloai varchar(20);

-- accident form
CREATE TABLE IF NOT EXISTS current.phieutainan (
    mabn varchar(20), makb varchar(20), maba varchar(20),
    nghenghiep numeric, diadiem numeric, bophan numeric, nguyennhan numeric, dienbien numeric, xutri numeric,
    thangkt varchar(2), namkt varchar(4), ngaylap date
);

-- accidents and injuries, and their catalogues
CREATE TABLE IF NOT EXISTS current.tainan (
    madv varchar(20), mabn varchar(20), maba varchar(20), makb varchar(20), ngaytn timestamp,
    diachitn varchar(500), mabp varchar(20), mann varchar(20), madb varchar(20), maxt varchar(20), madd varchar(20),
    manv varchar(20), maicd varchar(20), kqcdoan varchar(500), maicdp varchar(200), kqcdoanp varchar(1000),
    capcuu integer, noitru integer, tinhtrangvv varchar(500), tinhtrangrv varchar(500),
    taikhoan varchar(50), tenmay varchar(100), thangkt varchar(2), namkt varchar(4), xacnhan integer,
    lydotn varchar(500), dieutri varchar(500), ravien integer, chuyenvien integer, mabv varchar(20)
);
CREATE TABLE IF NOT EXISTS store.tainan (LIKE current.tainan);
CREATE TABLE IF NOT EXISTS current.dmbophan (mabp varchar(20), tenbp varchar(200));
CREATE TABLE IF NOT EXISTS current.dmnntn (mann varchar(20), diengiai varchar(200));
CREATE TABLE IF NOT EXISTS current.dmdbtn (madb varchar(20), tendb varchar(200));
CREATE TABLE IF NOT EXISTS current.dmdiadiem (madd varchar(20), tendd varchar(200));
CREATE TABLE IF NOT EXISTS current.dmxutri (maxt varchar(20), tenxt varchar(200));

-- duty roster
CREATE TABLE IF NOT EXISTS current.lichtruc (
    id serial, madv varchar(20), maphong varchar(20), manv varchar(20), holot varchar(100), ten varchar(50),
    ngaytruc timestamp, trangthai numeric, tenmay varchar(100), module varchar(100)
);
