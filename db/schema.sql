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

-- issue 7: ToaThuoc, RaToaNT, TongHopToaNTAdapter, QLSuDungThuoc
-- thang holds 'MM/yyyy' (CheckKetChuyen(strThangLV))
ALTER TABLE current.thangkt ALTER COLUMN thang TYPE varchar(7);

-- Prescriptions (loaixn 'xbb') and returns ('nkt'): documents and their lines
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS iddienbien varchar(30), ADD COLUMN IF NOT EXISTS ngaylap date, ADD COLUMN IF NOT EXISTS giolap timestamp,
    ADD COLUMN IF NOT EXISTS madt varchar(20), ADD COLUMN IF NOT EXISTS mathe varchar(30), ADD COLUMN IF NOT EXISTS manv varchar(20), ADD COLUMN IF NOT EXISTS noitru numeric,
    ADD COLUMN IF NOT EXISTS khochan varchar(20), ADD COLUMN IF NOT EXISTS khole varchar(20), ADD COLUMN IF NOT EXISTS thanhtien numeric, ADD COLUMN IF NOT EXISTS ngayuong numeric,
    ADD COLUMN IF NOT EXISTS maicd varchar(20), ADD COLUMN IF NOT EXISTS kqcdoan varchar(500), ADD COLUMN IF NOT EXISTS maicdp varchar(200), ADD COLUMN IF NOT EXISTS kqcdoanp varchar(1000),
    ADD COLUMN IF NOT EXISTS loaitoa numeric, ADD COLUMN IF NOT EXISTS taikhoan varchar(50), ADD COLUMN IF NOT EXISTS tutruc varchar(20), ADD COLUMN IF NOT EXISTS toatutruc numeric,
    ADD COLUMN IF NOT EXISTS tenmay varchar(100), ADD COLUMN IF NOT EXISTS thangkt varchar(2), ADD COLUMN IF NOT EXISTS namkt varchar(4), ADD COLUMN IF NOT EXISTS ghichu varchar(1000),
    ADD COLUMN IF NOT EXISTS soctnb varchar(20), ADD COLUMN IF NOT EXISTS kyhieu varchar(20), ADD COLUMN IF NOT EXISTS travedieutri numeric, ADD COLUMN IF NOT EXISTS tienvat numeric,
    ADD COLUMN IF NOT EXISTS toaxv numeric, ADD COLUMN IF NOT EXISTS toacon numeric, ADD COLUMN IF NOT EXISTS macon varchar(20), ADD COLUMN IF NOT EXISTS thanhtienbhyt numeric,
    ADD COLUMN IF NOT EXISTS thanhtoan varchar(10), ADD COLUMN IF NOT EXISTS tenkhbl varchar(200), ADD COLUMN IF NOT EXISTS chedoan varchar(500), ADD COLUMN IF NOT EXISTS sinhhoat varchar(500),
    ADD COLUMN IF NOT EXISTS boan numeric, ADD COLUMN IF NOT EXISTS benhnang numeric, ADD COLUMN IF NOT EXISTS tresot numeric, ADD COLUMN IF NOT EXISTS thobt numeric,
    ADD COLUMN IF NOT EXISTS phancm numeric, ADD COLUMN IF NOT EXISTS trekhat numeric, ADD COLUMN IF NOT EXISTS maphong varchar(20), ADD COLUMN IF NOT EXISTS macls varchar(20),
    ADD COLUMN IF NOT EXISTS idchidinh varchar(30), ADD COLUMN IF NOT EXISTS taikham numeric, ADD COLUMN IF NOT EXISTS madonthuoc varchar(30), ADD COLUMN IF NOT EXISTS loaitoatt numeric,
    ADD COLUMN IF NOT EXISTS mayhct varchar(50), ADD COLUMN IF NOT EXISTS tenyhct varchar(200), ADD COLUMN IF NOT EXISTS ngayth timestamp, ADD COLUMN IF NOT EXISTS ngayth_khoa timestamp,
    ADD COLUMN IF NOT EXISTS ngayxoa timestamp, ADD COLUMN IF NOT EXISTS dain integer, ADD COLUMN IF NOT EXISTS tamin integer, ADD COLUMN IF NOT EXISTS solanin integer,
    ADD COLUMN IF NOT EXISTS ttchinhtoa integer, ADD COLUMN IF NOT EXISTS tamkhoa integer;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS loaitoa numeric, ADD COLUMN IF NOT EXISTS iddienbien varchar(30), ADD COLUMN IF NOT EXISTS ngayhd date,
    ADD COLUMN IF NOT EXISTS ngaylap date, ADD COLUMN IF NOT EXISTS madt varchar(20), ADD COLUMN IF NOT EXISTS mathe varchar(30), ADD COLUMN IF NOT EXISTS khochan varchar(20),
    ADD COLUMN IF NOT EXISTS khole varchar(20), ADD COLUMN IF NOT EXISTS noitru numeric, ADD COLUMN IF NOT EXISTS madv varchar(20), ADD COLUMN IF NOT EXISTS solo varchar(50),
    ADD COLUMN IF NOT EXISTS visa varchar(50), ADD COLUMN IF NOT EXISTS sang numeric, ADD COLUMN IF NOT EXISTS trua numeric, ADD COLUMN IF NOT EXISTS chieu numeric,
    ADD COLUMN IF NOT EXISTS toi numeric, ADD COLUMN IF NOT EXISTS tutruc varchar(20), ADD COLUMN IF NOT EXISTS toatutruc numeric, ADD COLUMN IF NOT EXISTS tenmay varchar(100),
    ADD COLUMN IF NOT EXISTS thangkt varchar(2), ADD COLUMN IF NOT EXISTS namkt varchar(4), ADD COLUMN IF NOT EXISTS theodon numeric, ADD COLUMN IF NOT EXISTS kyhieu varchar(20),
    ADD COLUMN IF NOT EXISTS giolap timestamp, ADD COLUMN IF NOT EXISTS travedieutri numeric, ADD COLUMN IF NOT EXISTS tienvat numeric, ADD COLUMN IF NOT EXISTS toaxv numeric,
    ADD COLUMN IF NOT EXISTS toacon numeric, ADD COLUMN IF NOT EXISTS macon varchar(20), ADD COLUMN IF NOT EXISTS giabhyt numeric, ADD COLUMN IF NOT EXISTS thanhtienbhyt numeric,
    ADD COLUMN IF NOT EXISTS giakc numeric, ADD COLUMN IF NOT EXISTS bhyt numeric, ADD COLUMN IF NOT EXISTS thuock numeric, ADD COLUMN IF NOT EXISTS maphong varchar(20),
    ADD COLUMN IF NOT EXISTS thanhtoan varchar(10), ADD COLUMN IF NOT EXISTS sdnguonkhac numeric, ADD COLUMN IF NOT EXISTS loaitoatt numeric, ADD COLUMN IF NOT EXISTS lieu_dung varchar(500),
    ADD COLUMN IF NOT EXISTS soctvp varchar(20), ADD COLUMN IF NOT EXISTS soctnb varchar(20), ADD COLUMN IF NOT EXISTS ngayth timestamp, ADD COLUMN IF NOT EXISTS ngayth_khoa timestamp,
    ADD COLUMN IF NOT EXISTS dain integer, ADD COLUMN IF NOT EXISTS ttchinhtoa integer;

-- Catalogues named by the prescription and report queries
ALTER TABLE current.dmthuoc ADD COLUMN IF NOT EXISTS tenhc varchar(200), ADD COLUMN IF NOT EXISTS hamluong varchar(100), ADD COLUMN IF NOT EXISTS dachat integer,
    ADD COLUMN IF NOT EXISTS madd varchar(20), ADD COLUMN IF NOT EXISTS theodon varchar(1), ADD COLUMN IF NOT EXISTS ghichu varchar(500), ADD COLUMN IF NOT EXISTS maloai varchar(20),
    ADD COLUMN IF NOT EXISTS thuock numeric, ADD COLUMN IF NOT EXISTS nguonkhac numeric, ADD COLUMN IF NOT EXISTS tyle_tt numeric, ADD COLUMN IF NOT EXISTS kho varchar(10),
    ADD COLUMN IF NOT EXISTS khoql varchar(10), ADD COLUMN IF NOT EXISTS manhom varchar(20);
CREATE TABLE IF NOT EXISTS current.dmduongdung ();
ALTER TABLE current.dmduongdung ADD COLUMN IF NOT EXISTS madd varchar(20), ADD COLUMN IF NOT EXISTS duongdung varchar(100);
CREATE TABLE IF NOT EXISTS current.dmkho ();
ALTER TABLE current.dmkho ADD COLUMN IF NOT EXISTS makho varchar(20), ADD COLUMN IF NOT EXISTS mahh varchar(20), ADD COLUMN IF NOT EXISTS bhyt numeric;
CREATE TABLE IF NOT EXISTS current.dmkhocp ();
ALTER TABLE current.dmkhocp ADD COLUMN IF NOT EXISTS khocp varchar(20), ADD COLUMN IF NOT EXISTS khocpc varchar(20), ADD COLUMN IF NOT EXISTS diengiai varchar(200),
    ADD COLUMN IF NOT EXISTS khoaduoc integer, ADD COLUMN IF NOT EXISTS dongy integer;
CREATE TABLE IF NOT EXISTS current.dmdoituongkhocp ();
ALTER TABLE current.dmdoituongkhocp ADD COLUMN IF NOT EXISTS madt varchar(20), ADD COLUMN IF NOT EXISTS khocp varchar(20), ADD COLUMN IF NOT EXISTS noitru integer;
CREATE TABLE IF NOT EXISTS current.dmdoituong ();
ALTER TABLE current.dmdoituong ADD COLUMN IF NOT EXISTS madt varchar(20), ADD COLUMN IF NOT EXISTS tendt varchar(200);
CREATE TABLE IF NOT EXISTS current.dmdonvi ();
ALTER TABLE current.dmdonvi ADD COLUMN IF NOT EXISTS madv varchar(20), ADD COLUMN IF NOT EXISTS tendv varchar(200), ADD COLUMN IF NOT EXISTS loaidv integer,
    ADD COLUMN IF NOT EXISTS khoaduoc integer, ADD COLUMN IF NOT EXISTS xoa integer DEFAULT 0, ADD COLUMN IF NOT EXISTS cc integer;
CREATE TABLE IF NOT EXISTS current.dmnhanvien ();
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS manv varchar(20), ADD COLUMN IF NOT EXISTS holot varchar(100), ADD COLUMN IF NOT EXISTS ten varchar(50),
    ADD COLUMN IF NOT EXISTS taikhoan varchar(50);
CREATE TABLE IF NOT EXISTS current.dmloaikhoql ();
ALTER TABLE current.dmloaikhoql ADD COLUMN IF NOT EXISTS kho varchar(10), ADD COLUMN IF NOT EXISTS diengiai varchar(200);
CREATE TABLE IF NOT EXISTS current.dmnhomsp ();
ALTER TABLE current.dmnhomsp ADD COLUMN IF NOT EXISTS manhom varchar(20), ADD COLUMN IF NOT EXISTS tennhom varchar(200);

-- Stock lots of each store (khocp) or ward cabinet (madv); tamxuat is held by prescriptions not yet saved
CREATE TABLE IF NOT EXISTS current.pstonkho ();
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS oid serial, ADD COLUMN IF NOT EXISTS khocp varchar(20), ADD COLUMN IF NOT EXISTS madv varchar(20),
    ADD COLUMN IF NOT EXISTS mahh varchar(20), ADD COLUMN IF NOT EXISTS giavat numeric, ADD COLUMN IF NOT EXISTS giaxuat numeric, ADD COLUMN IF NOT EXISTS giabhyt numeric,
    ADD COLUMN IF NOT EXISTS giakc numeric, ADD COLUMN IF NOT EXISTS handung varchar(20), ADD COLUMN IF NOT EXISTS solo varchar(50), ADD COLUMN IF NOT EXISTS visa varchar(50),
    ADD COLUMN IF NOT EXISTS thangkt varchar(2), ADD COLUMN IF NOT EXISTS namkt varchar(4), ADD COLUMN IF NOT EXISTS tondau numeric DEFAULT 0, ADD COLUMN IF NOT EXISTS nhap numeric DEFAULT 0,
    ADD COLUMN IF NOT EXISTS xuat numeric DEFAULT 0, ADD COLUMN IF NOT EXISTS toncuoi numeric DEFAULT 0, ADD COLUMN IF NOT EXISTS tamxuat numeric DEFAULT 0,
    ADD COLUMN IF NOT EXISTS uutien varchar(1), ADD COLUMN IF NOT EXISTS xoa integer DEFAULT 0;
-- Lines picked on a machine before the document is saved
CREATE TABLE IF NOT EXISTS current.tkdatatemp ();
ALTER TABLE current.tkdatatemp ADD COLUMN IF NOT EXISTS formstatus varchar(10), ADD COLUMN IF NOT EXISTS mahh varchar(20), ADD COLUMN IF NOT EXISTS giavat numeric,
    ADD COLUMN IF NOT EXISTS giaxuat numeric, ADD COLUMN IF NOT EXISTS handung varchar(20), ADD COLUMN IF NOT EXISTS visa varchar(50), ADD COLUMN IF NOT EXISTS solo varchar(50),
    ADD COLUMN IF NOT EXISTS soluong numeric, ADD COLUMN IF NOT EXISTS sohd varchar(20), ADD COLUMN IF NOT EXISTS ngaylv date, ADD COLUMN IF NOT EXISTS loaixn varchar(10),
    ADD COLUMN IF NOT EXISTS trangthai varchar(1), ADD COLUMN IF NOT EXISTS change varchar(1), ADD COLUMN IF NOT EXISTS module varchar(100), ADD COLUMN IF NOT EXISTS tenmay varchar(100),
    ADD COLUMN IF NOT EXISTS tenmaywin varchar(100), ADD COLUMN IF NOT EXISTS khocp varchar(20), ADD COLUMN IF NOT EXISTS tutruc varchar(20), ADD COLUMN IF NOT EXISTS thangkt varchar(2),
    ADD COLUMN IF NOT EXISTS namkt varchar(4), ADD COLUMN IF NOT EXISTS madv varchar(20), ADD COLUMN IF NOT EXISTS da_can_kho integer;
-- Document numbering: last stt of a month, machine and kind
CREATE TABLE IF NOT EXISTS current.capsoct ();
ALTER TABLE current.capsoct ADD COLUMN IF NOT EXISTS thangkt varchar(2), ADD COLUMN IF NOT EXISTS namkt varchar(4), ADD COLUMN IF NOT EXISTS loaixn varchar(10),
    ADD COLUMN IF NOT EXISTS tenmay varchar(100), ADD COLUMN IF NOT EXISTS stt numeric, ADD COLUMN IF NOT EXISTS maloai varchar(10);
CREATE OR REPLACE FUNCTION current.generatesohd(p_thangkt text, p_namkt text, p_tenmay text, p_loaixn text, p_maloai text) RETURNS text AS $$
    SELECT (COALESCE(max(stt), 0) + 1)::text FROM current.capsoct
     WHERE thangkt = p_thangkt AND namkt = p_namkt AND upper(tenmay) = upper(p_tenmay) AND upper(loaixn) = upper(p_loaixn)
       AND COALESCE(maloai, '') = COALESCE(p_maloai, '');
$$ LANGUAGE sql;

-- Inpatients and department moves (drug use reports)
CREATE TABLE IF NOT EXISTS current.bnnoitru ();
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS mabn varchar(20), ADD COLUMN IF NOT EXISTS maba varchar(20), ADD COLUMN IF NOT EXISTS madv varchar(20),
    ADD COLUMN IF NOT EXISTS ravien integer, ADD COLUMN IF NOT EXISTS thangrv varchar(2), ADD COLUMN IF NOT EXISTS namrv varchar(4);
CREATE TABLE IF NOT EXISTS current.chuyenphong ();
ALTER TABLE current.chuyenphong ADD COLUMN IF NOT EXISTS maba varchar(20), ADD COLUMN IF NOT EXISTS madvc varchar(20), ADD COLUMN IF NOT EXISTS madvn varchar(20);

-- isnull(value, default) as the queries call it; sumtext joins the texts of a group
CREATE OR REPLACE FUNCTION current.isnull(anycompatible, anycompatible) RETURNS anycompatible AS 'SELECT COALESCE($1, $2)' LANGUAGE sql IMMUTABLE;
CREATE OR REPLACE AGGREGATE current.sumtext(text) (SFUNC = textcat, STYPE = text, INITCOND = '');

-- Closed months: store tables hold the same columns as their current twins
DO $$
DECLARE t text; c record;
BEGIN
    FOREACH t IN ARRAY ARRAY['bnnoitru', 'chuyenphong', 'chungtu', 'pshdxn'] LOOP
        EXECUTE format('CREATE TABLE IF NOT EXISTS store.%I ()', t);
        FOR c IN SELECT attname, format_type(atttypid, atttypmod) AS typ FROM pg_attribute
                  WHERE attrelid = ('current.' || t)::regclass AND attnum > 0 AND NOT attisdropped LOOP
            EXECUTE format('ALTER TABLE store.%I ADD COLUMN IF NOT EXISTS %I %s', t, c.attname, c.typ);
        END LOOP;
    END LOOP;
END $$;
