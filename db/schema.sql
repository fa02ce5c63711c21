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

-- issue 8: DuTru, NhapBuTuTruc, TraThuoc, TraThuocTMO, TraThuocTuTruc
-- Accounting months: thang is 'MM/yyyy' (CheckKetChuyen); thangkt/namkt/dakhoa (CheckKhoaThang)
ALTER TABLE current.thangkt ALTER COLUMN thang TYPE varchar(7);
ALTER TABLE current.thangkt ADD COLUMN IF NOT EXISTS thangkt varchar(2);
ALTER TABLE current.thangkt ADD COLUMN IF NOT EXISTS namkt varchar(4);
ALTER TABLE current.thangkt ADD COLUMN IF NOT EXISTS dakhoa boolean DEFAULT false;

-- Working days (ClsPublic.CheckKhoaNgay)
CREATE TABLE IF NOT EXISTS current.ngaylv (thang varchar(7));
ALTER TABLE current.ngaylv ADD COLUMN IF NOT EXISTS ngay date;
ALTER TABLE current.ngaylv ADD COLUMN IF NOT EXISTS dakhoa boolean DEFAULT false;

CREATE OR REPLACE FUNCTION current.isnull(anyelement, anyelement) RETURNS anyelement
    AS 'SELECT coalesce($1, $2)' LANGUAGE sql IMMUTABLE;

-- Document numbers: generatesohd(thangkt, namkt, tenmay, loaixn, maloai) takes the next number of
-- (month, year, machine, kind) in capsoct and gives maloai || tenmay || the number on 6 digits
CREATE TABLE IF NOT EXISTS current.capsoct (thangkt varchar(2));
ALTER TABLE current.capsoct ADD COLUMN IF NOT EXISTS namkt varchar(4);
ALTER TABLE current.capsoct ADD COLUMN IF NOT EXISTS loaixn varchar(10);
ALTER TABLE current.capsoct ADD COLUMN IF NOT EXISTS tenmay varchar(50);
ALTER TABLE current.capsoct ADD COLUMN IF NOT EXISTS stt numeric;
ALTER TABLE current.capsoct ADD COLUMN IF NOT EXISTS maloai varchar(10);

CREATE OR REPLACE FUNCTION current.generatesohd(varchar, varchar, varchar, varchar, varchar) RETURNS varchar AS $$
DECLARE
    n numeric;
BEGIN
    UPDATE current.capsoct SET stt = coalesce(stt, 0) + 1
     WHERE thangkt = $1 AND namkt = $2 AND upper(tenmay) = upper($3) AND upper(loaixn) = upper($4)
    RETURNING stt INTO n;
    IF n IS NULL THEN
        n := 1;
        INSERT INTO current.capsoct (thangkt, namkt, loaixn, tenmay, stt, maloai) VALUES ($1, $2, $4, $3, n, coalesce($5, ''));
    END IF;
    RETURN coalesce($5, '') || $3 || lpad(n::text, 6, '0');
END
$$ LANGUAGE plpgsql;

-- Documents and their lines: columns of the pharmacy documents
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS kyhieu varchar(10);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS loaitoa numeric;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS iddienbien varchar(20);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS ngaylap date;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS giolap timestamp;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS madt varchar(20);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS mathe varchar(30);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS noitru numeric;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS khochan varchar(20);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS khole varchar(20);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS thanhtien numeric;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS ghichu varchar(500);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS taikhoan varchar(50);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS tenmay varchar(50);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS thangkt varchar(2);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS namkt varchar(4);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS travedieutri numeric;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS thanhtienbhyt numeric;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS sohdx varchar(20);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS tratoa numeric;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS toacon numeric;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS macon varchar(20);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS toaxv integer;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS thanhtoan varchar(10);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS manv varchar(20);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS macls varchar(20);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS idchidinh varchar(20);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS dain integer;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS dathu integer;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS ttchinhtoa integer;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS toatutruc integer;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS tutruc varchar(20);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS soctnb varchar(50);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS nhanct integer;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS userin varchar(50);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS tenkhbl varchar(100);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS maicd varchar(20);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS kqcdoan varchar(500);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS ngayuong varchar(20);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS taikham varchar(20);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS chedoan varchar(200);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS sinhhoat varchar(200);
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS ngayxoa timestamp;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS kyhieu varchar(10);
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS loaitoa numeric;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS iddienbien varchar(20);
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS ngayhd date;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS ngaylap date;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS giolap timestamp;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS madt varchar(20);
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS mathe varchar(30);
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS madv varchar(20);
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS noitru numeric;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS khochan varchar(20);
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS khole varchar(20);
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS giabhyt numeric;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS giakc numeric;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS solo varchar(20);
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS visa varchar(20);
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS tenmay varchar(50);
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS thangkt varchar(2);
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS namkt varchar(4);
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS travedieutri numeric;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS thanhtienbhyt numeric;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS toacon numeric;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS macon varchar(20);
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS bhyt numeric;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS thuock numeric;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS thanhtoan varchar(10);
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS sdnguonkhac numeric;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS sohdx varchar(20);
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS soctvp varchar(20);
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS dain integer;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS toatutruc integer;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS tutruc varchar(20);
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS soctnb varchar(50);
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS nhanct integer;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS tienvat numeric;
-- Closed months: the columns that the pharmacy jobs read from store
CREATE TABLE IF NOT EXISTS store.chungtu (sohd varchar(20));
ALTER TABLE store.chungtu ADD COLUMN IF NOT EXISTS makh varchar(20);
ALTER TABLE store.chungtu ADD COLUMN IF NOT EXISTS loaixn varchar(10);
ALTER TABLE store.chungtu ADD COLUMN IF NOT EXISTS xoa integer DEFAULT 0;
ALTER TABLE store.chungtu ADD COLUMN IF NOT EXISTS kyhieu varchar(10);
ALTER TABLE store.chungtu ADD COLUMN IF NOT EXISTS userin varchar(50);
ALTER TABLE store.chungtu ADD COLUMN IF NOT EXISTS thangkt varchar(2);
ALTER TABLE store.chungtu ADD COLUMN IF NOT EXISTS namkt varchar(4);
CREATE TABLE IF NOT EXISTS store.pshdxn (sohd varchar(20));
ALTER TABLE store.pshdxn ADD COLUMN IF NOT EXISTS makh varchar(20);
ALTER TABLE store.pshdxn ADD COLUMN IF NOT EXISTS loaixn varchar(10);
ALTER TABLE store.pshdxn ADD COLUMN IF NOT EXISTS xoa integer DEFAULT 0;
ALTER TABLE store.pshdxn ADD COLUMN IF NOT EXISTS kyhieu varchar(10);
ALTER TABLE store.pshdxn ADD COLUMN IF NOT EXISTS mahh varchar(20);
ALTER TABLE store.pshdxn ADD COLUMN IF NOT EXISTS giavat numeric;
ALTER TABLE store.pshdxn ADD COLUMN IF NOT EXISTS giaban numeric;
ALTER TABLE store.pshdxn ADD COLUMN IF NOT EXISTS giabhyt numeric;
ALTER TABLE store.pshdxn ADD COLUMN IF NOT EXISTS handung varchar(20);
ALTER TABLE store.pshdxn ADD COLUMN IF NOT EXISTS visa varchar(20);
ALTER TABLE store.pshdxn ADD COLUMN IF NOT EXISTS solo varchar(20);
ALTER TABLE store.pshdxn ADD COLUMN IF NOT EXISTS soluong numeric;
ALTER TABLE store.pshdxn ADD COLUMN IF NOT EXISTS thanhtien numeric;
ALTER TABLE store.pshdxn ADD COLUMN IF NOT EXISTS tutruc varchar(20);
ALTER TABLE store.pshdxn ADD COLUMN IF NOT EXISTS toatutruc integer;
ALTER TABLE store.pshdxn ADD COLUMN IF NOT EXISTS khochan varchar(20);
ALTER TABLE store.pshdxn ADD COLUMN IF NOT EXISTS khole varchar(20);
ALTER TABLE store.pshdxn ADD COLUMN IF NOT EXISTS thangkt varchar(2);
ALTER TABLE store.pshdxn ADD COLUMN IF NOT EXISTS namkt varchar(4);

-- Stock by lot: madv = ward cabinet, khocp = store (pstonkho)
CREATE TABLE IF NOT EXISTS current.pstonkho (mahh varchar(20));
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS giavat numeric;
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS giaxuat numeric;
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS giabhyt numeric;
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS giakc numeric;
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS handung varchar(20);
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS solo varchar(20);
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS visa varchar(20);
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS tondau numeric DEFAULT 0;
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS nhap numeric DEFAULT 0;
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS xuat numeric DEFAULT 0;
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS toncuoi numeric DEFAULT 0;
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS tontt numeric DEFAULT 0;
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS tamnhap numeric DEFAULT 0;
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS tamxuat numeric DEFAULT 0;
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS madv varchar(20);
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS khocp varchar(20);
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS thangkt varchar(2);
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS namkt varchar(4);
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS uutien numeric;
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS xoa integer DEFAULT 0;

-- Lines being edited on a machine (tkdatatemp)
CREATE TABLE IF NOT EXISTS current.tkdatatemp (formstatus varchar(10));
ALTER TABLE current.tkdatatemp ADD COLUMN IF NOT EXISTS mahh varchar(20);
ALTER TABLE current.tkdatatemp ADD COLUMN IF NOT EXISTS giavat numeric;
ALTER TABLE current.tkdatatemp ADD COLUMN IF NOT EXISTS giaxuat numeric;
ALTER TABLE current.tkdatatemp ADD COLUMN IF NOT EXISTS handung varchar(20);
ALTER TABLE current.tkdatatemp ADD COLUMN IF NOT EXISTS visa varchar(20);
ALTER TABLE current.tkdatatemp ADD COLUMN IF NOT EXISTS solo varchar(20);
ALTER TABLE current.tkdatatemp ADD COLUMN IF NOT EXISTS soluong numeric;
ALTER TABLE current.tkdatatemp ADD COLUMN IF NOT EXISTS sohd varchar(20);
ALTER TABLE current.tkdatatemp ADD COLUMN IF NOT EXISTS ngaylv date;
ALTER TABLE current.tkdatatemp ADD COLUMN IF NOT EXISTS loaixn varchar(10);
ALTER TABLE current.tkdatatemp ADD COLUMN IF NOT EXISTS trangthai varchar(10);
ALTER TABLE current.tkdatatemp ADD COLUMN IF NOT EXISTS change varchar(10);
ALTER TABLE current.tkdatatemp ADD COLUMN IF NOT EXISTS module varchar(50);
ALTER TABLE current.tkdatatemp ADD COLUMN IF NOT EXISTS tenmay varchar(50);
ALTER TABLE current.tkdatatemp ADD COLUMN IF NOT EXISTS tenmaywin varchar(100);
ALTER TABLE current.tkdatatemp ADD COLUMN IF NOT EXISTS khocp varchar(20);
ALTER TABLE current.tkdatatemp ADD COLUMN IF NOT EXISTS thangkt varchar(2);
ALTER TABLE current.tkdatatemp ADD COLUMN IF NOT EXISTS namkt varchar(4);
ALTER TABLE current.tkdatatemp ADD COLUMN IF NOT EXISTS madv varchar(20);
ALTER TABLE current.tkdatatemp ADD COLUMN IF NOT EXISTS da_can_kho integer;

-- Drug requisitions (DuTru) and their lines; store holds closed months
CREATE TABLE IF NOT EXISTS current.dutru (
    madv varchar(20),
    sohd varchar(20),
    ngaylap timestamp,
    tungay timestamp,
    denngay timestamp,
    loaidt varchar(10),
    noitru numeric,
    khocp varchar(20),
    khoql varchar(20),
    thangkt varchar(2),
    namkt varchar(4),
    taikhoan varchar(50),
    tenmay varchar(50),
    ghichu varchar(500),
    manv varchar(20),
    trangthai integer DEFAULT 0,
    duyet integer DEFAULT 0,
    ttchinhtoa integer DEFAULT 0,
    xoa integer DEFAULT 0,
    ngayxoa timestamp
);
CREATE TABLE IF NOT EXISTS current.dutruct (
    madv varchar(20),
    sohd varchar(20),
    ngaylap timestamp,
    loaidt varchar(10),
    noitru numeric,
    khocp varchar(20),
    mahh varchar(20),
    soluong numeric,
    soluongcap numeric,
    sohdc varchar(20),
    makhc varchar(20),
    tutrucc varchar(20),
    thangkt varchar(2),
    namkt varchar(4),
    taikhoan varchar(50),
    tenmay varchar(50),
    duyet integer DEFAULT 0,
    xoa integer DEFAULT 0,
    ngayxoa timestamp
);
CREATE TABLE IF NOT EXISTS store.dutru (LIKE current.dutru INCLUDING DEFAULTS);
CREATE TABLE IF NOT EXISTS store.dutruct (LIKE current.dutruct INCLUDING DEFAULTS);

-- Catalogues that the pharmacy jobs join
ALTER TABLE current.dmthuoc ADD COLUMN IF NOT EXISTS tenhc varchar(200);
ALTER TABLE current.dmthuoc ADD COLUMN IF NOT EXISTS hamluong varchar(100);
ALTER TABLE current.dmthuoc ADD COLUMN IF NOT EXISTS dachat integer;
ALTER TABLE current.dmthuoc ADD COLUMN IF NOT EXISTS kho varchar(20);
ALTER TABLE current.dmthuoc ADD COLUMN IF NOT EXISTS khoql varchar(20);
ALTER TABLE current.dmthuoc ADD COLUMN IF NOT EXISTS manhom varchar(20);
CREATE TABLE IF NOT EXISTS current.dmnhanvien (manv varchar(20));
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS holot varchar(100);
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS ten varchar(50);
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS taikhoan varchar(50);
CREATE TABLE IF NOT EXISTS current.dmdonvi (madv varchar(20));
ALTER TABLE current.dmdonvi ADD COLUMN IF NOT EXISTS tendv varchar(200);
ALTER TABLE current.dmdonvi ADD COLUMN IF NOT EXISTS khocp varchar(20);
CREATE TABLE IF NOT EXISTS current.dmkhocp (khocp varchar(20));
ALTER TABLE current.dmkhocp ADD COLUMN IF NOT EXISTS khocpc varchar(20);
ALTER TABLE current.dmkhocp ADD COLUMN IF NOT EXISTS diengiai varchar(200);
ALTER TABLE current.dmkhocp ADD COLUMN IF NOT EXISTS dongy integer;
CREATE TABLE IF NOT EXISTS current.dmloaikhoql (kho varchar(20));
ALTER TABLE current.dmloaikhoql ADD COLUMN IF NOT EXISTS diengiai varchar(200);
CREATE TABLE IF NOT EXISTS current.dmnhomsp (manhom varchar(20));
ALTER TABLE current.dmnhomsp ADD COLUMN IF NOT EXISTS tennhom varchar(200);
CREATE TABLE IF NOT EXISTS current.dmkho (mahh varchar(20));
ALTER TABLE current.dmkho ADD COLUMN IF NOT EXISTS makho varchar(20);
CREATE TABLE IF NOT EXISTS current.dmdoituong (madt varchar(20));
ALTER TABLE current.dmdoituong ADD COLUMN IF NOT EXISTS tendt varchar(200);
CREATE TABLE IF NOT EXISTS current.dmicd (maicd varchar(20));
ALTER TABLE current.dmicd ADD COLUMN IF NOT EXISTS tenviet varchar(500);
ALTER TABLE current.dmthuoc ADD COLUMN IF NOT EXISTS maloai varchar(20);
ALTER TABLE current.dmthuoc ADD COLUMN IF NOT EXISTS ghichu varchar(500);
ALTER TABLE current.dmthuoc ADD COLUMN IF NOT EXISTS tyle_tt numeric;
ALTER TABLE current.dmthuoc ADD COLUMN IF NOT EXISTS madd varchar(20);
CREATE TABLE IF NOT EXISTS current.dmduongdung (madd varchar(20));
ALTER TABLE current.dmduongdung ADD COLUMN IF NOT EXISTS duongdung varchar(200);
ALTER TABLE current.dmkhocp ADD COLUMN IF NOT EXISTS loai integer;
ALTER TABLE current.dmkhocp ADD COLUMN IF NOT EXISTS khoaduoc integer;
ALTER TABLE current.dmkhocp ADD COLUMN IF NOT EXISTS noitru integer;
ALTER TABLE current.dmdonvi ADD COLUMN IF NOT EXISTS vietngan varchar(50);
ALTER TABLE current.dmdonvi ADD COLUMN IF NOT EXISTS xoa integer DEFAULT 0;
ALTER TABLE current.dmkho ADD COLUMN IF NOT EXISTS bhyt integer;
CREATE TABLE IF NOT EXISTS current.bnnoitru (mabn varchar(20));
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS maba varchar(20);
CREATE TABLE IF NOT EXISTS current.dmcls (macls varchar(20));
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS tencls varchar(500);
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS vattu integer;
CREATE TABLE IF NOT EXISTS current.chidinhcls (macls varchar(20));
ALTER TABLE current.chidinhcls ADD COLUMN IF NOT EXISTS idchidinh varchar(20);
ALTER TABLE current.chidinhcls ADD COLUMN IF NOT EXISTS mabn varchar(20);
ALTER TABLE current.chidinhcls ADD COLUMN IF NOT EXISTS maba varchar(20);
ALTER TABLE current.chidinhcls ADD COLUMN IF NOT EXISTS madt varchar(20);
ALTER TABLE current.chidinhcls ADD COLUMN IF NOT EXISTS ngaycd timestamp;
ALTER TABLE current.chidinhcls ADD COLUMN IF NOT EXISTS xoa integer DEFAULT 0;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS ngayth timestamp;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS ttchinhtoa integer;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS ngayth timestamp;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS ngayth_khoa timestamp;

ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS sang numeric;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS trua numeric;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS chieu numeric;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS toi numeric;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS theodon numeric;
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS oid serial;
CREATE OR REPLACE FUNCTION current.reverse(text) RETURNS text AS 'SELECT reverse($1)' LANGUAGE sql IMMUTABLE;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS ngayth_khoa timestamp;
