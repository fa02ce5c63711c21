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

-- issue 8: DuTru, NhapBuTuTruc, TraThuoc, TraThuocTMO, TraThuocTuTruc
-- Accounting months: thang is 'MM/yyyy' (CheckKetChuyen); thangkt/namkt/dakhoa (CheckKhoaThang)
ALTER TABLE current.thangkt ADD COLUMN IF NOT EXISTS thangkt varchar(2);
ALTER TABLE current.thangkt ADD COLUMN IF NOT EXISTS namkt varchar(4);
ALTER TABLE current.thangkt ADD COLUMN IF NOT EXISTS dakhoa boolean DEFAULT false;

-- Working days (ClsPublic.CheckKhoaNgay)
CREATE TABLE IF NOT EXISTS current.ngaylv (thang varchar(7));
ALTER TABLE current.ngaylv ADD COLUMN IF NOT EXISTS ngay date;
ALTER TABLE current.ngaylv ADD COLUMN IF NOT EXISTS dakhoa boolean DEFAULT false;

CREATE OR REPLACE FUNCTION current.isnull(anycompatible, anycompatible) RETURNS anycompatible
    AS 'SELECT coalesce($1, $2)' LANGUAGE sql IMMUTABLE;

-- Document numbers: generatesohd(thangkt, namkt, tenmay, loaixn, maloai) takes the next number of
-- (month, year, machine, kind) in capsoct and gives it as text (the callers save it as the document's stt)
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
    RETURN n::text;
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

-- issue 10: ChuyenVien, DsChuyenVien, ChuyenKhoa, XuatDieuVe, TronVien, TuVong, HenRaVien, GiayChungSinh
-- thang holds 'MM/yyyy' where adapters pass the working month as thang/nam (CheckKetChuyen(strThangLV))

CREATE TABLE IF NOT EXISTS current.bnnoitru ();
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS mabn varchar(20), ADD COLUMN IF NOT EXISTS maba varchar(20), ADD COLUMN IF NOT EXISTS makb varchar(20),
    ADD COLUMN IF NOT EXISTS madv varchar(20), ADD COLUMN IF NOT EXISTS maphong varchar(20), ADD COLUMN IF NOT EXISTS sogiuong varchar(20), ADD COLUMN IF NOT EXISTS buong varchar(20),
    ADD COLUMN IF NOT EXISTS madt varchar(20), ADD COLUMN IF NOT EXISTS mathe varchar(30), ADD COLUMN IF NOT EXISTS manv varchar(20), ADD COLUMN IF NOT EXISTS mahsba varchar(30),
    ADD COLUMN IF NOT EXISTS ngayvv timestamp, ADD COLUMN IF NOT EXISTS ngayrv timestamp, ADD COLUMN IF NOT EXISTS ngayvao timestamp, ADD COLUMN IF NOT EXISTS ngaykcb timestamp,
    ADD COLUMN IF NOT EXISTS namvien integer DEFAULT 1, ADD COLUMN IF NOT EXISTS ravien integer DEFAULT 0, ADD COLUMN IF NOT EXISTS thangrv varchar(2), ADD COLUMN IF NOT EXISTS namrv varchar(4),
    ADD COLUMN IF NOT EXISTS xoa integer DEFAULT 0, ADD COLUMN IF NOT EXISTS dagui integer, ADD COLUMN IF NOT EXISTS iddienbien varchar(30), ADD COLUMN IF NOT EXISTS namsinh integer,
    ADD COLUMN IF NOT EXISTS maicd varchar(20), ADD COLUMN IF NOT EXISTS kqcdoan varchar(500), ADD COLUMN IF NOT EXISTS maicdp varchar(200), ADD COLUMN IF NOT EXISTS kqcdoanp varchar(1000),
    ADD COLUMN IF NOT EXISTS madvvv varchar(20), ADD COLUMN IF NOT EXISTS noigt varchar(200), ADD COLUMN IF NOT EXISTS cdoantd varchar(500), ADD COLUMN IF NOT EXISTS manvvv varchar(20),
    ADD COLUMN IF NOT EXISTS lydovv varchar(500), ADD COLUMN IF NOT EXISTS maicdvv varchar(20), ADD COLUMN IF NOT EXISTS kqcdoanvv varchar(500), ADD COLUMN IF NOT EXISTS maicdpvv varchar(200),
    ADD COLUMN IF NOT EXISTS kqcdoanpvv varchar(1000), ADD COLUMN IF NOT EXISTS tinhtrangvv varchar(500), ADD COLUMN IF NOT EXISTS loidan varchar(1000),
    ADD COLUMN IF NOT EXISTS mach numeric, ADD COLUMN IF NOT EXISTS huyetap varchar(20), ADD COLUMN IF NOT EXISTS nhietdo numeric, ADD COLUMN IF NOT EXISTS nhiptho numeric,
    ADD COLUMN IF NOT EXISTS cannang numeric, ADD COLUMN IF NOT EXISTS chieucao numeric, ADD COLUMN IF NOT EXISTS vongdau numeric, ADD COLUMN IF NOT EXISTS vongnguc numeric,
    ADD COLUMN IF NOT EXISTS bansao_cccd integer, ADD COLUMN IF NOT EXISTS the_bhyt integer, ADD COLUMN IF NOT EXISTS giay_cv integer, ADD COLUMN IF NOT EXISTS giay_to_khac varchar(500),
    ADD COLUMN IF NOT EXISTS mappdt varchar(20), ADD COLUMN IF NOT EXISTS tinhtrang varchar(1000), ADD COLUMN IF NOT EXISTS ghichu varchar(1000), ADD COLUMN IF NOT EXISTS ketluan varchar(1000),
    ADD COLUMN IF NOT EXISTS ngaytv timestamp, ADD COLUMN IF NOT EXISTS matttv varchar(20), ADD COLUMN IF NOT EXISTS matgtv varchar(20), ADD COLUMN IF NOT EXISTS maicdtv varchar(20),
    ADD COLUMN IF NOT EXISTS nguyennhantv varchar(500), ADD COLUMN IF NOT EXISTS khamnghiemtt numeric, ADD COLUMN IF NOT EXISTS maicdgp varchar(20), ADD COLUMN IF NOT EXISTS kqcdoangp varchar(500),
    ADD COLUMN IF NOT EXISTS tvtruoc24h varchar(10), ADD COLUMN IF NOT EXISTS quyen varchar(20), ADD COLUMN IF NOT EXISTS so varchar(20), ADD COLUMN IF NOT EXISTS tvtdcapcuu integer,
    ADD COLUMN IF NOT EXISTS ngayhen timestamp, ADD COLUMN IF NOT EXISTS henrv numeric, ADD COLUMN IF NOT EXISTS madvhen varchar(20), ADD COLUMN IF NOT EXISTS manvhen varchar(20),
    ADD COLUMN IF NOT EXISTS ngaylap timestamp, ADD COLUMN IF NOT EXISTS travedieutri integer, ADD COLUMN IF NOT EXISTS ngaytrave timestamp;

ALTER TABLE current.dmbenhnhan ADD COLUMN IF NOT EXISTS gioitinh integer, ADD COLUMN IF NOT EXISTS ngaysinh timestamp, ADD COLUMN IF NOT EXISTS diachi varchar(500),
    ADD COLUMN IF NOT EXISTS noict varchar(500), ADD COLUMN IF NOT EXISTS diachinoict varchar(500), ADD COLUMN IF NOT EXISTS cmnd varchar(20), ADD COLUMN IF NOT EXISTS ngaycap date,
    ADD COLUMN IF NOT EXISTS noicap varchar(200), ADD COLUMN IF NOT EXISTS dienthoai varchar(20), ADD COLUMN IF NOT EXISTS madt varchar(20), ADD COLUMN IF NOT EXISTS manghe varchar(20),
    ADD COLUMN IF NOT EXISTS maxa varchar(20), ADD COLUMN IF NOT EXISTS maqg varchar(20);

CREATE TABLE IF NOT EXISTS current.psdangky ();
ALTER TABLE current.psdangky ADD COLUMN IF NOT EXISTS mabn varchar(20), ADD COLUMN IF NOT EXISTS maba varchar(20), ADD COLUMN IF NOT EXISTS makb varchar(20),
    ADD COLUMN IF NOT EXISTS tuoi integer, ADD COLUMN IF NOT EXISTS dvttuoi integer, ADD COLUMN IF NOT EXISTS tiepnhan varchar(20), ADD COLUMN IF NOT EXISTS mathe varchar(30),
    ADD COLUMN IF NOT EXISTS loaiqh varchar(50), ADD COLUMN IF NOT EXISTS hotenqh varchar(200), ADD COLUMN IF NOT EXISTS diachiqh varchar(500), ADD COLUMN IF NOT EXISTS namsinhqh date,
    ADD COLUMN IF NOT EXISTS tuoiqh integer, ADD COLUMN IF NOT EXISTS dienthoaiqh varchar(20), ADD COLUMN IF NOT EXISTS cmndqh varchar(20);

CREATE TABLE IF NOT EXISTS current.khambenh ();
ALTER TABLE current.khambenh ADD COLUMN IF NOT EXISTS mabn varchar(20), ADD COLUMN IF NOT EXISTS maba varchar(20), ADD COLUMN IF NOT EXISTS makb varchar(20),
    ADD COLUMN IF NOT EXISTS dakham integer, ADD COLUMN IF NOT EXISTS mach numeric, ADD COLUMN IF NOT EXISTS huyetap varchar(20), ADD COLUMN IF NOT EXISTS nhietdo numeric,
    ADD COLUMN IF NOT EXISTS nhiptho numeric, ADD COLUMN IF NOT EXISTS cannang numeric, ADD COLUMN IF NOT EXISTS chieucao numeric, ADD COLUMN IF NOT EXISTS vongdau numeric;

CREATE TABLE IF NOT EXISTS current.dmdoituong ();
ALTER TABLE current.dmdoituong ADD COLUMN IF NOT EXISTS madt varchar(20), ADD COLUMN IF NOT EXISTS tendt varchar(200), ADD COLUMN IF NOT EXISTS bhyt integer;
CREATE TABLE IF NOT EXISTS current.dmdonvi ();
ALTER TABLE current.dmdonvi ADD COLUMN IF NOT EXISTS madv varchar(20), ADD COLUMN IF NOT EXISTS tendv varchar(200), ADD COLUMN IF NOT EXISTS loaidv integer,
    ADD COLUMN IF NOT EXISTS dieutri varchar(1), ADD COLUMN IF NOT EXISTS khoaduoc integer, ADD COLUMN IF NOT EXISTS xoa integer DEFAULT 0, ADD COLUMN IF NOT EXISTS ma_khoa_cv2348 varchar(20);
CREATE TABLE IF NOT EXISTS current.dmnhanvien ();
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS manv varchar(20), ADD COLUMN IF NOT EXISTS holot varchar(100), ADD COLUMN IF NOT EXISTS ten varchar(50),
    ADD COLUMN IF NOT EXISTS holot_thuan varchar(100), ADD COLUMN IF NOT EXISTS madv varchar(20), ADD COLUMN IF NOT EXISTS trangthai varchar(1), ADD COLUMN IF NOT EXISTS macc_hanhnghe_cv2348 varchar(30);
CREATE TABLE IF NOT EXISTS current.dmbenhvien ();
ALTER TABLE current.dmbenhvien ADD COLUMN IF NOT EXISTS mabv varchar(20), ADD COLUMN IF NOT EXISTS tenbv varchar(200), ADD COLUMN IF NOT EXISTS tuyencmkt integer,
    ADD COLUMN IF NOT EXISTS chuyenvien integer, ADD COLUMN IF NOT EXISTS xoa integer DEFAULT 0;
CREATE TABLE IF NOT EXISTS current.dmlydocv (malydocv varchar(20), diengiai varchar(200));
CREATE TABLE IF NOT EXISTS current.dmdantoc ();
ALTER TABLE current.dmdantoc ADD COLUMN IF NOT EXISTS madt varchar(20), ADD COLUMN IF NOT EXISTS tendt varchar(100);
CREATE TABLE IF NOT EXISTS current.dmnghe ();
ALTER TABLE current.dmnghe ADD COLUMN IF NOT EXISTS manghe varchar(20), ADD COLUMN IF NOT EXISTS tennghe varchar(200);
CREATE TABLE IF NOT EXISTS current.dmquocgia ();
ALTER TABLE current.dmquocgia ADD COLUMN IF NOT EXISTS maqg varchar(20), ADD COLUMN IF NOT EXISTS tenqg varchar(100);
CREATE TABLE IF NOT EXISTS current.dmppdt ();
ALTER TABLE current.dmppdt ADD COLUMN IF NOT EXISTS mappdt varchar(20), ADD COLUMN IF NOT EXISTS diengiai varchar(200);
CREATE TABLE IF NOT EXISTS current.dmcls ();
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS macls varchar(20), ADD COLUMN IF NOT EXISTS tencls varchar(300), ADD COLUMN IF NOT EXISTS dvt varchar(20), ADD COLUMN IF NOT EXISTS kho varchar(10);
CREATE TABLE IF NOT EXISTS current.chidinhcls ();
ALTER TABLE current.chidinhcls ADD COLUMN IF NOT EXISTS mabn varchar(20), ADD COLUMN IF NOT EXISTS maba varchar(20), ADD COLUMN IF NOT EXISTS makb varchar(20),
    ADD COLUMN IF NOT EXISTS idchidinh varchar(30), ADD COLUMN IF NOT EXISTS macls varchar(20), ADD COLUMN IF NOT EXISTS madv varchar(20), ADD COLUMN IF NOT EXISTS soluong numeric,
    ADD COLUMN IF NOT EXISTS dongia numeric, ADD COLUMN IF NOT EXISTS xoa integer DEFAULT 0, ADD COLUMN IF NOT EXISTS ngaykcb timestamp, ADD COLUMN IF NOT EXISTS ngaykq timestamp,
    ADD COLUMN IF NOT EXISTS ma_giuong varchar(20);
CREATE TABLE IF NOT EXISTS current.phauthuat ();
ALTER TABLE current.phauthuat ADD COLUMN IF NOT EXISTS id varchar(30), ADD COLUMN IF NOT EXISTS mabn varchar(20), ADD COLUMN IF NOT EXISTS maba varchar(20),
    ADD COLUMN IF NOT EXISTS makb varchar(20), ADD COLUMN IF NOT EXISTS macls varchar(20), ADD COLUMN IF NOT EXISTS ngaygiobd timestamp, ADD COLUMN IF NOT EXISTS ngaygiokt timestamp,
    ADD COLUMN IF NOT EXISTS maicdt varchar(20), ADD COLUMN IF NOT EXISTS kqcdoant varchar(500), ADD COLUMN IF NOT EXISTS kqcdoanpt varchar(1000),
    ADD COLUMN IF NOT EXISTS manv_bspt varchar(20), ADD COLUMN IF NOT EXISTS manv_bsgm varchar(20), ADD COLUMN IF NOT EXISTS tinhhinhpt integer,
    ADD COLUMN IF NOT EXISTS vande_lienquan varchar(1000), ADD COLUMN IF NOT EXISTS ketqua_sau_phauthuat varchar(1000), ADD COLUMN IF NOT EXISTS phuongphap_phauthuat integer,
    ADD COLUMN IF NOT EXISTS phuongphap_gayme varchar(200), ADD COLUMN IF NOT EXISTS dieutri_ngoai_phauthuat integer, ADD COLUMN IF NOT EXISTS dieutri_ngoaipt_cuthe varchar(1000),
    ADD COLUMN IF NOT EXISTS taibien_phauthuat varchar(1000), ADD COLUMN IF NOT EXISTS taibien_khac varchar(1000), ADD COLUMN IF NOT EXISTS noidung_danghe varchar(1000);

-- Transfers: chuyenvien (noitru 0 outpatient, 1 inpatient, 2 draft), chuyenvienlao (tuberculosis), their numbers, HIV follow-on care
CREATE TABLE IF NOT EXISTS current.chuyenvien ();
ALTER TABLE current.chuyenvien ADD COLUMN IF NOT EXISTS mabn varchar(20), ADD COLUMN IF NOT EXISTS maba varchar(20), ADD COLUMN IF NOT EXISTS makb varchar(20),
    ADD COLUMN IF NOT EXISTS noitru integer, ADD COLUMN IF NOT EXISTS maicd varchar(20), ADD COLUMN IF NOT EXISTS kqcdoan varchar(500), ADD COLUMN IF NOT EXISTS maicdp varchar(200),
    ADD COLUMN IF NOT EXISTS kqcdoanp varchar(1000), ADD COLUMN IF NOT EXISTS ngaycv timestamp, ADD COLUMN IF NOT EXISTS mabv varchar(20), ADD COLUMN IF NOT EXISTS lydo varchar(500),
    ADD COLUMN IF NOT EXISTS malydocv varchar(20), ADD COLUMN IF NOT EXISTS phuongtien varchar(200), ADD COLUMN IF NOT EXISTS manvc varchar(20), ADD COLUMN IF NOT EXISTS dauhieuls varchar(1000),
    ADD COLUMN IF NOT EXISTS tinhtrang varchar(1000), ADD COLUMN IF NOT EXISTS manv varchar(20), ADD COLUMN IF NOT EXISTS taikhoan varchar(50), ADD COLUMN IF NOT EXISTS tenmay varchar(100),
    ADD COLUMN IF NOT EXISTS thangkt varchar(2), ADD COLUMN IF NOT EXISTS namkt varchar(4), ADD COLUMN IF NOT EXISTS madv varchar(20), ADD COLUMN IF NOT EXISTS maphong varchar(20),
    ADD COLUMN IF NOT EXISTS sogiuong varchar(20), ADD COLUMN IF NOT EXISTS noigioithieu numeric, ADD COLUMN IF NOT EXISTS xetnghiem varchar(1000), ADD COLUMN IF NOT EXISTS thuoc varchar(1000),
    ADD COLUMN IF NOT EXISTS socv varchar(20), ADD COLUMN IF NOT EXISTS lydoct numeric, ADD COLUMN IF NOT EXISTS htchuyen numeric, ADD COLUMN IF NOT EXISTS kqdieutri numeric,
    ADD COLUMN IF NOT EXISTS huongdt varchar(1000), ADD COLUMN IF NOT EXISTS tuyencmkt numeric, ADD COLUMN IF NOT EXISTS dudk numeric, ADD COLUMN IF NOT EXISTS giatri1nam numeric,
    ADD COLUMN IF NOT EXISTS phuongphaptt varchar(1000), ADD COLUMN IF NOT EXISTS la_nguoi_benh integer, ADD COLUMN IF NOT EXISTS xoa integer DEFAULT 0, ADD COLUMN IF NOT EXISTS ngayxoa timestamp;
CREATE TABLE IF NOT EXISTS current.chuyenvienlao (LIKE current.chuyenvien INCLUDING DEFAULTS);
CREATE TABLE IF NOT EXISTS current.socv (socv varchar(20), tam boolean, dacap boolean);
CREATE TABLE IF NOT EXISTS current.chuyentiep (
    mabn varchar(20), makb varchar(20), manv varchar(20), tinhtrang varchar(1000), lydo varchar(1000), noinhan varchar(500),
    ngaychuyen timestamp, ngaychamsoc timestamp, arv numeric, arvls varchar(200), arvcd4 varchar(50), arvlym varchar(50), arvcn varchar(50),
    pdbd varchar(200), pdbdtu timestamp, cottu timestamp, cotden timestamp, chandoan varchar(1000), bk varchar(200), pdsd varchar(200),
    pdsdtu timestamp, pdsdden timestamp, gdls numeric, benhly varchar(1000), luuy varchar(1000), cd4 varchar(50), lym varchar(50),
    hb varchar(50), alt varchar(50), arvtu timestamp, arvden timestamp, thuoc1 varchar(200), soluong1 numeric, thuoc2 varchar(200),
    soluong2 numeric, thuoc3 varchar(200), soluong3 numeric, thuoc4 varchar(200), soluong4 numeric, xoa integer DEFAULT 0, ngayxoa timestamp
);

-- Department moves
CREATE TABLE IF NOT EXISTS current.chuyenphong (
    mabn varchar(20), maba varchar(20), makb varchar(20), ngaychuyen date, madvc varchar(20), mapc varchar(20), madvn varchar(20), mapn varchar(20),
    taikhoan varchar(50), tenmay varchar(100), thangkt varchar(2), namkt varchar(4), ngayvao date
);

-- Ward cabinet returns (loaixn 'ntt'): documents, lines, stock, work table, document numbering
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS kyhieu varchar(20), ADD COLUMN IF NOT EXISTS ngaylap date, ADD COLUMN IF NOT EXISTS giolap timestamp,
    ADD COLUMN IF NOT EXISTS noitru numeric, ADD COLUMN IF NOT EXISTS khochan varchar(20), ADD COLUMN IF NOT EXISTS khole varchar(20), ADD COLUMN IF NOT EXISTS tutruc varchar(20),
    ADD COLUMN IF NOT EXISTS thanhtien numeric, ADD COLUMN IF NOT EXISTS taikhoan varchar(50), ADD COLUMN IF NOT EXISTS tenmay varchar(100), ADD COLUMN IF NOT EXISTS thangkt varchar(2),
    ADD COLUMN IF NOT EXISTS namkt varchar(4), ADD COLUMN IF NOT EXISTS ghichu varchar(1000), ADD COLUMN IF NOT EXISTS ngayxoa timestamp, ADD COLUMN IF NOT EXISTS dain integer,
    ADD COLUMN IF NOT EXISTS nhanct integer;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS kyhieu varchar(20), ADD COLUMN IF NOT EXISTS ngayhd date, ADD COLUMN IF NOT EXISTS ngaylap date,
    ADD COLUMN IF NOT EXISTS giolap timestamp, ADD COLUMN IF NOT EXISTS madt varchar(20), ADD COLUMN IF NOT EXISTS noitru numeric, ADD COLUMN IF NOT EXISTS madv varchar(20),
    ADD COLUMN IF NOT EXISTS khochan varchar(20), ADD COLUMN IF NOT EXISTS khole varchar(20), ADD COLUMN IF NOT EXISTS tutruc varchar(20), ADD COLUMN IF NOT EXISTS solo varchar(50),
    ADD COLUMN IF NOT EXISTS visa varchar(50), ADD COLUMN IF NOT EXISTS theodon numeric, ADD COLUMN IF NOT EXISTS sang numeric, ADD COLUMN IF NOT EXISTS trua numeric,
    ADD COLUMN IF NOT EXISTS chieu numeric, ADD COLUMN IF NOT EXISTS toi numeric, ADD COLUMN IF NOT EXISTS iddienbien varchar(30), ADD COLUMN IF NOT EXISTS tenmay varchar(100),
    ADD COLUMN IF NOT EXISTS thangkt varchar(2), ADD COLUMN IF NOT EXISTS namkt varchar(4);
ALTER TABLE current.dmthuoc ADD COLUMN IF NOT EXISTS maloai varchar(20), ADD COLUMN IF NOT EXISTS madd varchar(20), ADD COLUMN IF NOT EXISTS tyle_tt numeric;
CREATE TABLE IF NOT EXISTS current.dmduongdung ();
ALTER TABLE current.dmduongdung ADD COLUMN IF NOT EXISTS madd varchar(20), ADD COLUMN IF NOT EXISTS duongdung varchar(100);
CREATE TABLE IF NOT EXISTS current.dmkho ();
ALTER TABLE current.dmkho ADD COLUMN IF NOT EXISTS makho varchar(20), ADD COLUMN IF NOT EXISTS mahh varchar(20);
CREATE TABLE IF NOT EXISTS current.dmkhocp ();
ALTER TABLE current.dmkhocp ADD COLUMN IF NOT EXISTS khocp varchar(20), ADD COLUMN IF NOT EXISTS diengiai varchar(200);
CREATE TABLE IF NOT EXISTS current.pstonkho ();
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS oid serial, ADD COLUMN IF NOT EXISTS madv varchar(20), ADD COLUMN IF NOT EXISTS mahh varchar(20),
    ADD COLUMN IF NOT EXISTS giavat numeric, ADD COLUMN IF NOT EXISTS giaxuat numeric, ADD COLUMN IF NOT EXISTS giabhyt numeric, ADD COLUMN IF NOT EXISTS giakc numeric,
    ADD COLUMN IF NOT EXISTS handung varchar(20), ADD COLUMN IF NOT EXISTS solo varchar(50), ADD COLUMN IF NOT EXISTS visa varchar(50), ADD COLUMN IF NOT EXISTS thangkt varchar(2),
    ADD COLUMN IF NOT EXISTS namkt varchar(4), ADD COLUMN IF NOT EXISTS tondau numeric DEFAULT 0, ADD COLUMN IF NOT EXISTS nhap numeric DEFAULT 0, ADD COLUMN IF NOT EXISTS xuat numeric DEFAULT 0,
    ADD COLUMN IF NOT EXISTS toncuoi numeric DEFAULT 0, ADD COLUMN IF NOT EXISTS uutien varchar(1), ADD COLUMN IF NOT EXISTS xoa integer DEFAULT 0;

-- issue 7: ToaThuoc, RaToaNT, TongHopToaNTAdapter, QLSuDungThuoc
-- thang holds 'MM/yyyy' (CheckKetChuyen(strThangLV))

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
CREATE TABLE IF NOT EXISTS current.capsoct ();
ALTER TABLE current.capsoct ADD COLUMN IF NOT EXISTS thangkt varchar(2), ADD COLUMN IF NOT EXISTS namkt varchar(4), ADD COLUMN IF NOT EXISTS loaixn varchar(10),
    ADD COLUMN IF NOT EXISTS tenmay varchar(100), ADD COLUMN IF NOT EXISTS stt numeric, ADD COLUMN IF NOT EXISTS maloai varchar(10);

CREATE OR REPLACE FUNCTION current.reverse(text) RETURNS text AS 'SELECT pg_catalog.reverse($1)' LANGUAGE sql IMMUTABLE;

-- Birth and death certificate books; newborns
CREATE TABLE IF NOT EXISTS current.dmquyencs (quyen varchar(20), kyhieu varchar(20), tuso varchar(6), denso varchar(6), sohientai varchar(6), sudung integer);
CREATE TABLE IF NOT EXISTS current.dmquyentv (LIKE current.dmquyencs);
CREATE TABLE IF NOT EXISTS current.ttcon ();
ALTER TABLE current.ttcon ADD COLUMN IF NOT EXISTS mabame varchar(20), ADD COLUMN IF NOT EXISTS maba varchar(20), ADD COLUMN IF NOT EXISTS quyen varchar(20),
    ADD COLUMN IF NOT EXISTS so varchar(20), ADD COLUMN IF NOT EXISTS xoa integer DEFAULT 0;

CREATE TABLE IF NOT EXISTS current.capsoct ();
ALTER TABLE current.capsoct ADD COLUMN IF NOT EXISTS thangkt varchar(2), ADD COLUMN IF NOT EXISTS namkt varchar(4), ADD COLUMN IF NOT EXISTS loaixn varchar(10),
    ADD COLUMN IF NOT EXISTS tenmay varchar(100), ADD COLUMN IF NOT EXISTS stt numeric, ADD COLUMN IF NOT EXISTS maloai varchar(10);

-- Inpatients and department moves (drug use reports)
CREATE TABLE IF NOT EXISTS current.bnnoitru ();
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS mabn varchar(20), ADD COLUMN IF NOT EXISTS maba varchar(20), ADD COLUMN IF NOT EXISTS madv varchar(20),
    ADD COLUMN IF NOT EXISTS ravien integer, ADD COLUMN IF NOT EXISTS thangrv varchar(2), ADD COLUMN IF NOT EXISTS namrv varchar(4);
CREATE TABLE IF NOT EXISTS current.chuyenphong ();
ALTER TABLE current.chuyenphong ADD COLUMN IF NOT EXISTS maba varchar(20), ADD COLUMN IF NOT EXISTS madvc varchar(20), ADD COLUMN IF NOT EXISTS madvn varchar(20);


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
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS ngayth_khoa timestamp;

-- issue 5: KhamBenh, _KhamBenh, _HoiBenh, HoiChanBussinessLogic, DinhDuong, Nutrion_NV, PPCham
-- course of treatment, inpatients, newborns (KhamBenhAdapter: ChinhDienBien, GetQtDieuTri, UpdateXuatVien)
CREATE TABLE IF NOT EXISTS current.qtdieutri ();
ALTER TABLE current.qtdieutri
    ADD COLUMN IF NOT EXISTS mabn varchar, ADD COLUMN IF NOT EXISTS maba varchar, ADD COLUMN IF NOT EXISTS makb varchar,
    ADD COLUMN IF NOT EXISTS manv varchar, ADD COLUMN IF NOT EXISTS ngaygio timestamp, ADD COLUMN IF NOT EXISTS mach numeric,
    ADD COLUMN IF NOT EXISTS huyetap varchar, ADD COLUMN IF NOT EXISTS nhietdo numeric, ADD COLUMN IF NOT EXISTS nhiptho numeric,
    ADD COLUMN IF NOT EXISTS chieucao numeric, ADD COLUMN IF NOT EXISTS cannang numeric, ADD COLUMN IF NOT EXISTS maicd varchar,
    ADD COLUMN IF NOT EXISTS kqcdoan varchar, ADD COLUMN IF NOT EXISTS maicdp varchar, ADD COLUMN IF NOT EXISTS kqcdoanp varchar,
    ADD COLUMN IF NOT EXISTS maxt varchar, ADD COLUMN IF NOT EXISTS dienbien varchar, ADD COLUMN IF NOT EXISTS madv varchar,
    ADD COLUMN IF NOT EXISTS maphong varchar, ADD COLUMN IF NOT EXISTS sogiuong varchar, ADD COLUMN IF NOT EXISTS mahsba varchar,
    ADD COLUMN IF NOT EXISTS iddienbien varchar, ADD COLUMN IF NOT EXISTS thangkt varchar, ADD COLUMN IF NOT EXISTS namkt varchar,
    ADD COLUMN IF NOT EXISTS ma_giuong varchar, ADD COLUMN IF NOT EXISTS chamsoc varchar, ADD COLUMN IF NOT EXISTS mayhct varchar,
    ADD COLUMN IF NOT EXISTS tenyhct varchar, ADD COLUMN IF NOT EXISTS hb varchar, ADD COLUMN IF NOT EXISTS fio2 varchar,
    ADD COLUMN IF NOT EXISTS giai_doan_benh varchar;
CREATE TABLE IF NOT EXISTS current.bnnoitru ();
ALTER TABLE current.bnnoitru
    ADD COLUMN IF NOT EXISTS mabn varchar, ADD COLUMN IF NOT EXISTS maba varchar, ADD COLUMN IF NOT EXISTS makb varchar,
    ADD COLUMN IF NOT EXISTS ngayvv timestamp, ADD COLUMN IF NOT EXISTS ngayvao timestamp, ADD COLUMN IF NOT EXISTS ngaykcb timestamp,
    ADD COLUMN IF NOT EXISTS mach numeric, ADD COLUMN IF NOT EXISTS huyetap varchar, ADD COLUMN IF NOT EXISTS nhiptho numeric,
    ADD COLUMN IF NOT EXISTS nhietdo numeric, ADD COLUMN IF NOT EXISTS chieucao numeric, ADD COLUMN IF NOT EXISTS cannang numeric,
    ADD COLUMN IF NOT EXISTS maicd varchar, ADD COLUMN IF NOT EXISTS kqcdoan varchar, ADD COLUMN IF NOT EXISTS maicdp varchar,
    ADD COLUMN IF NOT EXISTS kqcdoanp varchar, ADD COLUMN IF NOT EXISTS maxt varchar, ADD COLUMN IF NOT EXISTS dienbien varchar,
    ADD COLUMN IF NOT EXISTS maphong varchar, ADD COLUMN IF NOT EXISTS sogiuong varchar, ADD COLUMN IF NOT EXISTS iddienbien varchar,
    ADD COLUMN IF NOT EXISTS manv varchar, ADD COLUMN IF NOT EXISTS mayhct varchar, ADD COLUMN IF NOT EXISTS tenyhct varchar,
    ADD COLUMN IF NOT EXISTS chamsoc varchar, ADD COLUMN IF NOT EXISTS ravien integer, ADD COLUMN IF NOT EXISTS ngayrv timestamp,
    ADD COLUMN IF NOT EXISTS lt_covid integer, ADD COLUMN IF NOT EXISTS soluu varchar, ADD COLUMN IF NOT EXISTS makq varchar,
    ADD COLUMN IF NOT EXISTS mattdt varchar, ADD COLUMN IF NOT EXISTS taibien integer, ADD COLUMN IF NOT EXISTS matb varchar,
    ADD COLUMN IF NOT EXISTS bienchung integer, ADD COLUMN IF NOT EXISTS giaiphau integer, ADD COLUMN IF NOT EXISTS magp varchar,
    ADD COLUMN IF NOT EXISTS mappdt varchar, ADD COLUMN IF NOT EXISTS ghichu varchar, ADD COLUMN IF NOT EXISTS loidan varchar,
    ADD COLUMN IF NOT EXISTS tomtat_kq varchar, ADD COLUMN IF NOT EXISTS thangrv varchar, ADD COLUMN IF NOT EXISTS namrv varchar,
    ADD COLUMN IF NOT EXISTS tuyen integer, ADD COLUMN IF NOT EXISTS tuyenxml integer, ADD COLUMN IF NOT EXISTS mabvdk varchar,
    ADD COLUMN IF NOT EXISTS mabvkb varchar, ADD COLUMN IF NOT EXISTS manoigt varchar, ADD COLUMN IF NOT EXISTS thetam integer,
    ADD COLUMN IF NOT EXISTS dtss varchar, ADD COLUMN IF NOT EXISTS tinhtrangvv varchar;
CREATE TABLE IF NOT EXISTS current.ttcon ();
ALTER TABLE current.ttcon
    ADD COLUMN IF NOT EXISTS mabnme varchar, ADD COLUMN IF NOT EXISTS mabame varchar, ADD COLUMN IF NOT EXISTS loaitt integer,
    ADD COLUMN IF NOT EXISTS maicd varchar, ADD COLUMN IF NOT EXISTS kqcdoan varchar, ADD COLUMN IF NOT EXISTS maicdp varchar,
    ADD COLUMN IF NOT EXISTS kqcdoanp varchar, ADD COLUMN IF NOT EXISTS mayhct varchar, ADD COLUMN IF NOT EXISTS tenyhct varchar,
    ADD COLUMN IF NOT EXISTS iddienbien varchar, ADD COLUMN IF NOT EXISTS manv varchar;
CREATE TABLE IF NOT EXISTS store.qtdieutri ();
ALTER TABLE store.qtdieutri
    ADD COLUMN IF NOT EXISTS mabn varchar, ADD COLUMN IF NOT EXISTS maba varchar, ADD COLUMN IF NOT EXISTS makb varchar,
    ADD COLUMN IF NOT EXISTS manv varchar, ADD COLUMN IF NOT EXISTS ngaygio timestamp, ADD COLUMN IF NOT EXISTS mach numeric,
    ADD COLUMN IF NOT EXISTS huyetap varchar, ADD COLUMN IF NOT EXISTS nhietdo numeric, ADD COLUMN IF NOT EXISTS nhiptho numeric,
    ADD COLUMN IF NOT EXISTS chieucao numeric, ADD COLUMN IF NOT EXISTS cannang numeric, ADD COLUMN IF NOT EXISTS maicd varchar,
    ADD COLUMN IF NOT EXISTS kqcdoan varchar, ADD COLUMN IF NOT EXISTS maicdp varchar, ADD COLUMN IF NOT EXISTS kqcdoanp varchar,
    ADD COLUMN IF NOT EXISTS maxt varchar, ADD COLUMN IF NOT EXISTS dienbien varchar, ADD COLUMN IF NOT EXISTS madv varchar,
    ADD COLUMN IF NOT EXISTS maphong varchar, ADD COLUMN IF NOT EXISTS sogiuong varchar, ADD COLUMN IF NOT EXISTS mahsba varchar,
    ADD COLUMN IF NOT EXISTS iddienbien varchar, ADD COLUMN IF NOT EXISTS thangkt varchar, ADD COLUMN IF NOT EXISTS namkt varchar,
    ADD COLUMN IF NOT EXISTS ma_giuong varchar, ADD COLUMN IF NOT EXISTS chamsoc varchar, ADD COLUMN IF NOT EXISTS mayhct varchar,
    ADD COLUMN IF NOT EXISTS tenyhct varchar, ADD COLUMN IF NOT EXISTS hb varchar, ADD COLUMN IF NOT EXISTS fio2 varchar,
    ADD COLUMN IF NOT EXISTS giai_doan_benh varchar;
CREATE TABLE IF NOT EXISTS store.bnnoitru ();
ALTER TABLE store.bnnoitru
    ADD COLUMN IF NOT EXISTS mabn varchar, ADD COLUMN IF NOT EXISTS maba varchar, ADD COLUMN IF NOT EXISTS makb varchar,
    ADD COLUMN IF NOT EXISTS ngayvv timestamp, ADD COLUMN IF NOT EXISTS ngayvao timestamp, ADD COLUMN IF NOT EXISTS ngaykcb timestamp,
    ADD COLUMN IF NOT EXISTS mach numeric, ADD COLUMN IF NOT EXISTS huyetap varchar, ADD COLUMN IF NOT EXISTS nhiptho numeric,
    ADD COLUMN IF NOT EXISTS nhietdo numeric, ADD COLUMN IF NOT EXISTS chieucao numeric, ADD COLUMN IF NOT EXISTS cannang numeric,
    ADD COLUMN IF NOT EXISTS maicd varchar, ADD COLUMN IF NOT EXISTS kqcdoan varchar, ADD COLUMN IF NOT EXISTS maicdp varchar,
    ADD COLUMN IF NOT EXISTS kqcdoanp varchar, ADD COLUMN IF NOT EXISTS maxt varchar, ADD COLUMN IF NOT EXISTS dienbien varchar,
    ADD COLUMN IF NOT EXISTS maphong varchar, ADD COLUMN IF NOT EXISTS sogiuong varchar, ADD COLUMN IF NOT EXISTS iddienbien varchar,
    ADD COLUMN IF NOT EXISTS manv varchar, ADD COLUMN IF NOT EXISTS mayhct varchar, ADD COLUMN IF NOT EXISTS tenyhct varchar,
    ADD COLUMN IF NOT EXISTS chamsoc varchar, ADD COLUMN IF NOT EXISTS ravien integer, ADD COLUMN IF NOT EXISTS ngayrv timestamp,
    ADD COLUMN IF NOT EXISTS lt_covid integer, ADD COLUMN IF NOT EXISTS soluu varchar, ADD COLUMN IF NOT EXISTS makq varchar,
    ADD COLUMN IF NOT EXISTS mattdt varchar, ADD COLUMN IF NOT EXISTS taibien integer, ADD COLUMN IF NOT EXISTS matb varchar,
    ADD COLUMN IF NOT EXISTS bienchung integer, ADD COLUMN IF NOT EXISTS giaiphau integer, ADD COLUMN IF NOT EXISTS magp varchar,
    ADD COLUMN IF NOT EXISTS mappdt varchar, ADD COLUMN IF NOT EXISTS ghichu varchar, ADD COLUMN IF NOT EXISTS loidan varchar,
    ADD COLUMN IF NOT EXISTS tomtat_kq varchar, ADD COLUMN IF NOT EXISTS thangrv varchar, ADD COLUMN IF NOT EXISTS namrv varchar,
    ADD COLUMN IF NOT EXISTS tuyen integer, ADD COLUMN IF NOT EXISTS tuyenxml integer, ADD COLUMN IF NOT EXISTS mabvdk varchar,
    ADD COLUMN IF NOT EXISTS mabvkb varchar, ADD COLUMN IF NOT EXISTS manoigt varchar, ADD COLUMN IF NOT EXISTS thetam integer,
    ADD COLUMN IF NOT EXISTS dtss varchar, ADD COLUMN IF NOT EXISTS tinhtrangvv varchar;
CREATE TABLE IF NOT EXISTS store.ttcon ();
ALTER TABLE store.ttcon
    ADD COLUMN IF NOT EXISTS mabnme varchar, ADD COLUMN IF NOT EXISTS mabame varchar, ADD COLUMN IF NOT EXISTS loaitt integer,
    ADD COLUMN IF NOT EXISTS maicd varchar, ADD COLUMN IF NOT EXISTS kqcdoan varchar, ADD COLUMN IF NOT EXISTS maicdp varchar,
    ADD COLUMN IF NOT EXISTS kqcdoanp varchar, ADD COLUMN IF NOT EXISTS mayhct varchar, ADD COLUMN IF NOT EXISTS tenyhct varchar,
    ADD COLUMN IF NOT EXISTS iddienbien varchar, ADD COLUMN IF NOT EXISTS manv varchar;
ALTER TABLE current.dmbenhnhan
    ADD COLUMN IF NOT EXISTS nhom_mau varchar;
CREATE TABLE IF NOT EXISTS current.dmnhanvien ();
ALTER TABLE current.dmnhanvien
    ADD COLUMN IF NOT EXISTS manv varchar, ADD COLUMN IF NOT EXISTS holot varchar, ADD COLUMN IF NOT EXISTS ten varchar,
    ADD COLUMN IF NOT EXISTS madv varchar, ADD COLUMN IF NOT EXISTS trangthai varchar, ADD COLUMN IF NOT EXISTS taikhoan varchar;
CREATE TABLE IF NOT EXISTS current.dmdonvi ();
ALTER TABLE current.dmdonvi
    ADD COLUMN IF NOT EXISTS madv varchar, ADD COLUMN IF NOT EXISTS tendv varchar, ADD COLUMN IF NOT EXISTS dieutri varchar,
    ADD COLUMN IF NOT EXISTS loaidv integer, ADD COLUMN IF NOT EXISTS khoaduoc integer;
CREATE TABLE IF NOT EXISTS current.dmxutri ();
ALTER TABLE current.dmxutri
    ADD COLUMN IF NOT EXISTS maxt varchar, ADD COLUMN IF NOT EXISTS tenxt varchar;
CREATE TABLE IF NOT EXISTS current.dmicd ();
ALTER TABLE current.dmicd
    ADD COLUMN IF NOT EXISTS maicd varchar, ADD COLUMN IF NOT EXISTS capchuyenmon varchar;
CREATE TABLE IF NOT EXISTS current.psdangky ();
ALTER TABLE current.psdangky
    ADD COLUMN IF NOT EXISTS mabn varchar, ADD COLUMN IF NOT EXISTS maba varchar, ADD COLUMN IF NOT EXISTS makb varchar,
    ADD COLUMN IF NOT EXISTS ngayrv timestamp, ADD COLUMN IF NOT EXISTS ravien integer, ADD COLUMN IF NOT EXISTS trangthaichuyentuyen integer,
    ADD COLUMN IF NOT EXISTS giayxacnhancutru integer;
-- services and their orders (KhamBenh checks before discharge, DinhDuong, PPCham)
CREATE TABLE IF NOT EXISTS current.dmcls ();
ALTER TABLE current.dmcls
    ADD COLUMN IF NOT EXISTS macls varchar, ADD COLUMN IF NOT EXISTS macha varchar, ADD COLUMN IF NOT EXISTS tencls varchar,
    ADD COLUMN IF NOT EXISTS dvt varchar, ADD COLUMN IF NOT EXISTS bhyt numeric, ADD COLUMN IF NOT EXISTS giabh numeric,
    ADD COLUMN IF NOT EXISTS giadan numeric, ADD COLUMN IF NOT EXISTS giadv numeric, ADD COLUMN IF NOT EXISTS giausd numeric,
    ADD COLUMN IF NOT EXISTS stt numeric, ADD COLUMN IF NOT EXISTS mau varchar, ADD COLUMN IF NOT EXISTS mabl varchar, ADD COLUMN IF NOT EXISTS maloai varchar,
    ADD COLUMN IF NOT EXISTS kho varchar, ADD COLUMN IF NOT EXISTS trisobt varchar, ADD COLUMN IF NOT EXISTS ketqua varchar,
    ADD COLUMN IF NOT EXISTS min varchar, ADD COLUMN IF NOT EXISTS max varchar, ADD COLUMN IF NOT EXISTS gioitinh numeric,
    ADD COLUMN IF NOT EXISTS laybo numeric, ADD COLUMN IF NOT EXISTS sttxn numeric, ADD COLUMN IF NOT EXISTS ktcao numeric,
    ADD COLUMN IF NOT EXISTS slmau numeric, ADD COLUMN IF NOT EXISTS giavon numeric, ADD COLUMN IF NOT EXISTS sudung numeric,
    ADD COLUMN IF NOT EXISTS ldanh numeric, ADD COLUMN IF NOT EXISTS pttraituyen numeric, ADD COLUMN IF NOT EXISTS type varchar,
    ADD COLUMN IF NOT EXISTS mienphi numeric, ADD COLUMN IF NOT EXISTS macls2 varchar, ADD COLUMN IF NOT EXISTS dongy numeric,
    ADD COLUMN IF NOT EXISTS maloaipt varchar, ADD COLUMN IF NOT EXISTS chiphint numeric, ADD COLUMN IF NOT EXISTS thuchien numeric,
    ADD COLUMN IF NOT EXISTS guinoikhac numeric;
CREATE TABLE IF NOT EXISTS current.chidinhcls ();
ALTER TABLE current.chidinhcls
    ADD COLUMN IF NOT EXISTS mabn varchar, ADD COLUMN IF NOT EXISTS maba varchar, ADD COLUMN IF NOT EXISTS makb varchar,
    ADD COLUMN IF NOT EXISTS macls varchar, ADD COLUMN IF NOT EXISTS idchidinh varchar, ADD COLUMN IF NOT EXISTS madv varchar,
    ADD COLUMN IF NOT EXISTS madt varchar, ADD COLUMN IF NOT EXISTS noitru numeric, ADD COLUMN IF NOT EXISTS xoa numeric,
    ADD COLUMN IF NOT EXISTS dath numeric, ADD COLUMN IF NOT EXISTS dalappttt numeric, ADD COLUMN IF NOT EXISTS ngaycd timestamp,
    ADD COLUMN IF NOT EXISTS ngaykcb timestamp, ADD COLUMN IF NOT EXISTS ngaykq timestamp, ADD COLUMN IF NOT EXISTS ngayxoa timestamp,
    ADD COLUMN IF NOT EXISTS soluong numeric, ADD COLUMN IF NOT EXISTS dongia numeric, ADD COLUMN IF NOT EXISTS giabh numeric,
    ADD COLUMN IF NOT EXISTS thanhtien numeric, ADD COLUMN IF NOT EXISTS thangkt varchar, ADD COLUMN IF NOT EXISTS namkt varchar,
    ADD COLUMN IF NOT EXISTS soth varchar, ADD COLUMN IF NOT EXISTS ppcham varchar;
-- nutrition menu (DinhDuong) and staff meal orders (Nutrion_NV)
CREATE TABLE IF NOT EXISTS current.dmnutrition ();
ALTER TABLE current.dmnutrition
    ADD COLUMN IF NOT EXISTS macls varchar, ADD COLUMN IF NOT EXISTS macha varchar, ADD COLUMN IF NOT EXISTS tencls varchar,
    ADD COLUMN IF NOT EXISTS dvt varchar, ADD COLUMN IF NOT EXISTS bhyt numeric, ADD COLUMN IF NOT EXISTS giabh numeric,
    ADD COLUMN IF NOT EXISTS giadan numeric, ADD COLUMN IF NOT EXISTS giadv numeric, ADD COLUMN IF NOT EXISTS giausd numeric,
    ADD COLUMN IF NOT EXISTS stt numeric, ADD COLUMN IF NOT EXISTS mau varchar, ADD COLUMN IF NOT EXISTS mabl varchar, ADD COLUMN IF NOT EXISTS maloai varchar,
    ADD COLUMN IF NOT EXISTS kho varchar, ADD COLUMN IF NOT EXISTS trisobt varchar, ADD COLUMN IF NOT EXISTS ketqua varchar,
    ADD COLUMN IF NOT EXISTS min varchar, ADD COLUMN IF NOT EXISTS max varchar, ADD COLUMN IF NOT EXISTS gioitinh numeric,
    ADD COLUMN IF NOT EXISTS laybo numeric, ADD COLUMN IF NOT EXISTS sttxn numeric, ADD COLUMN IF NOT EXISTS ktcao numeric,
    ADD COLUMN IF NOT EXISTS slmau numeric, ADD COLUMN IF NOT EXISTS giavon numeric, ADD COLUMN IF NOT EXISTS sudung numeric,
    ADD COLUMN IF NOT EXISTS ldanh numeric, ADD COLUMN IF NOT EXISTS pttraituyen numeric, ADD COLUMN IF NOT EXISTS type varchar,
    ADD COLUMN IF NOT EXISTS mienphi numeric, ADD COLUMN IF NOT EXISTS macls2 varchar, ADD COLUMN IF NOT EXISTS dongy numeric,
    ADD COLUMN IF NOT EXISTS maloaipt varchar;
CREATE TABLE IF NOT EXISTS current.chidinhnutrition (id varchar, manv varchar, thangkt varchar, namkt varchar, ngaycd timestamp, macls varchar, madv varchar,
    giabh numeric, giadan numeric, giadv numeric, thanhtien numeric, soluong numeric, xoa integer DEFAULT 0, ngayxoa timestamp, dath integer, soth varchar, ngayth timestamp);
-- specialty examination sheets (_KhamBenhAdapter)
CREATE TABLE IF NOT EXISTS current.kbphukhoa ();
ALTER TABLE current.kbphukhoa
    ADD COLUMN IF NOT EXISTS mabn varchar, ADD COLUMN IF NOT EXISTS makb varchar, ADD COLUMN IF NOT EXISTS maba varchar,
    ADD COLUMN IF NOT EXISTS dhthuphat varchar, ADD COLUMN IF NOT EXISTS moilon varchar, ADD COLUMN IF NOT EXISTS moibe varchar,
    ADD COLUMN IF NOT EXISTS amvat varchar, ADD COLUMN IF NOT EXISTS amho varchar, ADD COLUMN IF NOT EXISTS mangtrinh varchar,
    ADD COLUMN IF NOT EXISTS tangsm varchar, ADD COLUMN IF NOT EXISTS amdao varchar, ADD COLUMN IF NOT EXISTS cotc varchar,
    ADD COLUMN IF NOT EXISTS thantc varchar, ADD COLUMN IF NOT EXISTS phanphu varchar, ADD COLUMN IF NOT EXISTS cactc varchar,
    ADD COLUMN IF NOT EXISTS manv varchar, ADD COLUMN IF NOT EXISTS ngayba date, ADD COLUMN IF NOT EXISTS mahsba varchar;
CREATE TABLE IF NOT EXISTS current.kbtongquat ();
ALTER TABLE current.kbtongquat
    ADD COLUMN IF NOT EXISTS mabn varchar, ADD COLUMN IF NOT EXISTS maba varchar, ADD COLUMN IF NOT EXISTS makb varchar,
    ADD COLUMN IF NOT EXISTS manv varchar, ADD COLUMN IF NOT EXISTS toanthan varchar, ADD COLUMN IF NOT EXISTS tuanhoan varchar,
    ADD COLUMN IF NOT EXISTS hohap varchar, ADD COLUMN IF NOT EXISTS tietnieu varchar, ADD COLUMN IF NOT EXISTS bophan varchar,
    ADD COLUMN IF NOT EXISTS canls varchar;
-- history taking (_HoiBenhAdapter)
CREATE TABLE IF NOT EXISTS current.hbtsbenh ();
ALTER TABLE current.hbtsbenh
    ADD COLUMN IF NOT EXISTS mabn varchar, ADD COLUMN IF NOT EXISTS makb varchar, ADD COLUMN IF NOT EXISTS maba varchar,
    ADD COLUMN IF NOT EXISTS lydovv varchar, ADD COLUMN IF NOT EXISTS ngaybenh numeric, ADD COLUMN IF NOT EXISTS qtbenhly varchar,
    ADD COLUMN IF NOT EXISTS tsbanthan varchar, ADD COLUMN IF NOT EXISTS dddiung numeric, ADD COLUMN IF NOT EXISTS ddmatuy numeric,
    ADD COLUMN IF NOT EXISTS ddruoubia numeric, ADD COLUMN IF NOT EXISTS ddthuocla numeric, ADD COLUMN IF NOT EXISTS ddthuoclao numeric,
    ADD COLUMN IF NOT EXISTS ddkhac numeric, ADD COLUMN IF NOT EXISTS tsgiadinh varchar, ADD COLUMN IF NOT EXISTS manv varchar,
    ADD COLUMN IF NOT EXISTS ngayba date, ADD COLUMN IF NOT EXISTS mahsba varchar, ADD COLUMN IF NOT EXISTS luuhanh varchar,
    ADD COLUMN IF NOT EXISTS noict varchar, ADD COLUMN IF NOT EXISTS thoigian date, ADD COLUMN IF NOT EXISTS moisinh varchar,
    ADD COLUMN IF NOT EXISTS ghichu varchar, ADD COLUMN IF NOT EXISTS thangkt varchar, ADD COLUMN IF NOT EXISTS namkt varchar;
-- consultations (HoiChanAdapter)
CREATE TABLE IF NOT EXISTS current.hoichan ();
ALTER TABLE current.hoichan
    ADD COLUMN IF NOT EXISTS id varchar, ADD COLUMN IF NOT EXISTS mabn varchar, ADD COLUMN IF NOT EXISTS maba varchar, ADD COLUMN IF NOT EXISTS makb varchar,
    ADD COLUMN IF NOT EXISTS ngay timestamp, ADD COLUMN IF NOT EXISTS buong varchar, ADD COLUMN IF NOT EXISTS giuong varchar,
    ADD COLUMN IF NOT EXISTS mact varchar, ADD COLUMN IF NOT EXISTS matk varchar, ADD COLUMN IF NOT EXISTS dienbien varchar,
    ADD COLUMN IF NOT EXISTS ketluan varchar, ADD COLUMN IF NOT EXISTS huongdt varchar, ADD COLUMN IF NOT EXISTS ghichu varchar,
    ADD COLUMN IF NOT EXISTS thangkt varchar, ADD COLUMN IF NOT EXISTS namkt varchar, ADD COLUMN IF NOT EXISTS noitru integer,
    ADD COLUMN IF NOT EXISTS madv varchar, ADD COLUMN IF NOT EXISTS taikhoan varchar, ADD COLUMN IF NOT EXISTS tenmay varchar,
    ADD COLUMN IF NOT EXISTS maicd varchar, ADD COLUMN IF NOT EXISTS kqcdoan varchar, ADD COLUMN IF NOT EXISTS maicdp varchar,
    ADD COLUMN IF NOT EXISTS kqcdoanp varchar, ADD COLUMN IF NOT EXISTS hoptai varchar, ADD COLUMN IF NOT EXISTS ychoichan varchar,
    ADD COLUMN IF NOT EXISTS tiensu varchar, ADD COLUMN IF NOT EXISTS tinhtrang varchar, ADD COLUMN IF NOT EXISTS chandoantd varchar,
    ADD COLUMN IF NOT EXISTS nguyennhan varchar, ADD COLUMN IF NOT EXISTS chamsoc varchar, ADD COLUMN IF NOT EXISTS mabs varchar,
    ADD COLUMN IF NOT EXISTS tdhoichan varchar, ADD COLUMN IF NOT EXISTS huongdt2 varchar, ADD COLUMN IF NOT EXISTS loaihc integer,
    ADD COLUMN IF NOT EXISTS xoa integer, ADD COLUMN IF NOT EXISTS para varchar, ADD COLUMN IF NOT EXISTS dusanh date, ADD COLUMN IF NOT EXISTS sanphu varchar,
    ADD COLUMN IF NOT EXISTS huyetap varchar, ADD COLUMN IF NOT EXISTS mach integer, ADD COLUMN IF NOT EXISTS nhietdo numeric,
    ADD COLUMN IF NOT EXISTS nhiptho numeric, ADD COLUMN IF NOT EXISTS vongbung numeric, ADD COLUMN IF NOT EXISTS becaotc numeric,
    ADD COLUMN IF NOT EXISTS timthai numeric, ADD COLUMN IF NOT EXISTS cotucung numeric, ADD COLUMN IF NOT EXISTS cotucungtxt varchar,
    ADD COLUMN IF NOT EXISTS kinhchot date, ADD COLUMN IF NOT EXISTS tim varchar, ADD COLUMN IF NOT EXISTS phoi varchar, ADD COLUMN IF NOT EXISTS bung varchar,
    ADD COLUMN IF NOT EXISTS niem varchar, ADD COLUMN IF NOT EXISTS amdao varchar, ADD COLUMN IF NOT EXISTS thantucung varchar,
    ADD COLUMN IF NOT EXISTS phanphutrai varchar, ADD COLUMN IF NOT EXISTS phanphuphai varchar, ADD COLUMN IF NOT EXISTS tuicung varchar,
    ADD COLUMN IF NOT EXISTS sieuam varchar, ADD COLUMN IF NOT EXISTS clskhac varchar;

-- issue 4: ThongTinBenhNhan, BenhNhan, ChinhThongTin, HSBA, BL2163, BLCapSoCT, _InBenhAn, TomTatBA, _TongKetBenhAn
ALTER TABLE current.dmbenhnhan ADD COLUMN IF NOT EXISTS hinh bytea, ADD COLUMN IF NOT EXISTS bhxh varchar,
    ADD COLUMN IF NOT EXISTS ngaysinh date, ADD COLUMN IF NOT EXISTS gioitinh integer, ADD COLUMN IF NOT EXISTS diachi varchar,
    ADD COLUMN IF NOT EXISTS diachinoict varchar, ADD COLUMN IF NOT EXISTS dienthoai varchar, ADD COLUMN IF NOT EXISTS cmnd varchar,
    ADD COLUMN IF NOT EXISTS ngaycap date, ADD COLUMN IF NOT EXISTS noicap varchar, ADD COLUMN IF NOT EXISTS iddinhdanh varchar,
    ADD COLUMN IF NOT EXISTS giayks varchar, ADD COLUMN IF NOT EXISTS maqg varchar, ADD COLUMN IF NOT EXISTS madt varchar,
    ADD COLUMN IF NOT EXISTS matg varchar, ADD COLUMN IF NOT EXISTS manghe varchar, ADD COLUMN IF NOT EXISTS macv varchar,
    ADD COLUMN IF NOT EXISTS noict varchar, ADD COLUMN IF NOT EXISTS ngoaikieu varchar, ADD COLUMN IF NOT EXISTS vienchuc integer,
    ADD COLUMN IF NOT EXISTS thanhthi integer, ADD COLUMN IF NOT EXISTS maxa varchar, ADD COLUMN IF NOT EXISTS madtuong varchar;

CREATE TABLE IF NOT EXISTS current.bnnoitru ();
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS mabn varchar, ADD COLUMN IF NOT EXISTS maba varchar,
    ADD COLUMN IF NOT EXISTS makb varchar, ADD COLUMN IF NOT EXISTS ngayvv timestamp, ADD COLUMN IF NOT EXISTS ngayrv timestamp,
    ADD COLUMN IF NOT EXISTS madv varchar, ADD COLUMN IF NOT EXISTS madvvv varchar, ADD COLUMN IF NOT EXISTS manv varchar,
    ADD COLUMN IF NOT EXISTS manoigt varchar, ADD COLUMN IF NOT EXISTS noigt varchar, ADD COLUMN IF NOT EXISTS cdoantd varchar,
    ADD COLUMN IF NOT EXISTS madt varchar, ADD COLUMN IF NOT EXISTS mathe varchar, ADD COLUMN IF NOT EXISTS ngaybd date,
    ADD COLUMN IF NOT EXISTS ngaykt date, ADD COLUMN IF NOT EXISTS mabvkb varchar, ADD COLUMN IF NOT EXISTS mabvdk varchar,
    ADD COLUMN IF NOT EXISTS manoicap varchar, ADD COLUMN IF NOT EXISTS macc varchar, ADD COLUMN IF NOT EXISTS themoi integer,
    ADD COLUMN IF NOT EXISTS tuyen integer, ADD COLUMN IF NOT EXISTS ptthu numeric, ADD COLUMN IF NOT EXISTS hangbv integer,
    ADD COLUMN IF NOT EXISTS loaigoi integer, ADD COLUMN IF NOT EXISTS bangay integer, ADD COLUMN IF NOT EXISTS namsinh integer,
    ADD COLUMN IF NOT EXISTS ghichu varchar, ADD COLUMN IF NOT EXISTS tinhtrangvv varchar, ADD COLUMN IF NOT EXISTS dtss varchar,
    ADD COLUMN IF NOT EXISTS ngaymienct date, ADD COLUMN IF NOT EXISTS ngaymienct_ketthuc date, ADD COLUMN IF NOT EXISTS ngay5nam date,
    ADD COLUMN IF NOT EXISTS xoa integer DEFAULT 0, ADD COLUMN IF NOT EXISTS namvien integer DEFAULT 1,
    ADD COLUMN IF NOT EXISTS ravien integer DEFAULT 0, ADD COLUMN IF NOT EXISTS makq varchar, ADD COLUMN IF NOT EXISTS maicd varchar,
    ADD COLUMN IF NOT EXISTS kqcdoan varchar, ADD COLUMN IF NOT EXISTS maicdp varchar, ADD COLUMN IF NOT EXISTS kqcdoanp varchar,
    ADD COLUMN IF NOT EXISTS buong varchar, ADD COLUMN IF NOT EXISTS sogiuong varchar, ADD COLUMN IF NOT EXISTS thangrv varchar,
    ADD COLUMN IF NOT EXISTS namrv varchar, ADD COLUMN IF NOT EXISTS huyetap varchar, ADD COLUMN IF NOT EXISTS mach numeric,
    ADD COLUMN IF NOT EXISTS nhiptho numeric, ADD COLUMN IF NOT EXISTS chieucao numeric, ADD COLUMN IF NOT EXISTS cannang numeric,
    ADD COLUMN IF NOT EXISTS nhietdo numeric;

CREATE TABLE IF NOT EXISTS current.psdangky ();
ALTER TABLE current.psdangky ADD COLUMN IF NOT EXISTS mabn varchar, ADD COLUMN IF NOT EXISTS maba varchar,
    ADD COLUMN IF NOT EXISTS makb varchar, ADD COLUMN IF NOT EXISTS ngaydk timestamp, ADD COLUMN IF NOT EXISTS tuoi integer,
    ADD COLUMN IF NOT EXISTS dvttuoi integer, ADD COLUMN IF NOT EXISTS madt varchar, ADD COLUMN IF NOT EXISTS mathe varchar,
    ADD COLUMN IF NOT EXISTS ngaybd date, ADD COLUMN IF NOT EXISTS ngaykt date, ADD COLUMN IF NOT EXISTS mabvdk varchar,
    ADD COLUMN IF NOT EXISTS loaiqh varchar, ADD COLUMN IF NOT EXISTS hotenqh varchar, ADD COLUMN IF NOT EXISTS diachiqh varchar,
    ADD COLUMN IF NOT EXISTS dienthoaiqh varchar, ADD COLUMN IF NOT EXISTS namsinhqh date, ADD COLUMN IF NOT EXISTS tuoiqh integer,
    ADD COLUMN IF NOT EXISTS cmndqh varchar, ADD COLUMN IF NOT EXISTS giayxacnhan varchar, ADD COLUMN IF NOT EXISTS giaychungsinh varchar,
    ADD COLUMN IF NOT EXISTS trangthaichuyentuyen integer, ADD COLUMN IF NOT EXISTS ttkham integer, ADD COLUMN IF NOT EXISTS huyetap varchar,
    ADD COLUMN IF NOT EXISTS mach numeric, ADD COLUMN IF NOT EXISTS nhiptho numeric, ADD COLUMN IF NOT EXISTS chieucao numeric,
    ADD COLUMN IF NOT EXISTS cannang numeric, ADD COLUMN IF NOT EXISTS nhietdo numeric, ADD COLUMN IF NOT EXISTS xoa integer DEFAULT 0;

CREATE TABLE IF NOT EXISTS current.dmquocgia ();
ALTER TABLE current.dmquocgia ADD COLUMN IF NOT EXISTS maqg varchar, ADD COLUMN IF NOT EXISTS tenqg varchar;
CREATE TABLE IF NOT EXISTS current.dmdantoc ();
ALTER TABLE current.dmdantoc ADD COLUMN IF NOT EXISTS madt varchar, ADD COLUMN IF NOT EXISTS tendt varchar;
CREATE TABLE IF NOT EXISTS current.dmtongiao ();
ALTER TABLE current.dmtongiao ADD COLUMN IF NOT EXISTS matg varchar, ADD COLUMN IF NOT EXISTS tentg varchar;
CREATE TABLE IF NOT EXISTS current.dmnghe ();
ALTER TABLE current.dmnghe ADD COLUMN IF NOT EXISTS manghe varchar, ADD COLUMN IF NOT EXISTS tennghe varchar;
CREATE TABLE IF NOT EXISTS current.dmchucvu ();
ALTER TABLE current.dmchucvu ADD COLUMN IF NOT EXISTS macv varchar, ADD COLUMN IF NOT EXISTS tencv varchar;
CREATE TABLE IF NOT EXISTS current.dmdoituong ();
ALTER TABLE current.dmdoituong ADD COLUMN IF NOT EXISTS madt varchar, ADD COLUMN IF NOT EXISTS tendt varchar,
    ADD COLUMN IF NOT EXISTS bhyt integer, ADD COLUMN IF NOT EXISTS cothe integer;
CREATE TABLE IF NOT EXISTS current.dmbenhvien ();
ALTER TABLE current.dmbenhvien ADD COLUMN IF NOT EXISTS mabv varchar, ADD COLUMN IF NOT EXISTS tenbv varchar;
CREATE TABLE IF NOT EXISTS current.dmgioitinh ();
ALTER TABLE current.dmgioitinh ADD COLUMN IF NOT EXISTS id integer, ADD COLUMN IF NOT EXISTS gioitinh varchar;
CREATE TABLE IF NOT EXISTS current.dmxa ();
ALTER TABLE current.dmxa ADD COLUMN IF NOT EXISTS maxa varchar, ADD COLUMN IF NOT EXISTS tenxa varchar,
    ADD COLUMN IF NOT EXISTS mahuyen varchar, ADD COLUMN IF NOT EXISTS viettat varchar;
CREATE TABLE IF NOT EXISTS current.dmhuyen ();
ALTER TABLE current.dmhuyen ADD COLUMN IF NOT EXISTS mahuyen varchar, ADD COLUMN IF NOT EXISTS tenhuyen varchar,
    ADD COLUMN IF NOT EXISTS matinh varchar;
CREATE TABLE IF NOT EXISTS current.dmtinh ();
ALTER TABLE current.dmtinh ADD COLUMN IF NOT EXISTS matinh varchar, ADD COLUMN IF NOT EXISTS tentinh varchar;
CREATE TABLE IF NOT EXISTS current.dmdonvi ();
ALTER TABLE current.dmdonvi ADD COLUMN IF NOT EXISTS madv varchar, ADD COLUMN IF NOT EXISTS tendv varchar;
CREATE TABLE IF NOT EXISTS current.dmnhanvien ();
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS manv varchar, ADD COLUMN IF NOT EXISTS holot varchar,
    ADD COLUMN IF NOT EXISTS ten varchar, ADD COLUMN IF NOT EXISTS taikhoan varchar, ADD COLUMN IF NOT EXISTS matkhau varchar,
    ADD COLUMN IF NOT EXISTS trangthai varchar, ADD COLUMN IF NOT EXISTS duockham varchar;
CREATE TABLE IF NOT EXISTS current.dmketqua ();
ALTER TABLE current.dmketqua ADD COLUMN IF NOT EXISTS makq varchar, ADD COLUMN IF NOT EXISTS tenkq varchar, ADD COLUMN IF NOT EXISTS cong integer;
CREATE TABLE IF NOT EXISTS current.dmxutri ();
ALTER TABLE current.dmxutri ADD COLUMN IF NOT EXISTS maxt varchar, ADD COLUMN IF NOT EXISTS tenxt varchar, ADD COLUMN IF NOT EXISTS cong integer;
CREATE TABLE IF NOT EXISTS current.dmcls ();
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS macls varchar, ADD COLUMN IF NOT EXISTS tencls varchar;
CREATE TABLE IF NOT EXISTS current.dmcachdt ();
ALTER TABLE current.dmcachdt ADD COLUMN IF NOT EXISTS cachdt numeric, ADD COLUMN IF NOT EXISTS diengiai varchar;
CREATE TABLE IF NOT EXISTS current.dmdapung ();
ALTER TABLE current.dmdapung ADD COLUMN IF NOT EXISTS dapung numeric, ADD COLUMN IF NOT EXISTS diengiai varchar;

-- insurance cards and their corrections
CREATE TABLE IF NOT EXISTS current.dmthebhyt ();
ALTER TABLE current.dmthebhyt ADD COLUMN IF NOT EXISTS mabn varchar, ADD COLUMN IF NOT EXISTS mathe varchar,
    ADD COLUMN IF NOT EXISTS ngaybd date, ADD COLUMN IF NOT EXISTS ngaykt date, ADD COLUMN IF NOT EXISTS mabvdk varchar,
    ADD COLUMN IF NOT EXISTS mabvkb varchar, ADD COLUMN IF NOT EXISTS manoicap varchar, ADD COLUMN IF NOT EXISTS macc varchar,
    ADD COLUMN IF NOT EXISTS themoi integer;
CREATE TABLE IF NOT EXISTS current.dmchucai ();
ALTER TABLE current.dmchucai ADD COLUMN IF NOT EXISTS macc varchar, ADD COLUMN IF NOT EXISTS maql varchar,
    ADD COLUMN IF NOT EXISTS moi integer, ADD COLUMN IF NOT EXISTS ptthu numeric, ADD COLUMN IF NOT EXISTS ptngansach numeric,
    ADD COLUMN IF NOT EXISTS vanchuyen integer;
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS vanchuyen integer, ADD COLUMN IF NOT EXISTS nkho integer,
    ADD COLUMN IF NOT EXISTS tienthu_ktc numeric, ADD COLUMN IF NOT EXISTS tienhotro numeric, ADD COLUMN IF NOT EXISTS mahongheo varchar,
    ADD COLUMN IF NOT EXISTS ptngansach numeric, ADD COLUMN IF NOT EXISTS mienchitra numeric, ADD COLUMN IF NOT EXISTS thetam integer,
    ADD COLUMN IF NOT EXISTS tuyenxml integer, ADD COLUMN IF NOT EXISTS sdnguonkhac integer;
ALTER TABLE current.psdangky ADD COLUMN IF NOT EXISTS luongtt numeric;
CREATE TABLE IF NOT EXISTS current.chinhdoituong ();
ALTER TABLE current.chinhdoituong ADD COLUMN IF NOT EXISTS mabn varchar, ADD COLUMN IF NOT EXISTS makb varchar,
    ADD COLUMN IF NOT EXISTS maba varchar, ADD COLUMN IF NOT EXISTS madt_bd varchar, ADD COLUMN IF NOT EXISTS mathe_bd varchar,
    ADD COLUMN IF NOT EXISTS ngaybd_bd date, ADD COLUMN IF NOT EXISTS ngaykt_bd date, ADD COLUMN IF NOT EXISTS mabvdk_bd varchar,
    ADD COLUMN IF NOT EXISTS madt varchar, ADD COLUMN IF NOT EXISTS mathe varchar, ADD COLUMN IF NOT EXISTS ngaybd date,
    ADD COLUMN IF NOT EXISTS ngaykt date, ADD COLUMN IF NOT EXISTS mabvdk varchar, ADD COLUMN IF NOT EXISTS ngaychinh timestamp,
    ADD COLUMN IF NOT EXISTS taikhoan varchar, ADD COLUMN IF NOT EXISTS tenmay varchar, ADD COLUMN IF NOT EXISTS lydo varchar,
    ADD COLUMN IF NOT EXISTS madv varchar, ADD COLUMN IF NOT EXISTS thangkt varchar, ADD COLUMN IF NOT EXISTS namkt varchar,
    ADD COLUMN IF NOT EXISTS noitru numeric;

-- course of treatment, transfers, orders
CREATE TABLE IF NOT EXISTS current.qtdieutri ();
ALTER TABLE current.qtdieutri ADD COLUMN IF NOT EXISTS mabn varchar, ADD COLUMN IF NOT EXISTS maba varchar,
    ADD COLUMN IF NOT EXISTS makb varchar, ADD COLUMN IF NOT EXISTS iddienbien varchar, ADD COLUMN IF NOT EXISTS ngaygio timestamp,
    ADD COLUMN IF NOT EXISTS manv varchar, ADD COLUMN IF NOT EXISTS madv varchar, ADD COLUMN IF NOT EXISTS maicd varchar,
    ADD COLUMN IF NOT EXISTS kqcdoan varchar;
CREATE TABLE IF NOT EXISTS current.chuyenvien ();
ALTER TABLE current.chuyenvien ADD COLUMN IF NOT EXISTS mabn varchar, ADD COLUMN IF NOT EXISTS maba varchar,
    ADD COLUMN IF NOT EXISTS makb varchar, ADD COLUMN IF NOT EXISTS mabv varchar, ADD COLUMN IF NOT EXISTS noigioithieu numeric;
CREATE TABLE IF NOT EXISTS current.chuyenphong ();
ALTER TABLE current.chuyenphong ADD COLUMN IF NOT EXISTS mabn varchar, ADD COLUMN IF NOT EXISTS maba varchar,
    ADD COLUMN IF NOT EXISTS makb varchar, ADD COLUMN IF NOT EXISTS ngaychuyen date, ADD COLUMN IF NOT EXISTS madvc varchar,
    ADD COLUMN IF NOT EXISTS madvn varchar, ADD COLUMN IF NOT EXISTS mapn varchar;
CREATE TABLE IF NOT EXISTS current.chidinhcls ();
ALTER TABLE current.chidinhcls ADD COLUMN IF NOT EXISTS mabn varchar, ADD COLUMN IF NOT EXISTS maba varchar,
    ADD COLUMN IF NOT EXISTS macls varchar, ADD COLUMN IF NOT EXISTS iddienbien varchar, ADD COLUMN IF NOT EXISTS ngaykcb timestamp,
    ADD COLUMN IF NOT EXISTS noitru integer, ADD COLUMN IF NOT EXISTS xoa integer DEFAULT 0;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS iddienbien varchar, ADD COLUMN IF NOT EXISTS noitru integer;
CREATE TABLE IF NOT EXISTS current.khambenh ();
ALTER TABLE current.khambenh ADD COLUMN IF NOT EXISTS mabn varchar, ADD COLUMN IF NOT EXISTS makb varchar,
    ADD COLUMN IF NOT EXISTS maba varchar, ADD COLUMN IF NOT EXISTS ngaykcb timestamp, ADD COLUMN IF NOT EXISTS manv varchar,
    ADD COLUMN IF NOT EXISTS maicd varchar, ADD COLUMN IF NOT EXISTS kqcdoan varchar, ADD COLUMN IF NOT EXISTS maicdp varchar,
    ADD COLUMN IF NOT EXISTS kqcdoanp varchar, ADD COLUMN IF NOT EXISTS maxt varchar, ADD COLUMN IF NOT EXISTS thangkt varchar,
    ADD COLUMN IF NOT EXISTS namkt varchar;
CREATE TABLE IF NOT EXISTS current.phongmo ();
ALTER TABLE current.phongmo ADD COLUMN IF NOT EXISTS mabn varchar, ADD COLUMN IF NOT EXISTS maba varchar,
    ADD COLUMN IF NOT EXISTS makb varchar, ADD COLUMN IF NOT EXISTS hoten varchar, ADD COLUMN IF NOT EXISTS namsinh integer,
    ADD COLUMN IF NOT EXISTS gioitinh integer, ADD COLUMN IF NOT EXISTS tinhtrang integer, ADD COLUMN IF NOT EXISTS ngaymo timestamp;

-- document numbering (AdapterCapSoCT)
CREATE TABLE IF NOT EXISTS current.capsoct ();
ALTER TABLE current.capsoct ADD COLUMN IF NOT EXISTS thangkt varchar, ADD COLUMN IF NOT EXISTS namkt varchar,
    ADD COLUMN IF NOT EXISTS loaixn varchar, ADD COLUMN IF NOT EXISTS tenmay varchar, ADD COLUMN IF NOT EXISTS stt numeric,
    ADD COLUMN IF NOT EXISTS maloai varchar;

-- record summaries
CREATE TABLE IF NOT EXISTS current.tomtatba ();
ALTER TABLE current.tomtatba ADD COLUMN IF NOT EXISTS id serial, ADD COLUMN IF NOT EXISTS mabn varchar,
    ADD COLUMN IF NOT EXISTS maba varchar, ADD COLUMN IF NOT EXISTS qtcdoan varchar, ADD COLUMN IF NOT EXISTS qtdtri varchar,
    ADD COLUMN IF NOT EXISTS tinhtrangrv varchar, ADD COLUMN IF NOT EXISTS huongdt varchar, ADD COLUMN IF NOT EXISTS noitru integer,
    ADD COLUMN IF NOT EXISTS ngaylap date, ADD COLUMN IF NOT EXISTS manv varchar, ADD COLUMN IF NOT EXISTS makhoa varchar,
    ADD COLUMN IF NOT EXISTS xoa integer DEFAULT 0;
CREATE TABLE IF NOT EXISTS current.tongketba ();
ALTER TABLE current.tongketba ADD COLUMN IF NOT EXISTS mabn varchar, ADD COLUMN IF NOT EXISTS makb varchar,
    ADD COLUMN IF NOT EXISTS maba varchar, ADD COLUMN IF NOT EXISTS qtbenhly varchar, ADD COLUMN IF NOT EXISTS kqxetnghiem varchar,
    ADD COLUMN IF NOT EXISTS ppdieutri varchar, ADD COLUMN IF NOT EXISTS cachdt numeric, ADD COLUMN IF NOT EXISTS txtptaiu varchar,
    ADD COLUMN IF NOT EXISTS txtptaihach varchar, ADD COLUMN IF NOT EXISTS txdttaiu varchar, ADD COLUMN IF NOT EXISTS txdttaihach varchar,
    ADD COLUMN IF NOT EXISTS phauthuat varchar, ADD COLUMN IF NOT EXISTS txhptaiu varchar, ADD COLUMN IF NOT EXISTS txhptaihach varchar,
    ADD COLUMN IF NOT EXISTS hoachat varchar, ADD COLUMN IF NOT EXISTS sodot numeric, ADD COLUMN IF NOT EXISTS dapung numeric,
    ADD COLUMN IF NOT EXISTS dieutrik varchar, ADD COLUMN IF NOT EXISTS ttravien varchar, ADD COLUMN IF NOT EXISTS huongdt varchar,
    ADD COLUMN IF NOT EXISTS nguoigiao varchar, ADD COLUMN IF NOT EXISTS nguoinhan varchar, ADD COLUMN IF NOT EXISTS manv varchar,
    ADD COLUMN IF NOT EXISTS ngayba date, ADD COLUMN IF NOT EXISTS mahsba varchar, ADD COLUMN IF NOT EXISTS thangkt varchar,
    ADD COLUMN IF NOT EXISTS namkt varchar;

-- traditional-medicine medical record, one row a record (AdapterHSBA)
CREATE TABLE IF NOT EXISTS current.hsba (
    mabn varchar, maba varchar, makb varchar, mahsba varchar, taikhoan varchar,
    tructiepvao integer, noigioithieu integer, lanthu integer, benhdanh varchar, batcuong varchar, bieu varchar, tangphu varchar,
    kinhmach varchar, dinhvibenh varchar, nguyennhan varchar,
    benhsu varchar, tsbanthan varchar, tsgiadinh varchar, ddbenhtat varchar, toanthan varchar, tuanhoan varchar, hohap varchar,
    tieuhoa varchar, tietnieu varchar, thankinh varchar, coxuongkhop varchar, tmh varchar, rmh varchar, benhlykhac varchar,
    motabenhly varchar, cls varchar, tomtatbenhan varchar, phanbiet varchar,
    hinhthai varchar, than varchar, sac varchar, trach varchar, chatluoi varchar, sacluoi varchar, reuluoi varchar, motavongchan varchar,
    tiengnoi varchar, hoitho varchar, ho varchar, co varchar, khong varchar, holientuc varchar, comui integer, mui varchar,
    chatthai integer, bl_chatthai varchar, motavanchan varchar, coho integer, khongho integer, o integer, nac integer,
    hannhiet varchar, bl_hannhiet varchar, mohoi varchar, bl_daumat varchar, bl_lung varchar, bl_bungnguc varchar, bl_an varchar,
    bl_uong varchar, bl_tieutien varchar, bl_daitien varchar, bl_ngu varchar, bl_kinhnguyet varchar, bl_thongkinh varchar,
    bl_doiha varchar, bl_sinhducnam varchar, bl_sinhducnu varchar, mota_vanchan varchar, daumat integer, lung integer, bung integer,
    chantay integer, an integer, uong integer, daitieutien integer, ngu integer, kinhnguyet integer, sinhduc integer, dieukien integer,
    xc_da varchar, xc_mohoi varchar, xc_coxuongkhop varchar, xc_bung varchar, machchan varchar, tongkhan_phai varchar,
    tongkhan_trai varchar, vikhantrai_thon varchar, vikhantrai_quan varchar, vikhantrai_xich varchar, vikhanphai_thon varchar,
    vikhanphai_quan varchar, vikhanphai_xich varchar, mota_thietchan varchar, tomtat_tuchan varchar, bienchung_luantri varchar,
    tangphu_kinhlac varchar, chandoan_nguyennhan varchar, dtyhct integer, yhct_phapdieutri varchar, yhct_phuongthuoc varchar,
    yhct_phuonghuyet varchar, yhct_xoabop varchar, yhct_khac varchar, dtyhhd integer, yhhd_dieutri varchar, chedo_dinhduong varchar,
    chedo_chamsoc varchar, tienluong varchar,
    dienbiencls varchar, tomtatkq varchar, tinhtrang varchar, huongdt varchar, numxquang integer, numctscanner integer,
    numsieuam integer, numxetnghiem integer, numkhac integer, ppdieutri_yhhd varchar, ppdieutri_yhct varchar,
    PRIMARY KEY (mabn, maba, makb, mahsba)
);

-- issue 3: DmBo, DmCLS, DmLoaiCLS, DmICD, DmNhomICD, ChonICD, DmNhanVien, DmThuoc, DMDoiTuong, BLBenhVien, GetDM, PhacDo, ToaPhacDo, ToaBacSi, CTThuoc, CTThuocBS

-- next number of a code made of a prefix and a fixed count of digits (ToaPhacDoAdapter.GetMaToa)
CREATE OR REPLACE FUNCTION current.getmax(pfield varchar, ptable varchar, ptiento varchar, plength numeric) RETURNS numeric AS $$
DECLARE r numeric;
BEGIN
    EXECUTE format('SELECT COALESCE(MAX(CASE WHEN substr(%1$I, length($1) + 1) ~ ''^[0-9]+$'''
        || ' THEN substr(%1$I, length($1) + 1)::numeric END), 0) + 1'
        || ' FROM %2$s WHERE %1$I LIKE $1 || ''%%'' AND length(%1$I) = length($1) + $2', pfield, ptable)
        INTO r USING ptiento, plength;
    RETURN r;
END $$ LANGUAGE plpgsql;

ALTER TABLE current.system ADD COLUMN IF NOT EXISTS anh bytea;
ALTER TABLE current.thangkt ADD COLUMN IF NOT EXISTS ngaybd timestamp;
ALTER TABLE current.thangkt ADD COLUMN IF NOT EXISTS ngaykt timestamp;

-- services, sets of services, kinds
CREATE TABLE IF NOT EXISTS current.dmcls ();
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS macls varchar(20);
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS tencls varchar(500);
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS dvt varchar(20);
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS macha varchar(20);
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS maloai varchar(20);
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS kho varchar(20);
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS mack varchar(20);
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS maloaipt varchar(20);
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS thuchien varchar(50);
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS diengiaicls varchar(500);
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS giabh numeric(18,2);
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS giadan numeric(18,2);
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS giadv numeric(18,2);
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS giabh03 numeric(18,2);
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS giadan03 numeric(18,2);
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS giadv03 numeric(18,2);
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS giabh07 numeric(18,2);
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS giadan07 numeric(18,2);
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS giadv07 numeric(18,2);
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS giausd numeric(18,2);
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS bhyt numeric;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS laybo numeric;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS sttxn numeric;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS stt numeric;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS sudung numeric;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS tt37 numeric;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS gioitinh numeric;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS ktcao numeric;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS ldanh numeric;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS pttraituyen numeric;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS chiphint numeric;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS slmau numeric;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS nguonkhac numeric;

CREATE TABLE IF NOT EXISTS current.dmbo ();
ALTER TABLE current.dmbo ADD COLUMN IF NOT EXISTS mabo varchar(20);
ALTER TABLE current.dmbo ADD COLUMN IF NOT EXISTS tenbo varchar(200);
CREATE TABLE IF NOT EXISTS current.bocls ();
ALTER TABLE current.bocls ADD COLUMN IF NOT EXISTS mabo varchar(20);
ALTER TABLE current.bocls ADD COLUMN IF NOT EXISTS macls varchar(20);
ALTER TABLE current.bocls ADD COLUMN IF NOT EXISTS thutu numeric;
ALTER TABLE current.bocls ADD COLUMN IF NOT EXISTS soluong numeric;
CREATE TABLE IF NOT EXISTS current.dmloaicls ();
ALTER TABLE current.dmloaicls ADD COLUMN IF NOT EXISTS maloai varchar(20);
ALTER TABLE current.dmloaicls ADD COLUMN IF NOT EXISTS tenloai varchar(200);
ALTER TABLE current.dmloaicls ADD COLUMN IF NOT EXISTS kho varchar(20);
CREATE TABLE IF NOT EXISTS current.dmkhocls ();
ALTER TABLE current.dmkhocls ADD COLUMN IF NOT EXISTS kho varchar(20);
ALTER TABLE current.dmkhocls ADD COLUMN IF NOT EXISTS diengiai varchar(200);
CREATE TABLE IF NOT EXISTS current.mahoack917 ();
ALTER TABLE current.mahoack917 ADD COLUMN IF NOT EXISTS mack varchar(20);
ALTER TABLE current.mahoack917 ADD COLUMN IF NOT EXISTS tenck varchar(200);
CREATE TABLE IF NOT EXISTS current.clskhoa ();
ALTER TABLE current.clskhoa ADD COLUMN IF NOT EXISTS macls varchar(20);
ALTER TABLE current.clskhoa ADD COLUMN IF NOT EXISTS madv varchar(20);
ALTER TABLE current.clskhoa ADD COLUMN IF NOT EXISTS manv varchar(20);

-- ICD
CREATE TABLE IF NOT EXISTS current.dmicd ();
ALTER TABLE current.dmicd ADD COLUMN IF NOT EXISTS maicd varchar(20);
ALTER TABLE current.dmicd ADD COLUMN IF NOT EXISTS tenviet varchar(500);
ALTER TABLE current.dmicd ADD COLUMN IF NOT EXISTS tenanh varchar(500);
ALTER TABLE current.dmicd ADD COLUMN IF NOT EXISTS tenrieng varchar(500);
ALTER TABLE current.dmicd ADD COLUMN IF NOT EXISTS manhom varchar(20);
ALTER TABLE current.dmicd ADD COLUMN IF NOT EXISTS mapl varchar(20);
ALTER TABLE current.dmicd ADD COLUMN IF NOT EXISTS xoa numeric;
ALTER TABLE current.dmicd ADD COLUMN IF NOT EXISTS giatri1nam numeric;
CREATE TABLE IF NOT EXISTS current.dmnhomicd ();
ALTER TABLE current.dmnhomicd ADD COLUMN IF NOT EXISTS manhom varchar(20);
ALTER TABLE current.dmnhomicd ADD COLUMN IF NOT EXISTS tennhom varchar(200);
CREATE TABLE IF NOT EXISTS current.dmplbenh ();
ALTER TABLE current.dmplbenh ADD COLUMN IF NOT EXISTS mapl varchar(20);
ALTER TABLE current.dmplbenh ADD COLUMN IF NOT EXISTS tenpl varchar(200);
CREATE TABLE IF NOT EXISTS current.phacdo ();
ALTER TABLE current.phacdo ADD COLUMN IF NOT EXISTS maicd varchar(20);
ALTER TABLE current.phacdo ADD COLUMN IF NOT EXISTS trangthai numeric;
CREATE TABLE IF NOT EXISTS current.icdbacsi ();
ALTER TABLE current.icdbacsi ADD COLUMN IF NOT EXISTS maicd varchar(20);
ALTER TABLE current.icdbacsi ADD COLUMN IF NOT EXISTS tenviet varchar(500);
ALTER TABLE current.icdbacsi ADD COLUMN IF NOT EXISTS tenanh varchar(500);
ALTER TABLE current.icdbacsi ADD COLUMN IF NOT EXISTS tenrieng varchar(500);
ALTER TABLE current.icdbacsi ADD COLUMN IF NOT EXISTS mapl varchar(20);
ALTER TABLE current.icdbacsi ADD COLUMN IF NOT EXISTS manv varchar(20);
CREATE TABLE IF NOT EXISTS current.icdchuyenkhoa ();
ALTER TABLE current.icdchuyenkhoa ADD COLUMN IF NOT EXISTS maicd varchar(20);
ALTER TABLE current.icdchuyenkhoa ADD COLUMN IF NOT EXISTS tenviet varchar(500);
ALTER TABLE current.icdchuyenkhoa ADD COLUMN IF NOT EXISTS tenanh varchar(500);
ALTER TABLE current.icdchuyenkhoa ADD COLUMN IF NOT EXISTS tenrieng varchar(500);
ALTER TABLE current.icdchuyenkhoa ADD COLUMN IF NOT EXISTS madv varchar(20);
ALTER TABLE current.icdchuyenkhoa ADD COLUMN IF NOT EXISTS mapl varchar(20);
CREATE TABLE IF NOT EXISTS current.plbenhkhoa ();
ALTER TABLE current.plbenhkhoa ADD COLUMN IF NOT EXISTS maicd varchar(20);
ALTER TABLE current.plbenhkhoa ADD COLUMN IF NOT EXISTS madv varchar(20);
ALTER TABLE current.plbenhkhoa ADD COLUMN IF NOT EXISTS mapl varchar(20);
ALTER TABLE current.plbenhkhoa ADD COLUMN IF NOT EXISTS taikhoan varchar(50);
ALTER TABLE current.plbenhkhoa ADD COLUMN IF NOT EXISTS ngaydc date;
ALTER TABLE current.plbenhkhoa ADD COLUMN IF NOT EXISTS tenmay varchar(100);
CREATE TABLE IF NOT EXISTS current.chuyenvien ();
ALTER TABLE current.chuyenvien ADD COLUMN IF NOT EXISTS maicd varchar(20);
CREATE TABLE IF NOT EXISTS current.dmbyt_benhyhct ();
ALTER TABLE current.dmbyt_benhyhct ADD COLUMN IF NOT EXISTS ma_yhct varchar(20);
ALTER TABLE current.dmbyt_benhyhct ADD COLUMN IF NOT EXISTS ten_benh_yhct varchar(500);
ALTER TABLE current.dmbyt_benhyhct ADD COLUMN IF NOT EXISTS maicd10 varchar(20);

-- staff and duty roster
CREATE TABLE IF NOT EXISTS current.dmnhanvien ();
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS manv varchar(20);
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS holot varchar(100);
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS holot_thuan varchar(100);
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS ten varchar(50);
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS taikhoan varchar(50);
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS matkhau varchar(100);
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS trangthai varchar(1);
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS duockham varchar(1);
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS madv varchar(20);
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS macv varchar(20);
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS macc_hanhnghe_cv2348 varchar(50);
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS chuky bytea;
CREATE TABLE IF NOT EXISTS current.lichtruc ();
ALTER TABLE current.lichtruc ADD COLUMN IF NOT EXISTS id serial;
ALTER TABLE current.lichtruc ADD COLUMN IF NOT EXISTS manv varchar(20);
ALTER TABLE current.lichtruc ADD COLUMN IF NOT EXISTS holot varchar(100);
ALTER TABLE current.lichtruc ADD COLUMN IF NOT EXISTS ten varchar(50);
ALTER TABLE current.lichtruc ADD COLUMN IF NOT EXISTS taikhoan varchar(50);
ALTER TABLE current.lichtruc ADD COLUMN IF NOT EXISTS trangthai numeric;
ALTER TABLE current.lichtruc ADD COLUMN IF NOT EXISTS tenmay varchar(100);
ALTER TABLE current.lichtruc ADD COLUMN IF NOT EXISTS module varchar(100);
ALTER TABLE current.lichtruc ADD COLUMN IF NOT EXISTS madv varchar(20);

-- drugs, stock
ALTER TABLE current.dmthuoc ADD COLUMN IF NOT EXISTS tenhc varchar(500);
ALTER TABLE current.dmthuoc ADD COLUMN IF NOT EXISTS nhasx varchar(200);
ALTER TABLE current.dmthuoc ADD COLUMN IF NOT EXISTS nuocsx varchar(200);
ALTER TABLE current.dmthuoc ADD COLUMN IF NOT EXISTS theodon numeric;
ALTER TABLE current.dmthuoc ADD COLUMN IF NOT EXISTS kho varchar(20);
ALTER TABLE current.dmthuoc ADD COLUMN IF NOT EXISTS xoa numeric;
CREATE TABLE IF NOT EXISTS current.dmkho ();
ALTER TABLE current.dmkho ADD COLUMN IF NOT EXISTS mahh varchar(20);
ALTER TABLE current.dmkho ADD COLUMN IF NOT EXISTS makho varchar(20);
ALTER TABLE current.dmkho ADD COLUMN IF NOT EXISTS bhyt numeric;
ALTER TABLE current.dmkho ADD COLUMN IF NOT EXISTS ngayhh date;
ALTER TABLE current.dmkho ADD COLUMN IF NOT EXISTS luuhanh varchar(1);
ALTER TABLE current.dmkho ADD COLUMN IF NOT EXISTS xoa varchar(1);
CREATE TABLE IF NOT EXISTS current.pstonkho ();
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS mahh varchar(20);
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS khocp varchar(20);
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS madv varchar(20);
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS thangkt varchar(2);
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS namkt varchar(4);
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS giavat numeric(18,2);
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS giaxuat numeric(18,2);
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS giakc numeric(18,2);
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS giabhyt numeric(18,2);
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS handung varchar(20);
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS solo varchar(50);
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS visa varchar(50);
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS toncuoi numeric(18,2);
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS tamxuat numeric(18,2);
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS uutien varchar(1);
ALTER TABLE current.pstonkho ADD COLUMN IF NOT EXISTS oid serial;
CREATE TABLE IF NOT EXISTS current.psspkemtheo ();
ALTER TABLE current.psspkemtheo ADD COLUMN IF NOT EXISTS mahh varchar(20);
ALTER TABLE current.psspkemtheo ADD COLUMN IF NOT EXISTS mahhkem varchar(20);
CREATE TABLE IF NOT EXISTS current.dmtoathuoc ();
ALTER TABLE current.dmtoathuoc ADD COLUMN IF NOT EXISTS mahh varchar(20);
ALTER TABLE current.dmtoathuoc ADD COLUMN IF NOT EXISTS cachdung text;
ALTER TABLE current.dmtoathuoc ADD COLUMN IF NOT EXISTS chongcd text;
ALTER TABLE current.dmtoathuoc ADD COLUMN IF NOT EXISTS congthuc text;
ALTER TABLE current.dmtoathuoc ADD COLUMN IF NOT EXISTS dangbc text;
ALTER TABLE current.dmtoathuoc ADD COLUMN IF NOT EXISTS thantrong text;
ALTER TABLE current.dmtoathuoc ADD COLUMN IF NOT EXISTS tinhchat text;
ALTER TABLE current.dmtoathuoc ADD COLUMN IF NOT EXISTS ttthuoc text;
ALTER TABLE current.dmtoathuoc ADD COLUMN IF NOT EXISTS tacdungkmm text;
ALTER TABLE current.dmtoathuoc ADD COLUMN IF NOT EXISTS chidinh text;
CREATE TABLE IF NOT EXISTS current.dmnhomsp ();
ALTER TABLE current.dmnhomsp ADD COLUMN IF NOT EXISTS manhom varchar(20);
ALTER TABLE current.dmnhomsp ADD COLUMN IF NOT EXISTS tennhom varchar(200);
ALTER TABLE current.dmnhomsp ADD COLUMN IF NOT EXISTS kho varchar(20);

-- protocols and template prescriptions
CREATE TABLE IF NOT EXISTS current.toaphacdo ();
ALTER TABLE current.toaphacdo ADD COLUMN IF NOT EXISTS matoa varchar(20);
ALTER TABLE current.toaphacdo ADD COLUMN IF NOT EXISTS tentoa varchar(200);
ALTER TABLE current.toaphacdo ADD COLUMN IF NOT EXISTS diengiai varchar(500);
ALTER TABLE current.toaphacdo ADD COLUMN IF NOT EXISTS ngayuong integer;
ALTER TABLE current.toaphacdo ADD COLUMN IF NOT EXISTS chedoan varchar(500);
ALTER TABLE current.toaphacdo ADD COLUMN IF NOT EXISTS sinhhoat varchar(500);
ALTER TABLE current.toaphacdo ADD COLUMN IF NOT EXISTS ghichu varchar(500);
CREATE TABLE IF NOT EXISTS current.ctthuoc ();
ALTER TABLE current.ctthuoc ADD COLUMN IF NOT EXISTS matoa varchar(20);
ALTER TABLE current.ctthuoc ADD COLUMN IF NOT EXISTS mahh varchar(20);
ALTER TABLE current.ctthuoc ADD COLUMN IF NOT EXISTS soluong numeric(18,2);
ALTER TABLE current.ctthuoc ADD COLUMN IF NOT EXISTS chidinh varchar(500);
CREATE TABLE IF NOT EXISTS current.toabacsi ();
ALTER TABLE current.toabacsi ADD COLUMN IF NOT EXISTS idtoabs serial;
ALTER TABLE current.toabacsi ADD COLUMN IF NOT EXISTS manv varchar(20);
ALTER TABLE current.toabacsi ADD COLUMN IF NOT EXISTS matoa varchar(20);
ALTER TABLE current.toabacsi ADD COLUMN IF NOT EXISTS diengiai varchar(500);
ALTER TABLE current.toabacsi ADD COLUMN IF NOT EXISTS ngayuong integer;
ALTER TABLE current.toabacsi ADD COLUMN IF NOT EXISTS chedoan varchar(500);
ALTER TABLE current.toabacsi ADD COLUMN IF NOT EXISTS sinhhoat varchar(500);
ALTER TABLE current.toabacsi ADD COLUMN IF NOT EXISTS ghichu varchar(500);
ALTER TABLE current.toabacsi ADD COLUMN IF NOT EXISTS stt numeric;
ALTER TABLE current.toabacsi ADD COLUMN IF NOT EXISTS noitru numeric;
ALTER TABLE current.toabacsi ADD COLUMN IF NOT EXISTS khoaduoc numeric;
CREATE TABLE IF NOT EXISTS current.ctthuocbs ();
ALTER TABLE current.ctthuocbs ADD COLUMN IF NOT EXISTS idtoabs integer;
ALTER TABLE current.ctthuocbs ADD COLUMN IF NOT EXISTS mahh varchar(20);
ALTER TABLE current.ctthuocbs ADD COLUMN IF NOT EXISTS soluong numeric(18,2);
ALTER TABLE current.ctthuocbs ADD COLUMN IF NOT EXISTS chidinh varchar(500);

-- patient categories, hospitals, provinces
CREATE TABLE IF NOT EXISTS current.dmdoituong ();
ALTER TABLE current.dmdoituong ADD COLUMN IF NOT EXISTS madt varchar(20);
ALTER TABLE current.dmdoituong ADD COLUMN IF NOT EXISTS tendt varchar(200);
ALTER TABLE current.dmdoituong ADD COLUMN IF NOT EXISTS bhyt numeric;
ALTER TABLE current.dmdoituong ADD COLUMN IF NOT EXISTS cothe numeric;
CREATE TABLE IF NOT EXISTS current.dmbenhvien ();
ALTER TABLE current.dmbenhvien ADD COLUMN IF NOT EXISTS mabv varchar(20);
ALTER TABLE current.dmbenhvien ADD COLUMN IF NOT EXISTS tenbv varchar(500);
ALTER TABLE current.dmbenhvien ADD COLUMN IF NOT EXISTS xoa numeric;
CREATE TABLE IF NOT EXISTS current.dmtinh ();
ALTER TABLE current.dmtinh ADD COLUMN IF NOT EXISTS matinh varchar(20);
ALTER TABLE current.dmtinh ADD COLUMN IF NOT EXISTS tentinh varchar(200);

-- general catalogues (GetDMAdapter)
CREATE TABLE IF NOT EXISTS current.dmdantoc ();
ALTER TABLE current.dmdantoc ADD COLUMN IF NOT EXISTS madt varchar(20);
ALTER TABLE current.dmdantoc ADD COLUMN IF NOT EXISTS tendt varchar(200);
CREATE TABLE IF NOT EXISTS current.dmquocgia ();
ALTER TABLE current.dmquocgia ADD COLUMN IF NOT EXISTS maqg varchar(20);
ALTER TABLE current.dmquocgia ADD COLUMN IF NOT EXISTS tenqg varchar(200);
CREATE TABLE IF NOT EXISTS current.dmtongiao ();
ALTER TABLE current.dmtongiao ADD COLUMN IF NOT EXISTS matg varchar(20);
ALTER TABLE current.dmtongiao ADD COLUMN IF NOT EXISTS tentg varchar(200);
CREATE TABLE IF NOT EXISTS current.dmnghe ();
ALTER TABLE current.dmnghe ADD COLUMN IF NOT EXISTS manghe varchar(20);
ALTER TABLE current.dmnghe ADD COLUMN IF NOT EXISTS tennghe varchar(200);
CREATE TABLE IF NOT EXISTS current.dmchucvu ();
ALTER TABLE current.dmchucvu ADD COLUMN IF NOT EXISTS macv varchar(20);
ALTER TABLE current.dmchucvu ADD COLUMN IF NOT EXISTS tencv varchar(200);
CREATE TABLE IF NOT EXISTS current.dmketqua ();
ALTER TABLE current.dmketqua ADD COLUMN IF NOT EXISTS makq varchar(20);
ALTER TABLE current.dmketqua ADD COLUMN IF NOT EXISTS tenkq varchar(200);
ALTER TABLE current.dmketqua ADD COLUMN IF NOT EXISTS cong numeric;
CREATE TABLE IF NOT EXISTS current.dmppdt ();
ALTER TABLE current.dmppdt ADD COLUMN IF NOT EXISTS mappdt varchar(20);
ALTER TABLE current.dmppdt ADD COLUMN IF NOT EXISTS diengiai varchar(200);
CREATE TABLE IF NOT EXISTS current.dmxutri ();
ALTER TABLE current.dmxutri ADD COLUMN IF NOT EXISTS maxt varchar(20);
ALTER TABLE current.dmxutri ADD COLUMN IF NOT EXISTS tenxt varchar(200);
ALTER TABLE current.dmxutri ADD COLUMN IF NOT EXISTS cong numeric;
CREATE TABLE IF NOT EXISTS current.dmnoicapthe ();
ALTER TABLE current.dmnoicapthe ADD COLUMN IF NOT EXISTS manoicap varchar(20);
ALTER TABLE current.dmnoicapthe ADD COLUMN IF NOT EXISTS tennoicap varchar(200);
CREATE TABLE IF NOT EXISTS current.dmhspa ();
ALTER TABLE current.dmhspa ADD COLUMN IF NOT EXISTS mahspa varchar(20);
ALTER TABLE current.dmhspa ADD COLUMN IF NOT EXISTS tenhspa varchar(200);
CREATE TABLE IF NOT EXISTS current.dmloaipt ();
ALTER TABLE current.dmloaipt ADD COLUMN IF NOT EXISTS maloai varchar(20);
ALTER TABLE current.dmloaipt ADD COLUMN IF NOT EXISTS tenloai varchar(200);
ALTER TABLE current.dmloaipt ADD COLUMN IF NOT EXISTS loai varchar(20);
CREATE TABLE IF NOT EXISTS current.dmsinhthiet ();
ALTER TABLE current.dmsinhthiet ADD COLUMN IF NOT EXISTS mast varchar(20);
ALTER TABLE current.dmsinhthiet ADD COLUMN IF NOT EXISTS diengiai varchar(200);
CREATE TABLE IF NOT EXISTS current.dmppvc ();
ALTER TABLE current.dmppvc ADD COLUMN IF NOT EXISTS mappvc varchar(20);
ALTER TABLE current.dmppvc ADD COLUMN IF NOT EXISTS diengiai varchar(200);
CREATE TABLE IF NOT EXISTS current.dmtaibien ();
ALTER TABLE current.dmtaibien ADD COLUMN IF NOT EXISTS matb varchar(20);
ALTER TABLE current.dmtaibien ADD COLUMN IF NOT EXISTS tentb varchar(200);
CREATE TABLE IF NOT EXISTS current.dmtgtv ();
ALTER TABLE current.dmtgtv ADD COLUMN IF NOT EXISTS matgtv varchar(20);
ALTER TABLE current.dmtgtv ADD COLUMN IF NOT EXISTS diengiai varchar(200);
CREATE TABLE IF NOT EXISTS current.dmloaicvpt ();
ALTER TABLE current.dmloaicvpt ADD COLUMN IF NOT EXISTS loai varchar(20);
ALTER TABLE current.dmloaicvpt ADD COLUMN IF NOT EXISTS tenloai varchar(200);
ALTER TABLE current.dmloaicvpt ADD COLUMN IF NOT EXISTS hsphucap numeric;
CREATE TABLE IF NOT EXISTS current.dmttkhisinh ();
ALTER TABLE current.dmttkhisinh ADD COLUMN IF NOT EXISTS ttkhisinh varchar(20);
ALTER TABLE current.dmttkhisinh ADD COLUMN IF NOT EXISTS diengiai varchar(200);
CREATE TABLE IF NOT EXISTS current.dmnuoiduong ();
ALTER TABLE current.dmnuoiduong ADD COLUMN IF NOT EXISTS nuoiduong varchar(20);
ALTER TABLE current.dmnuoiduong ADD COLUMN IF NOT EXISTS diengiai varchar(200);
CREATE TABLE IF NOT EXISTS current.dmchamsoc ();
ALTER TABLE current.dmchamsoc ADD COLUMN IF NOT EXISTS chamsoc varchar(20);
ALTER TABLE current.dmchamsoc ADD COLUMN IF NOT EXISTS diengiai varchar(200);
CREATE TABLE IF NOT EXISTS current.dmtienthai ();
ALTER TABLE current.dmtienthai ADD COLUMN IF NOT EXISTS tienthai varchar(20);
ALTER TABLE current.dmtienthai ADD COLUMN IF NOT EXISTS diengiai varchar(200);
CREATE TABLE IF NOT EXISTS current.dmkhocp ();
ALTER TABLE current.dmkhocp ADD COLUMN IF NOT EXISTS khocp varchar(20);
ALTER TABLE current.dmkhocp ADD COLUMN IF NOT EXISTS diengiai varchar(200);
ALTER TABLE current.dmkhocp ADD COLUMN IF NOT EXISTS loai numeric;
ALTER TABLE current.dmkhocp ADD COLUMN IF NOT EXISTS noitru numeric;
ALTER TABLE current.dmkhocp ADD COLUMN IF NOT EXISTS khoaduoc numeric;
ALTER TABLE current.dmkhocp ADD COLUMN IF NOT EXISTS khocpc varchar(20);
CREATE TABLE IF NOT EXISTS current.dmphong ();
ALTER TABLE current.dmphong ADD COLUMN IF NOT EXISTS madv varchar(20);
ALTER TABLE current.dmphong ADD COLUMN IF NOT EXISTS maphong varchar(20);
ALTER TABLE current.dmphong ADD COLUMN IF NOT EXISTS tenphong varchar(200);
ALTER TABLE current.dmphong ADD COLUMN IF NOT EXISTS xoa numeric;
CREATE TABLE IF NOT EXISTS current.dmmamay ();
ALTER TABLE current.dmmamay ADD COLUMN IF NOT EXISTS mamay varchar(20);
ALTER TABLE current.dmmamay ADD COLUMN IF NOT EXISTS tenmay varchar(200);
ALTER TABLE current.dmmamay ADD COLUMN IF NOT EXISTS mamay_byt varchar(50);
ALTER TABLE current.dmmamay ADD COLUMN IF NOT EXISTS khocls varchar(20);
CREATE TABLE IF NOT EXISTS current.dmchidinh ();
ALTER TABLE current.dmchidinh ADD COLUMN IF NOT EXISTS id serial;
ALTER TABLE current.dmchidinh ADD COLUMN IF NOT EXISTS lieudung varchar(500);
ALTER TABLE current.dmchidinh ADD COLUMN IF NOT EXISTS madv varchar(20);
CREATE TABLE IF NOT EXISTS current.dmgiuongbenh ();
ALTER TABLE current.dmgiuongbenh ADD COLUMN IF NOT EXISTS ma_giuong varchar(20);
ALTER TABLE current.dmgiuongbenh ADD COLUMN IF NOT EXISTS diengiai varchar(200);
ALTER TABLE current.dmgiuongbenh ADD COLUMN IF NOT EXISTS loai varchar(20);
ALTER TABLE current.dmgiuongbenh ADD COLUMN IF NOT EXISTS madv varchar(20);
ALTER TABLE current.dmgiuongbenh ADD COLUMN IF NOT EXISTS mabn varchar(20);
ALTER TABLE current.dmgiuongbenh ADD COLUMN IF NOT EXISTS maba varchar(20);
ALTER TABLE current.dmgiuongbenh ADD COLUMN IF NOT EXISTS ngayrv timestamp;
CREATE TABLE IF NOT EXISTS current.dmdonvi ();
ALTER TABLE current.dmdonvi ADD COLUMN IF NOT EXISTS madv varchar(20);
ALTER TABLE current.dmdonvi ADD COLUMN IF NOT EXISTS tendv varchar(200);
ALTER TABLE current.dmdonvi ADD COLUMN IF NOT EXISTS khocp varchar(20);
ALTER TABLE current.dmdonvi ADD COLUMN IF NOT EXISTS xoa numeric;
CREATE TABLE IF NOT EXISTS current.bnnoitru ();
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS mabn varchar(20);
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS maba varchar(20);
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS makb varchar(20);
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS madv varchar(20);
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS sogiuong varchar(20);
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS ngayvv timestamp;
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS ngayrv timestamp;
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS ravien numeric;
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS namvien numeric;
CREATE TABLE IF NOT EXISTS current.chidinhcls ();
ALTER TABLE current.chidinhcls ADD COLUMN IF NOT EXISTS idchidinh varchar(50);
ALTER TABLE current.chidinhcls ADD COLUMN IF NOT EXISTS id varchar(50);
ALTER TABLE current.chidinhcls ADD COLUMN IF NOT EXISTS macls varchar(20);
ALTER TABLE current.chidinhcls ADD COLUMN IF NOT EXISTS mabn varchar(20);
ALTER TABLE current.chidinhcls ADD COLUMN IF NOT EXISTS maba varchar(20);
ALTER TABLE current.chidinhcls ADD COLUMN IF NOT EXISTS ngaykcb timestamp;
ALTER TABLE current.chidinhcls ADD COLUMN IF NOT EXISTS xoa numeric;
ALTER TABLE current.chidinhcls ADD COLUMN IF NOT EXISTS toacon numeric;
ALTER TABLE current.dmbenhnhan ADD COLUMN IF NOT EXISTS diachi varchar(500);
ALTER TABLE current.dmbenhnhan ADD COLUMN IF NOT EXISTS maxa varchar(20);
CREATE TABLE IF NOT EXISTS current.dmxa ();
ALTER TABLE current.dmxa ADD COLUMN IF NOT EXISTS maxa varchar(20);
ALTER TABLE current.dmxa ADD COLUMN IF NOT EXISTS tenxa varchar(200);
ALTER TABLE current.dmxa ADD COLUMN IF NOT EXISTS mahuyen varchar(20);
CREATE TABLE IF NOT EXISTS current.dmhuyen ();
ALTER TABLE current.dmhuyen ADD COLUMN IF NOT EXISTS mahuyen varchar(20);
ALTER TABLE current.dmhuyen ADD COLUMN IF NOT EXISTS tenhuyen varchar(200);
ALTER TABLE current.dmhuyen ADD COLUMN IF NOT EXISTS matinh varchar(20);
CREATE TABLE IF NOT EXISTS current.dmxa4750 ();
ALTER TABLE current.dmxa4750 ADD COLUMN IF NOT EXISTS id varchar(20);
ALTER TABLE current.dmxa4750 ADD COLUMN IF NOT EXISTS tenxa varchar(200);
ALTER TABLE current.dmxa4750 ADD COLUMN IF NOT EXISTS mahuyen varchar(20);
ALTER TABLE current.dmxa4750 ADD COLUMN IF NOT EXISTS tenhuyen varchar(200);
ALTER TABLE current.dmxa4750 ADD COLUMN IF NOT EXISTS matinh varchar(20);
ALTER TABLE current.dmxa4750 ADD COLUMN IF NOT EXISTS tentinh varchar(200);

-- issue 6: ChiDinhCLS, CLs_TMO, HDXN, BLShowPT, PhauThuat (jobs 36-40)
-- Orders of services, ward service documents, surgery lists and records; store.* are the closed-month twins.
CREATE TABLE IF NOT EXISTS current.bnnoitru ();
ALTER TABLE current.bnnoitru
    ADD COLUMN IF NOT EXISTS mabn varchar,
    ADD COLUMN IF NOT EXISTS ravien numeric,
    ADD COLUMN IF NOT EXISTS maba varchar,
    ADD COLUMN IF NOT EXISTS makb varchar,
    ADD COLUMN IF NOT EXISTS sogiuong varchar,
    ADD COLUMN IF NOT EXISTS ngaydkchuyen timestamp,
    ADD COLUMN IF NOT EXISTS magiuong_tb varchar,
    ADD COLUMN IF NOT EXISTS madv varchar,
    ADD COLUMN IF NOT EXISTS makhoaden varchar,
    ADD COLUMN IF NOT EXISTS tinhtrangbn varchar,
    ADD COLUMN IF NOT EXISTS ngayvv timestamp,
    ADD COLUMN IF NOT EXISTS maicd varchar,
    ADD COLUMN IF NOT EXISTS thongbao varchar,
    ADD COLUMN IF NOT EXISTS kqcdoan varchar,
    ADD COLUMN IF NOT EXISTS namsinh numeric,
    ADD COLUMN IF NOT EXISTS namvien numeric,
    ADD COLUMN IF NOT EXISTS kqcdoanp varchar;
CREATE TABLE IF NOT EXISTS current.cauhinh_cls_icd ();
ALTER TABLE current.cauhinh_cls_icd
    ADD COLUMN IF NOT EXISTS macls varchar,
    ADD COLUMN IF NOT EXISTS maicd varchar;
CREATE TABLE IF NOT EXISTS current.cauhinh_phong_cls ();
ALTER TABLE current.cauhinh_phong_cls
    ADD COLUMN IF NOT EXISTS maphong varchar,
    ADD COLUMN IF NOT EXISTS macls varchar;
CREATE TABLE IF NOT EXISTS current.cauhinhvattu ();
ALTER TABLE current.cauhinhvattu
    ADD COLUMN IF NOT EXISTS mahh varchar,
    ADD COLUMN IF NOT EXISTS chidinh numeric,
    ADD COLUMN IF NOT EXISTS soluong numeric,
    ADD COLUMN IF NOT EXISTS macls varchar;
CREATE TABLE IF NOT EXISTS current.cauhinhxn ();
ALTER TABLE current.cauhinhxn
    ADD COLUMN IF NOT EXISTS maloai varchar,
    ADD COLUMN IF NOT EXISTS thutu varchar,
    ADD COLUMN IF NOT EXISTS macls varchar,
    ADD COLUMN IF NOT EXISTS macls37 varchar;
CREATE TABLE IF NOT EXISTS current.chidinhcls ();
ALTER TABLE current.chidinhcls
    ADD COLUMN IF NOT EXISTS macls varchar,
    ADD COLUMN IF NOT EXISTS mabn varchar,
    ADD COLUMN IF NOT EXISTS dichvu numeric,
    ADD COLUMN IF NOT EXISTS dath numeric,
    ADD COLUMN IF NOT EXISTS ngaykcb timestamp,
    ADD COLUMN IF NOT EXISTS thanhtien numeric,
    ADD COLUMN IF NOT EXISTS xoa numeric,
    ADD COLUMN IF NOT EXISTS noitru numeric,
    ADD COLUMN IF NOT EXISTS bhyt numeric,
    ADD COLUMN IF NOT EXISTS dongia numeric,
    ADD COLUMN IF NOT EXISTS giabh numeric,
    ADD COLUMN IF NOT EXISTS manv varchar,
    ADD COLUMN IF NOT EXISTS maba varchar,
    ADD COLUMN IF NOT EXISTS makb varchar,
    ADD COLUMN IF NOT EXISTS mathe varchar,
    ADD COLUMN IF NOT EXISTS madv varchar,
    ADD COLUMN IF NOT EXISTS ngayxoa timestamp,
    ADD COLUMN IF NOT EXISTS ngaycd timestamp,
    ADD COLUMN IF NOT EXISTS chenhlech numeric,
    ADD COLUMN IF NOT EXISTS thuphi numeric,
    ADD COLUMN IF NOT EXISTS iddienbien varchar,
    ADD COLUMN IF NOT EXISTS idchidinh varchar,
    ADD COLUMN IF NOT EXISTS id varchar,
    ADD COLUMN IF NOT EXISTS taikhoan varchar,
    ADD COLUMN IF NOT EXISTS madt varchar,
    ADD COLUMN IF NOT EXISTS tile numeric,
    ADD COLUMN IF NOT EXISTS giabhdm numeric,
    ADD COLUMN IF NOT EXISTS ngaykq timestamp,
    ADD COLUMN IF NOT EXISTS ma_giuong varchar,
    ADD COLUMN IF NOT EXISTS dalappttt numeric,
    ADD COLUMN IF NOT EXISTS tenmay varchar,
    ADD COLUMN IF NOT EXISTS soluong numeric,
    ADD COLUMN IF NOT EXISTS thangkt varchar,
    ADD COLUMN IF NOT EXISTS namkt varchar,
    ADD COLUMN IF NOT EXISTS maicd varchar,
    ADD COLUMN IF NOT EXISTS dathu numeric,
    ADD COLUMN IF NOT EXISTS kqcdoan varchar,
    ADD COLUMN IF NOT EXISTS dain numeric,
    ADD COLUMN IF NOT EXISTS maphong varchar,
    ADD COLUMN IF NOT EXISTS madv_dichvu varchar,
    ADD COLUMN IF NOT EXISTS miengiam numeric,
    ADD COLUMN IF NOT EXISTS ptmiengiam numeric,
    ADD COLUMN IF NOT EXISTS thanhtienmg numeric,
    ADD COLUMN IF NOT EXISTS tinhtrang numeric,
    ADD COLUMN IF NOT EXISTS travedieutri numeric,
    ADD COLUMN IF NOT EXISTS buong varchar,
    ADD COLUMN IF NOT EXISTS sogiuong varchar,
    ADD COLUMN IF NOT EXISTS toacon numeric,
    ADD COLUMN IF NOT EXISTS macon varchar,
    ADD COLUMN IF NOT EXISTS dongiausd numeric,
    ADD COLUMN IF NOT EXISTS thanhtienusd numeric,
    ADD COLUMN IF NOT EXISTS tygia numeric,
    ADD COLUMN IF NOT EXISTS ktcao numeric,
    ADD COLUMN IF NOT EXISTS ldanh numeric,
    ADD COLUMN IF NOT EXISTS pttraituyen numeric,
    ADD COLUMN IF NOT EXISTS chiphint numeric,
    ADD COLUMN IF NOT EXISTS tenclsphu varchar,
    ADD COLUMN IF NOT EXISTS maicdp varchar,
    ADD COLUMN IF NOT EXISTS sophong varchar,
    ADD COLUMN IF NOT EXISTS stt_led numeric,
    ADD COLUMN IF NOT EXISTS dinhsuat numeric,
    ADD COLUMN IF NOT EXISTS sdnguonkhac numeric,
    ADD COLUMN IF NOT EXISTS mayhct varchar,
    ADD COLUMN IF NOT EXISTS tenyhct varchar,
    ADD COLUMN IF NOT EXISTS kqcdoanp varchar,
    ADD COLUMN IF NOT EXISTS idpacs varchar;
ALTER TABLE current.chungtu
    ADD COLUMN IF NOT EXISTS thanhtoan varchar,
    ADD COLUMN IF NOT EXISTS tutruc varchar,
    ADD COLUMN IF NOT EXISTS noitru numeric,
    ADD COLUMN IF NOT EXISTS dathu numeric,
    ADD COLUMN IF NOT EXISTS soctnb varchar,
    ADD COLUMN IF NOT EXISTS macls varchar,
    ADD COLUMN IF NOT EXISTS ttchinhtoa numeric,
    ADD COLUMN IF NOT EXISTS tenmay varchar,
    ADD COLUMN IF NOT EXISTS madt varchar,
    ADD COLUMN IF NOT EXISTS toatutruc numeric,
    ADD COLUMN IF NOT EXISTS dain numeric,
    ADD COLUMN IF NOT EXISTS ngaylap timestamp,
    ADD COLUMN IF NOT EXISTS sohdx varchar,
    ADD COLUMN IF NOT EXISTS kyhieu varchar,
    ADD COLUMN IF NOT EXISTS thanhtien numeric,
    ADD COLUMN IF NOT EXISTS manv varchar,
    ADD COLUMN IF NOT EXISTS iddienbien varchar,
    ADD COLUMN IF NOT EXISTS thangkt varchar,
    ADD COLUMN IF NOT EXISTS namkt varchar;
ALTER TABLE current.dmbenhnhan
    ADD COLUMN IF NOT EXISTS ngaysinh timestamp,
    ADD COLUMN IF NOT EXISTS maxa varchar,
    ADD COLUMN IF NOT EXISTS gioitinh numeric;
CREATE TABLE IF NOT EXISTS current.dmchucai ();
ALTER TABLE current.dmchucai
    ADD COLUMN IF NOT EXISTS macc varchar,
    ADD COLUMN IF NOT EXISTS moi numeric,
    ADD COLUMN IF NOT EXISTS vanchuyen numeric;
CREATE TABLE IF NOT EXISTS current.dmcls ();
ALTER TABLE current.dmcls
    ADD COLUMN IF NOT EXISTS macls varchar,
    ADD COLUMN IF NOT EXISTS ktcao numeric,
    ADD COLUMN IF NOT EXISTS thuchien numeric,
    ADD COLUMN IF NOT EXISTS songay numeric,
    ADD COLUMN IF NOT EXISTS kho varchar,
    ADD COLUMN IF NOT EXISTS trisobt varchar,
    ADD COLUMN IF NOT EXISTS laybo numeric,
    ADD COLUMN IF NOT EXISTS chidinh varchar,
    ADD COLUMN IF NOT EXISTS vocamgayte numeric,
    ADD COLUMN IF NOT EXISTS sudung numeric,
    ADD COLUMN IF NOT EXISTS tencls varchar,
    ADD COLUMN IF NOT EXISTS macha varchar,
    ADD COLUMN IF NOT EXISTS maloaipt varchar,
    ADD COLUMN IF NOT EXISTS dvt varchar,
    ADD COLUMN IF NOT EXISTS dinhsuat numeric,
    ADD COLUMN IF NOT EXISTS giadan numeric,
    ADD COLUMN IF NOT EXISTS giadv numeric,
    ADD COLUMN IF NOT EXISTS stt numeric,
    ADD COLUMN IF NOT EXISTS maloai varchar,
    ADD COLUMN IF NOT EXISTS bhyt numeric,
    ADD COLUMN IF NOT EXISTS sophutthuchienylenh numeric,
    ADD COLUMN IF NOT EXISTS giadan03 numeric,
    ADD COLUMN IF NOT EXISTS giadan07 numeric,
    ADD COLUMN IF NOT EXISTS sophuttraketqua numeric,
    ADD COLUMN IF NOT EXISTS giadv03 numeric,
    ADD COLUMN IF NOT EXISTS giadv07 numeric,
    ADD COLUMN IF NOT EXISTS batbuoc_mamay numeric,
    ADD COLUMN IF NOT EXISTS sttxn numeric;
CREATE TABLE IF NOT EXISTS current.dmcongviecphauthuat ();
ALTER TABLE current.dmcongviecphauthuat
    ADD COLUMN IF NOT EXISTS macongviec varchar,
    ADD COLUMN IF NOT EXISTS diengiai varchar;
CREATE TABLE IF NOT EXISTS current.dmdoituong ();
ALTER TABLE current.dmdoituong
    ADD COLUMN IF NOT EXISTS madt varchar,
    ADD COLUMN IF NOT EXISTS bhyt numeric,
    ADD COLUMN IF NOT EXISTS tendt varchar;
CREATE TABLE IF NOT EXISTS current.dmdonvi ();
ALTER TABLE current.dmdonvi
    ADD COLUMN IF NOT EXISTS madv varchar,
    ADD COLUMN IF NOT EXISTS dienthoai varchar,
    ADD COLUMN IF NOT EXISTS tendv varchar,
    ADD COLUMN IF NOT EXISTS khoaduoc numeric,
    ADD COLUMN IF NOT EXISTS loaidv numeric,
    ADD COLUMN IF NOT EXISTS ma_khoa_cv2348 varchar,
    ADD COLUMN IF NOT EXISTS xoa numeric,
    ADD COLUMN IF NOT EXISTS dieutri varchar,
    ADD COLUMN IF NOT EXISTS vietngan varchar;
CREATE TABLE IF NOT EXISTS current.dmgiuongbenh ();
ALTER TABLE current.dmgiuongbenh
    ADD COLUMN IF NOT EXISTS ma_giuong varchar,
    ADD COLUMN IF NOT EXISTS mabn varchar,
    ADD COLUMN IF NOT EXISTS diengiai varchar,
    ADD COLUMN IF NOT EXISTS madv varchar,
    ADD COLUMN IF NOT EXISTS maba varchar;
CREATE TABLE IF NOT EXISTS current.dmhuyen ();
ALTER TABLE current.dmhuyen
    ADD COLUMN IF NOT EXISTS mahuyen varchar,
    ADD COLUMN IF NOT EXISTS matinh varchar,
    ADD COLUMN IF NOT EXISTS tenhuyen varchar;
CREATE TABLE IF NOT EXISTS current.dmkhocls ();
ALTER TABLE current.dmkhocls
    ADD COLUMN IF NOT EXISTS diengiai varchar,
    ADD COLUMN IF NOT EXISTS kho varchar;
CREATE TABLE IF NOT EXISTS current.dmloaicls ();
ALTER TABLE current.dmloaicls
    ADD COLUMN IF NOT EXISTS maloai varchar,
    ADD COLUMN IF NOT EXISTS tenloai varchar,
    ADD COLUMN IF NOT EXISTS kho varchar,
    ADD COLUMN IF NOT EXISTS phieuyc numeric,
    ADD COLUMN IF NOT EXISTS sophutthuchienylenh numeric,
    ADD COLUMN IF NOT EXISTS sophuttraketqua numeric;
CREATE TABLE IF NOT EXISTS current.dmloaipt ();
ALTER TABLE current.dmloaipt
    ADD COLUMN IF NOT EXISTS maloai varchar,
    ADD COLUMN IF NOT EXISTS tenloai varchar;
CREATE TABLE IF NOT EXISTS current.dmmamay ();
ALTER TABLE current.dmmamay
    ADD COLUMN IF NOT EXISTS mamay varchar,
    ADD COLUMN IF NOT EXISTS tenmay varchar,
    ADD COLUMN IF NOT EXISTS mamay_byt varchar;
CREATE TABLE IF NOT EXISTS current.dmnhanvien ();
ALTER TABLE current.dmnhanvien
    ADD COLUMN IF NOT EXISTS chuky varchar,
    ADD COLUMN IF NOT EXISTS manv varchar,
    ADD COLUMN IF NOT EXISTS holot varchar,
    ADD COLUMN IF NOT EXISTS ten varchar,
    ADD COLUMN IF NOT EXISTS taikhoan varchar,
    ADD COLUMN IF NOT EXISTS madv varchar,
    ADD COLUMN IF NOT EXISTS macc_hanhnghe_cv2348 varchar,
    ADD COLUMN IF NOT EXISTS duockham varchar,
    ADD COLUMN IF NOT EXISTS trangthai varchar,
    ADD COLUMN IF NOT EXISTS loai varchar;
CREATE TABLE IF NOT EXISTS current.dmphieuyc ();
ALTER TABLE current.dmphieuyc
    ADD COLUMN IF NOT EXISTS phieuyc varchar;
CREATE TABLE IF NOT EXISTS current.dmphong ();
ALTER TABLE current.dmphong
    ADD COLUMN IF NOT EXISTS maphong varchar,
    ADD COLUMN IF NOT EXISTS tenphong varchar;
CREATE TABLE IF NOT EXISTS current.dmphong_cls ();
ALTER TABLE current.dmphong_cls
    ADD COLUMN IF NOT EXISTS maphong varchar,
    ADD COLUMN IF NOT EXISTS sophong varchar,
    ADD COLUMN IF NOT EXISTS stt numeric,
    ADD COLUMN IF NOT EXISTS ngay timestamp;
CREATE TABLE IF NOT EXISTS current.dmppdt ();
ALTER TABLE current.dmppdt
    ADD COLUMN IF NOT EXISTS mappdt varchar,
    ADD COLUMN IF NOT EXISTS diengiai varchar;
CREATE TABLE IF NOT EXISTS current.dmppvc ();
ALTER TABLE current.dmppvc
    ADD COLUMN IF NOT EXISTS mappvc varchar,
    ADD COLUMN IF NOT EXISTS diengiai varchar;
CREATE TABLE IF NOT EXISTS current.dmsinhthiet ();
ALTER TABLE current.dmsinhthiet
    ADD COLUMN IF NOT EXISTS mast varchar,
    ADD COLUMN IF NOT EXISTS diengiai varchar;
CREATE TABLE IF NOT EXISTS current.dmtaibien ();
ALTER TABLE current.dmtaibien
    ADD COLUMN IF NOT EXISTS matb varchar,
    ADD COLUMN IF NOT EXISTS tentb varchar;
CREATE TABLE IF NOT EXISTS current.dmtgtv ();
ALTER TABLE current.dmtgtv
    ADD COLUMN IF NOT EXISTS matgtv varchar,
    ADD COLUMN IF NOT EXISTS diengiai varchar;
CREATE TABLE IF NOT EXISTS current.dmtinh ();
ALTER TABLE current.dmtinh
    ADD COLUMN IF NOT EXISTS matinh varchar,
    ADD COLUMN IF NOT EXISTS tentinh varchar;
CREATE TABLE IF NOT EXISTS current.dmtoathuoc ();
ALTER TABLE current.dmtoathuoc
    ADD COLUMN IF NOT EXISTS ktmaicd varchar,
    ADD COLUMN IF NOT EXISTS ktkqcdoan varchar,
    ADD COLUMN IF NOT EXISTS mahh varchar;
CREATE TABLE IF NOT EXISTS current.dmtuongtrinhpt ();
ALTER TABLE current.dmtuongtrinhpt
    ADD COLUMN IF NOT EXISTS mattpt varchar,
    ADD COLUMN IF NOT EXISTS tenttpt varchar,
    ADD COLUMN IF NOT EXISTS noidung varchar;
CREATE TABLE IF NOT EXISTS current.dmxa ();
ALTER TABLE current.dmxa
    ADD COLUMN IF NOT EXISTS maxa varchar,
    ADD COLUMN IF NOT EXISTS mahuyen varchar;
CREATE TABLE IF NOT EXISTS current.dsphauthuat ();
ALTER TABLE current.dsphauthuat
    ADD COLUMN IF NOT EXISTS mabn varchar,
    ADD COLUMN IF NOT EXISTS maba varchar,
    ADD COLUMN IF NOT EXISTS loai integer,
    ADD COLUMN IF NOT EXISTS mabs varchar,
    ADD COLUMN IF NOT EXISTS giosinh timestamp,
    ADD COLUMN IF NOT EXISTS chandoan varchar,
    ADD COLUMN IF NOT EXISTS cannang varchar,
    ADD COLUMN IF NOT EXISTS ttsaupt varchar,
    ADD COLUMN IF NOT EXISTS ngaypt timestamp,
    ADD COLUMN IF NOT EXISTS hienthi integer,
    ADD COLUMN IF NOT EXISTS gioitinh varchar,
    ADD COLUMN IF NOT EXISTS ngaykt timestamp,
    ADD COLUMN IF NOT EXISTS madv varchar,
    ADD COLUMN IF NOT EXISTS ttbe varchar,
    ADD COLUMN IF NOT EXISTS chuyenkhoa varchar;
CREATE TABLE IF NOT EXISTS current.ekippt ();
ALTER TABLE current.ekippt
    ADD COLUMN IF NOT EXISTS id varchar,
    ADD COLUMN IF NOT EXISTS manv varchar,
    ADD COLUMN IF NOT EXISTS loai varchar,
    ADD COLUMN IF NOT EXISTS mabn varchar,
    ADD COLUMN IF NOT EXISTS maba varchar,
    ADD COLUMN IF NOT EXISTS oid serial,
    ADD COLUMN IF NOT EXISTS phauthuat numeric,
    ADD COLUMN IF NOT EXISTS makb varchar,
    ADD COLUMN IF NOT EXISTS maloai varchar,
    ADD COLUMN IF NOT EXISTS thangkt varchar,
    ADD COLUMN IF NOT EXISTS namkt varchar,
    ADD COLUMN IF NOT EXISTS noitru numeric;
CREATE TABLE IF NOT EXISTS current.hoichan ();
ALTER TABLE current.hoichan
    ADD COLUMN IF NOT EXISTS mabs varchar,
    ADD COLUMN IF NOT EXISTS mact varchar,
    ADD COLUMN IF NOT EXISTS matk varchar,
    ADD COLUMN IF NOT EXISTS mabn varchar,
    ADD COLUMN IF NOT EXISTS maba varchar,
    ADD COLUMN IF NOT EXISTS makb varchar,
    ADD COLUMN IF NOT EXISTS id varchar,
    ADD COLUMN IF NOT EXISTS ngay timestamp,
    ADD COLUMN IF NOT EXISTS hoptai varchar,
    ADD COLUMN IF NOT EXISTS tdhoichan varchar,
    ADD COLUMN IF NOT EXISTS ychoichan varchar,
    ADD COLUMN IF NOT EXISTS kqcdoan varchar,
    ADD COLUMN IF NOT EXISTS kqcdoanp varchar,
    ADD COLUMN IF NOT EXISTS tiensu varchar,
    ADD COLUMN IF NOT EXISTS tinhtrang numeric,
    ADD COLUMN IF NOT EXISTS chandoantd varchar,
    ADD COLUMN IF NOT EXISTS dienbien varchar,
    ADD COLUMN IF NOT EXISTS nguyennhan varchar,
    ADD COLUMN IF NOT EXISTS huongdt varchar,
    ADD COLUMN IF NOT EXISTS chamsoc varchar,
    ADD COLUMN IF NOT EXISTS ketluan varchar;
CREATE TABLE IF NOT EXISTS current.khambenh ();
ALTER TABLE current.khambenh
    ADD COLUMN IF NOT EXISTS mabn varchar,
    ADD COLUMN IF NOT EXISTS makb varchar,
    ADD COLUMN IF NOT EXISTS manv varchar,
    ADD COLUMN IF NOT EXISTS maicd varchar,
    ADD COLUMN IF NOT EXISTS kqcdoan varchar,
    ADD COLUMN IF NOT EXISTS ngaykcb timestamp;
CREATE TABLE IF NOT EXISTS current.phauthuat ();
ALTER TABLE current.phauthuat
    ADD COLUMN IF NOT EXISTS macls varchar,
    ADD COLUMN IF NOT EXISTS id varchar,
    ADD COLUMN IF NOT EXISTS madv varchar,
    ADD COLUMN IF NOT EXISTS mabn varchar,
    ADD COLUMN IF NOT EXISTS maba varchar,
    ADD COLUMN IF NOT EXISTS ngaygiobd timestamp,
    ADD COLUMN IF NOT EXISTS maloai varchar,
    ADD COLUMN IF NOT EXISTS mast varchar,
    ADD COLUMN IF NOT EXISTS makb varchar,
    ADD COLUMN IF NOT EXISTS thangkt varchar,
    ADD COLUMN IF NOT EXISTS namkt varchar,
    ADD COLUMN IF NOT EXISTS ngaygiokt timestamp,
    ADD COLUMN IF NOT EXISTS maicd varchar,
    ADD COLUMN IF NOT EXISTS kqcdoan varchar,
    ADD COLUMN IF NOT EXISTS maicdt varchar,
    ADD COLUMN IF NOT EXISTS kqcdoant varchar,
    ADD COLUMN IF NOT EXISTS maicds varchar,
    ADD COLUMN IF NOT EXISTS kqcdoans varchar,
    ADD COLUMN IF NOT EXISTS tinhhinhpt integer,
    ADD COLUMN IF NOT EXISTS mappvc varchar,
    ADD COLUMN IF NOT EXISTS vitri varchar,
    ADD COLUMN IF NOT EXISTS luocdo varchar,
    ADD COLUMN IF NOT EXISTS manv1 varchar,
    ADD COLUMN IF NOT EXISTS danluu varchar,
    ADD COLUMN IF NOT EXISTS manv2 varchar,
    ADD COLUMN IF NOT EXISTS bac varchar,
    ADD COLUMN IF NOT EXISTS ngayrutchi date,
    ADD COLUMN IF NOT EXISTS ngaycatchi date,
    ADD COLUMN IF NOT EXISTS matb varchar,
    ADD COLUMN IF NOT EXISTS mappdt varchar,
    ADD COLUMN IF NOT EXISTS khac varchar,
    ADD COLUMN IF NOT EXISTS trinhtu varchar,
    ADD COLUMN IF NOT EXISTS taikhoan varchar,
    ADD COLUMN IF NOT EXISTS mahsba varchar,
    ADD COLUMN IF NOT EXISTS matgtv varchar,
    ADD COLUMN IF NOT EXISTS tenmay varchar,
    ADD COLUMN IF NOT EXISTS path varchar,
    ADD COLUMN IF NOT EXISTS mamay varchar,
    ADD COLUMN IF NOT EXISTS maicdpt varchar,
    ADD COLUMN IF NOT EXISTS maicdps varchar,
    ADD COLUMN IF NOT EXISTS kqcdoanpt varchar,
    ADD COLUMN IF NOT EXISTS kqcdoanps varchar,
    ADD COLUMN IF NOT EXISTS nhommau varchar,
    ADD COLUMN IF NOT EXISTS rh varchar,
    ADD COLUMN IF NOT EXISTS ghichu varchar;
CREATE TABLE IF NOT EXISTS current.psdangky ();
ALTER TABLE current.psdangky
    ADD COLUMN IF NOT EXISTS mabn varchar,
    ADD COLUMN IF NOT EXISTS maba varchar,
    ADD COLUMN IF NOT EXISTS cannang numeric,
    ADD COLUMN IF NOT EXISTS tuoi varchar,
    ADD COLUMN IF NOT EXISTS dvttuoi numeric;
ALTER TABLE current.pshdxn
    ADD COLUMN IF NOT EXISTS toatutruc numeric,
    ADD COLUMN IF NOT EXISTS thanhtoan varchar,
    ADD COLUMN IF NOT EXISTS ngayhd timestamp,
    ADD COLUMN IF NOT EXISTS noitru numeric,
    ADD COLUMN IF NOT EXISTS tutruc varchar,
    ADD COLUMN IF NOT EXISTS madv varchar,
    ADD COLUMN IF NOT EXISTS soctnb varchar;
CREATE TABLE IF NOT EXISTS current.qtdieutri ();
ALTER TABLE current.qtdieutri
    ADD COLUMN IF NOT EXISTS mabn varchar,
    ADD COLUMN IF NOT EXISTS iddienbien varchar,
    ADD COLUMN IF NOT EXISTS maba varchar,
    ADD COLUMN IF NOT EXISTS ngaygio timestamp,
    ADD COLUMN IF NOT EXISTS makb varchar,
    ADD COLUMN IF NOT EXISTS ma_giuong varchar,
    ADD COLUMN IF NOT EXISTS manv varchar;
ALTER TABLE current.system
    ADD COLUMN IF NOT EXISTS anh varchar;
ALTER TABLE current.thangkt
    ADD COLUMN IF NOT EXISTS ngaybd date,
    ADD COLUMN IF NOT EXISTS ngaykt date;
CREATE TABLE IF NOT EXISTS current.ttcon ();
ALTER TABLE current.ttcon
    ADD COLUMN IF NOT EXISTS mabnme varchar,
    ADD COLUMN IF NOT EXISTS mabame varchar,
    ADD COLUMN IF NOT EXISTS hienthi numeric,
    ADD COLUMN IF NOT EXISTS sksp varchar,
    ADD COLUMN IF NOT EXISTS nguoidd varchar,
    ADD COLUMN IF NOT EXISTS maba varchar,
    ADD COLUMN IF NOT EXISTS ngaysinh timestamp,
    ADD COLUMN IF NOT EXISTS cannang numeric,
    ADD COLUMN IF NOT EXISTS gioitinh numeric,
    ADD COLUMN IF NOT EXISTS chieucao numeric,
    ADD COLUMN IF NOT EXISTS suckhoe varchar,
    ADD COLUMN IF NOT EXISTS conthumay numeric,
    ADD COLUMN IF NOT EXISTS loaitt numeric;
CREATE TABLE IF NOT EXISTS store.bnnoitru ();
ALTER TABLE store.bnnoitru
    ADD COLUMN IF NOT EXISTS mabn varchar,
    ADD COLUMN IF NOT EXISTS makb varchar,
    ADD COLUMN IF NOT EXISTS maba varchar,
    ADD COLUMN IF NOT EXISTS ravien numeric,
    ADD COLUMN IF NOT EXISTS ngayvv timestamp,
    ADD COLUMN IF NOT EXISTS madv varchar,
    ADD COLUMN IF NOT EXISTS sogiuong varchar,
    ADD COLUMN IF NOT EXISTS ngaydkchuyen timestamp,
    ADD COLUMN IF NOT EXISTS magiuong_tb varchar,
    ADD COLUMN IF NOT EXISTS makhoaden varchar,
    ADD COLUMN IF NOT EXISTS tinhtrangbn varchar,
    ADD COLUMN IF NOT EXISTS maicd varchar,
    ADD COLUMN IF NOT EXISTS thongbao varchar,
    ADD COLUMN IF NOT EXISTS kqcdoan varchar,
    ADD COLUMN IF NOT EXISTS namsinh numeric,
    ADD COLUMN IF NOT EXISTS namvien numeric,
    ADD COLUMN IF NOT EXISTS kqcdoanp varchar;
CREATE TABLE IF NOT EXISTS store.chidinhcls ();
ALTER TABLE store.chidinhcls
    ADD COLUMN IF NOT EXISTS macls varchar,
    ADD COLUMN IF NOT EXISTS mabn varchar,
    ADD COLUMN IF NOT EXISTS makb varchar,
    ADD COLUMN IF NOT EXISTS maba varchar,
    ADD COLUMN IF NOT EXISTS ngaykcb timestamp,
    ADD COLUMN IF NOT EXISTS madt varchar,
    ADD COLUMN IF NOT EXISTS id varchar,
    ADD COLUMN IF NOT EXISTS dalappttt numeric,
    ADD COLUMN IF NOT EXISTS dath numeric,
    ADD COLUMN IF NOT EXISTS manv varchar,
    ADD COLUMN IF NOT EXISTS soluong numeric,
    ADD COLUMN IF NOT EXISTS dongia numeric,
    ADD COLUMN IF NOT EXISTS thanhtien numeric,
    ADD COLUMN IF NOT EXISTS thangkt varchar,
    ADD COLUMN IF NOT EXISTS namkt varchar,
    ADD COLUMN IF NOT EXISTS noitru numeric,
    ADD COLUMN IF NOT EXISTS xoa numeric,
    ADD COLUMN IF NOT EXISTS dathu numeric,
    ADD COLUMN IF NOT EXISTS dain numeric,
    ADD COLUMN IF NOT EXISTS dichvu numeric,
    ADD COLUMN IF NOT EXISTS bhyt numeric,
    ADD COLUMN IF NOT EXISTS giabh numeric,
    ADD COLUMN IF NOT EXISTS mathe varchar,
    ADD COLUMN IF NOT EXISTS madv varchar,
    ADD COLUMN IF NOT EXISTS ngayxoa timestamp,
    ADD COLUMN IF NOT EXISTS ngaycd timestamp,
    ADD COLUMN IF NOT EXISTS chenhlech numeric,
    ADD COLUMN IF NOT EXISTS thuphi numeric,
    ADD COLUMN IF NOT EXISTS iddienbien varchar,
    ADD COLUMN IF NOT EXISTS idchidinh varchar,
    ADD COLUMN IF NOT EXISTS taikhoan varchar,
    ADD COLUMN IF NOT EXISTS tile numeric,
    ADD COLUMN IF NOT EXISTS giabhdm numeric,
    ADD COLUMN IF NOT EXISTS ngaykq timestamp,
    ADD COLUMN IF NOT EXISTS ma_giuong varchar,
    ADD COLUMN IF NOT EXISTS tenmay varchar,
    ADD COLUMN IF NOT EXISTS maicd varchar,
    ADD COLUMN IF NOT EXISTS kqcdoan varchar,
    ADD COLUMN IF NOT EXISTS maphong varchar,
    ADD COLUMN IF NOT EXISTS madv_dichvu varchar,
    ADD COLUMN IF NOT EXISTS miengiam numeric,
    ADD COLUMN IF NOT EXISTS ptmiengiam numeric,
    ADD COLUMN IF NOT EXISTS thanhtienmg numeric,
    ADD COLUMN IF NOT EXISTS tinhtrang numeric,
    ADD COLUMN IF NOT EXISTS travedieutri numeric,
    ADD COLUMN IF NOT EXISTS buong varchar,
    ADD COLUMN IF NOT EXISTS sogiuong varchar,
    ADD COLUMN IF NOT EXISTS toacon numeric,
    ADD COLUMN IF NOT EXISTS macon varchar,
    ADD COLUMN IF NOT EXISTS dongiausd numeric,
    ADD COLUMN IF NOT EXISTS thanhtienusd numeric,
    ADD COLUMN IF NOT EXISTS tygia numeric,
    ADD COLUMN IF NOT EXISTS ktcao numeric,
    ADD COLUMN IF NOT EXISTS ldanh numeric,
    ADD COLUMN IF NOT EXISTS pttraituyen numeric,
    ADD COLUMN IF NOT EXISTS chiphint numeric,
    ADD COLUMN IF NOT EXISTS tenclsphu varchar,
    ADD COLUMN IF NOT EXISTS maicdp varchar,
    ADD COLUMN IF NOT EXISTS sophong varchar,
    ADD COLUMN IF NOT EXISTS stt_led numeric,
    ADD COLUMN IF NOT EXISTS dinhsuat numeric,
    ADD COLUMN IF NOT EXISTS sdnguonkhac numeric,
    ADD COLUMN IF NOT EXISTS mayhct varchar,
    ADD COLUMN IF NOT EXISTS tenyhct varchar,
    ADD COLUMN IF NOT EXISTS kqcdoanp varchar,
    ADD COLUMN IF NOT EXISTS idpacs varchar;
CREATE TABLE IF NOT EXISTS store.ekippt ();
ALTER TABLE store.ekippt
    ADD COLUMN IF NOT EXISTS id varchar,
    ADD COLUMN IF NOT EXISTS manv varchar,
    ADD COLUMN IF NOT EXISTS loai varchar,
    ADD COLUMN IF NOT EXISTS mabn varchar,
    ADD COLUMN IF NOT EXISTS maba varchar,
    ADD COLUMN IF NOT EXISTS oid serial,
    ADD COLUMN IF NOT EXISTS phauthuat numeric,
    ADD COLUMN IF NOT EXISTS makb varchar,
    ADD COLUMN IF NOT EXISTS maloai varchar,
    ADD COLUMN IF NOT EXISTS thangkt varchar,
    ADD COLUMN IF NOT EXISTS namkt varchar,
    ADD COLUMN IF NOT EXISTS noitru numeric;
CREATE TABLE IF NOT EXISTS store.phauthuat ();
ALTER TABLE store.phauthuat
    ADD COLUMN IF NOT EXISTS manv1 varchar,
    ADD COLUMN IF NOT EXISTS madv varchar,
    ADD COLUMN IF NOT EXISTS mabn varchar,
    ADD COLUMN IF NOT EXISTS macls varchar,
    ADD COLUMN IF NOT EXISTS manv2 varchar,
    ADD COLUMN IF NOT EXISTS maba varchar,
    ADD COLUMN IF NOT EXISTS ngaygiobd timestamp,
    ADD COLUMN IF NOT EXISTS mast varchar,
    ADD COLUMN IF NOT EXISTS makb varchar,
    ADD COLUMN IF NOT EXISTS id varchar,
    ADD COLUMN IF NOT EXISTS mappdt varchar,
    ADD COLUMN IF NOT EXISTS ngaygiokt timestamp,
    ADD COLUMN IF NOT EXISTS matb varchar,
    ADD COLUMN IF NOT EXISTS maicd varchar,
    ADD COLUMN IF NOT EXISTS matgtv varchar,
    ADD COLUMN IF NOT EXISTS kqcdoan varchar,
    ADD COLUMN IF NOT EXISTS maloai varchar,
    ADD COLUMN IF NOT EXISTS maicdt varchar,
    ADD COLUMN IF NOT EXISTS mappvc varchar,
    ADD COLUMN IF NOT EXISTS kqcdoant varchar,
    ADD COLUMN IF NOT EXISTS mamay varchar,
    ADD COLUMN IF NOT EXISTS maicds varchar,
    ADD COLUMN IF NOT EXISTS path varchar,
    ADD COLUMN IF NOT EXISTS kqcdoans varchar,
    ADD COLUMN IF NOT EXISTS maicdpt varchar,
    ADD COLUMN IF NOT EXISTS tinhhinhpt integer,
    ADD COLUMN IF NOT EXISTS maicdps varchar,
    ADD COLUMN IF NOT EXISTS vitri varchar,
    ADD COLUMN IF NOT EXISTS kqcdoanpt varchar,
    ADD COLUMN IF NOT EXISTS luocdo varchar,
    ADD COLUMN IF NOT EXISTS kqcdoanps varchar,
    ADD COLUMN IF NOT EXISTS danluu varchar,
    ADD COLUMN IF NOT EXISTS nhommau varchar,
    ADD COLUMN IF NOT EXISTS bac varchar,
    ADD COLUMN IF NOT EXISTS rh varchar,
    ADD COLUMN IF NOT EXISTS ngayrutchi date,
    ADD COLUMN IF NOT EXISTS ngaycatchi date,
    ADD COLUMN IF NOT EXISTS khac varchar,
    ADD COLUMN IF NOT EXISTS trinhtu varchar,
    ADD COLUMN IF NOT EXISTS taikhoan varchar,
    ADD COLUMN IF NOT EXISTS mahsba varchar,
    ADD COLUMN IF NOT EXISTS tenmay varchar,
    ADD COLUMN IF NOT EXISTS thangkt varchar,
    ADD COLUMN IF NOT EXISTS namkt varchar,
    ADD COLUMN IF NOT EXISTS ghichu varchar;

-- issue 9: TKChiPhiDieuTri, TongKetChiPhiAdapter, BaoCaoNoiTru, BLTaiNanThuongTich
-- current.sumtext(text): the texts of a group joined (each already ends with its separator)
CREATE OR REPLACE FUNCTION current.sumtext_concat(text, text) RETURNS text
    AS 'SELECT coalesce($1, '''') || coalesce($2, '''')' LANGUAGE sql IMMUTABLE;
CREATE OR REPLACE AGGREGATE current.sumtext(text) (SFUNC = current.sumtext_concat, STYPE = text);
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS cv2384 integer, ADD COLUMN IF NOT EXISTS luongtt numeric, ADD COLUMN IF NOT EXISTS mabvdk varchar,
    ADD COLUMN IF NOT EXISTS macc varchar, ADD COLUMN IF NOT EXISTS makq varchar, ADD COLUMN IF NOT EXISTS manoicap varchar,
    ADD COLUMN IF NOT EXISTS mattdt varchar, ADD COLUMN IF NOT EXISTS maxt varchar, ADD COLUMN IF NOT EXISTS mayhct varchar,
    ADD COLUMN IF NOT EXISTS mienchitra numeric, ADD COLUMN IF NOT EXISTS namkt varchar, ADD COLUMN IF NOT EXISTS ngaybd timestamp,
    ADD COLUMN IF NOT EXISTS ngaykt timestamp, ADD COLUMN IF NOT EXISTS ngaytachthe timestamp, ADD COLUMN IF NOT EXISTS ptngansach numeric,
    ADD COLUMN IF NOT EXISTS ptthu integer, ADD COLUMN IF NOT EXISTS soluu integer, ADD COLUMN IF NOT EXISTS tenyhct varchar,
    ADD COLUMN IF NOT EXISTS thangkt varchar, ADD COLUMN IF NOT EXISTS themoi integer, ADD COLUMN IF NOT EXISTS tienhotro numeric,
    ADD COLUMN IF NOT EXISTS tienthu numeric, ADD COLUMN IF NOT EXISTS tienthu_ktc integer, ADD COLUMN IF NOT EXISTS tuyen integer,
    ADD COLUMN IF NOT EXISTS tuyenbv integer, ADD COLUMN IF NOT EXISTS vanchuyen integer;
ALTER TABLE current.chidinhcls ADD COLUMN IF NOT EXISTS bhyt integer, ADD COLUMN IF NOT EXISTS chenhlech numeric, ADD COLUMN IF NOT EXISTS chiphint numeric,
    ADD COLUMN IF NOT EXISTS dain integer, ADD COLUMN IF NOT EXISTS dath integer, ADD COLUMN IF NOT EXISTS dathu integer,
    ADD COLUMN IF NOT EXISTS dichvu numeric, ADD COLUMN IF NOT EXISTS giabh numeric, ADD COLUMN IF NOT EXISTS giabhdm numeric,
    ADD COLUMN IF NOT EXISTS id varchar, ADD COLUMN IF NOT EXISTS iddienbien varchar, ADD COLUMN IF NOT EXISTS intoadieutri integer,
    ADD COLUMN IF NOT EXISTS ktcao integer, ADD COLUMN IF NOT EXISTS macon varchar, ADD COLUMN IF NOT EXISTS madt varchar,
    ADD COLUMN IF NOT EXISTS manv varchar, ADD COLUMN IF NOT EXISTS maphong varchar, ADD COLUMN IF NOT EXISTS mathe varchar,
    ADD COLUMN IF NOT EXISTS miengiam numeric, ADD COLUMN IF NOT EXISTS namkt varchar, ADD COLUMN IF NOT EXISTS noitru integer,
    ADD COLUMN IF NOT EXISTS ptmiengiam numeric, ADD COLUMN IF NOT EXISTS pttraituyen numeric, ADD COLUMN IF NOT EXISTS soct varchar,
    ADD COLUMN IF NOT EXISTS taikhoan varchar, ADD COLUMN IF NOT EXISTS tamin integer, ADD COLUMN IF NOT EXISTS thangkt varchar,
    ADD COLUMN IF NOT EXISTS thanhtien numeric, ADD COLUMN IF NOT EXISTS thanhtienmg numeric, ADD COLUMN IF NOT EXISTS thuphi integer,
    ADD COLUMN IF NOT EXISTS tile numeric, ADD COLUMN IF NOT EXISTS toacon integer;
ALTER TABLE current.chungtu ADD COLUMN IF NOT EXISTS api integer, ADD COLUMN IF NOT EXISTS dathu integer, ADD COLUMN IF NOT EXISTS intoadieutri integer,
    ADD COLUMN IF NOT EXISTS macon varchar, ADD COLUMN IF NOT EXISTS madt varchar, ADD COLUMN IF NOT EXISTS mathe varchar,
    ADD COLUMN IF NOT EXISTS tamin integer, ADD COLUMN IF NOT EXISTS thanhtoan varchar;
CREATE TABLE IF NOT EXISTS current.congno ();
ALTER TABLE current.congno ADD COLUMN IF NOT EXISTS chi numeric, ADD COLUMN IF NOT EXISTS maba varchar, ADD COLUMN IF NOT EXISTS mabn varchar,
    ADD COLUMN IF NOT EXISTS miengiam numeric, ADD COLUMN IF NOT EXISTS tamung numeric, ADD COLUMN IF NOT EXISTS thu numeric,
    ADD COLUMN IF NOT EXISTS xoa integer;
ALTER TABLE current.dmbenhnhan ADD COLUMN IF NOT EXISTS giayks varchar;
CREATE TABLE IF NOT EXISTS current.dmchucai ();
ALTER TABLE current.dmchucai ADD COLUMN IF NOT EXISTS macc varchar, ADD COLUMN IF NOT EXISTS maql varchar, ADD COLUMN IF NOT EXISTS mathe varchar,
    ADD COLUMN IF NOT EXISTS moi integer, ADD COLUMN IF NOT EXISTS ptthu numeric, ADD COLUMN IF NOT EXISTS vanchuyen integer;
ALTER TABLE current.dmcls ADD COLUMN IF NOT EXISTS bhyt integer, ADD COLUMN IF NOT EXISTS giabh numeric, ADD COLUMN IF NOT EXISTS giabh03 numeric,
    ADD COLUMN IF NOT EXISTS giadan numeric, ADD COLUMN IF NOT EXISTS giadan03 numeric, ADD COLUMN IF NOT EXISTS giadv numeric,
    ADD COLUMN IF NOT EXISTS giadv03 numeric, ADD COLUMN IF NOT EXISTS ktcao integer, ADD COLUMN IF NOT EXISTS laybo integer,
    ADD COLUMN IF NOT EXISTS macha varchar, ADD COLUMN IF NOT EXISTS maloai varchar, ADD COLUMN IF NOT EXISTS maloaipt varchar;
CREATE TABLE IF NOT EXISTS current.dmgioitinh ();
ALTER TABLE current.dmgioitinh ADD COLUMN IF NOT EXISTS gioitinh varchar, ADD COLUMN IF NOT EXISTS id integer;
CREATE TABLE IF NOT EXISTS current.dmhsba ();
ALTER TABLE current.dmhsba ADD COLUMN IF NOT EXISTS mahsba varchar, ADD COLUMN IF NOT EXISTS tenhsba varchar;
CREATE TABLE IF NOT EXISTS current.dmhuyen ();
ALTER TABLE current.dmhuyen ADD COLUMN IF NOT EXISTS mahuyen varchar, ADD COLUMN IF NOT EXISTS matinh varchar, ADD COLUMN IF NOT EXISTS tenhuyen varchar;
CREATE TABLE IF NOT EXISTS current.dmketqua ();
ALTER TABLE current.dmketqua ADD COLUMN IF NOT EXISTS cong integer, ADD COLUMN IF NOT EXISTS makq varchar, ADD COLUMN IF NOT EXISTS tenkq varchar;
ALTER TABLE current.dmkho ADD COLUMN IF NOT EXISTS bhyt integer;
CREATE TABLE IF NOT EXISTS current.dmkhocls ();
ALTER TABLE current.dmkhocls ADD COLUMN IF NOT EXISTS diengiai varchar, ADD COLUMN IF NOT EXISTS kho varchar;
ALTER TABLE current.dmkhocp ADD COLUMN IF NOT EXISTS khoaduoc integer, ADD COLUMN IF NOT EXISTS loai integer;
CREATE TABLE IF NOT EXISTS current.dmloaibv ();
ALTER TABLE current.dmloaibv ADD COLUMN IF NOT EXISTS maloai varchar, ADD COLUMN IF NOT EXISTS ptthanhtoan numeric;
CREATE TABLE IF NOT EXISTS current.dmloaicls ();
ALTER TABLE current.dmloaicls ADD COLUMN IF NOT EXISTS kho varchar, ADD COLUMN IF NOT EXISTS maloai varchar, ADD COLUMN IF NOT EXISTS tenloai varchar;
CREATE TABLE IF NOT EXISTS current.dmloaipt ();
ALTER TABLE current.dmloaipt ADD COLUMN IF NOT EXISTS maloai varchar, ADD COLUMN IF NOT EXISTS tenloai varchar;
ALTER TABLE current.dmnhanvien ADD COLUMN IF NOT EXISTS chuky varchar;
CREATE TABLE IF NOT EXISTS current.dmphong ();
ALTER TABLE current.dmphong ADD COLUMN IF NOT EXISTS maphong varchar;
CREATE TABLE IF NOT EXISTS current.dmplbenh ();
ALTER TABLE current.dmplbenh ADD COLUMN IF NOT EXISTS mapl varchar, ADD COLUMN IF NOT EXISTS tenpl varchar;
CREATE TABLE IF NOT EXISTS current.dmppvc ();
ALTER TABLE current.dmppvc ADD COLUMN IF NOT EXISTS diengiai varchar, ADD COLUMN IF NOT EXISTS mappvc varchar;
ALTER TABLE current.dmthuoc ADD COLUMN IF NOT EXISTS dachat integer, ADD COLUMN IF NOT EXISTS hamluong varchar, ADD COLUMN IF NOT EXISTS kho varchar,
    ADD COLUMN IF NOT EXISTS khoql varchar, ADD COLUMN IF NOT EXISTS manhom varchar, ADD COLUMN IF NOT EXISTS stent numeric,
    ADD COLUMN IF NOT EXISTS t_trantt integer, ADD COLUMN IF NOT EXISTS tenhc varchar, ADD COLUMN IF NOT EXISTS thuock integer,
    ADD COLUMN IF NOT EXISTS thuocsd integer;
CREATE TABLE IF NOT EXISTS current.dmtinh ();
ALTER TABLE current.dmtinh ADD COLUMN IF NOT EXISTS matinh varchar, ADD COLUMN IF NOT EXISTS tentinh varchar;
CREATE TABLE IF NOT EXISTS current.dmttdt ();
ALTER TABLE current.dmttdt ADD COLUMN IF NOT EXISTS diengiai varchar, ADD COLUMN IF NOT EXISTS mattdt varchar;
CREATE TABLE IF NOT EXISTS current.dmxa ();
ALTER TABLE current.dmxa ADD COLUMN IF NOT EXISTS mahuyen varchar, ADD COLUMN IF NOT EXISTS maxa varchar, ADD COLUMN IF NOT EXISTS tenxa varchar;
ALTER TABLE current.dmxutri ADD COLUMN IF NOT EXISTS cong integer;
CREATE TABLE IF NOT EXISTS current.ekippt ();
ALTER TABLE current.ekippt ADD COLUMN IF NOT EXISTS id varchar, ADD COLUMN IF NOT EXISTS manv varchar, ADD COLUMN IF NOT EXISTS namkt varchar,
    ADD COLUMN IF NOT EXISTS oid serial, ADD COLUMN IF NOT EXISTS phauthuat integer, ADD COLUMN IF NOT EXISTS thangkt varchar;
ALTER TABLE current.phauthuat ADD COLUMN IF NOT EXISTS ghichu varchar, ADD COLUMN IF NOT EXISTS kqcdoanps varchar, ADD COLUMN IF NOT EXISTS kqcdoans varchar,
    ADD COLUMN IF NOT EXISTS madv varchar, ADD COLUMN IF NOT EXISTS maicds varchar, ADD COLUMN IF NOT EXISTS maloai varchar,
    ADD COLUMN IF NOT EXISTS manv1 varchar, ADD COLUMN IF NOT EXISTS mappvc varchar, ADD COLUMN IF NOT EXISTS namkt varchar,
    ADD COLUMN IF NOT EXISTS thangkt varchar;
CREATE TABLE IF NOT EXISTS current.plbenhkhoa ();
ALTER TABLE current.plbenhkhoa ADD COLUMN IF NOT EXISTS madv varchar, ADD COLUMN IF NOT EXISTS maicd varchar, ADD COLUMN IF NOT EXISTS mapl varchar;
ALTER TABLE current.psdangky ADD COLUMN IF NOT EXISTS luongtt numeric, ADD COLUMN IF NOT EXISTS mabvdk varchar, ADD COLUMN IF NOT EXISTS madt varchar,
    ADD COLUMN IF NOT EXISTS tienthu numeric;
ALTER TABLE current.pshdxn ADD COLUMN IF NOT EXISTS bhyt integer, ADD COLUMN IF NOT EXISTS giabhyt numeric, ADD COLUMN IF NOT EXISTS intoadieutri integer,
    ADD COLUMN IF NOT EXISTS khoaso integer, ADD COLUMN IF NOT EXISTS macon varchar, ADD COLUMN IF NOT EXISTS maphong varchar,
    ADD COLUMN IF NOT EXISTS mathe varchar, ADD COLUMN IF NOT EXISTS soctvp varchar, ADD COLUMN IF NOT EXISTS tamin integer,
    ADD COLUMN IF NOT EXISTS thanhtienbhyt numeric, ADD COLUMN IF NOT EXISTS thuock integer, ADD COLUMN IF NOT EXISTS toacon integer,
    ADD COLUMN IF NOT EXISTS toatutruc integer;
ALTER TABLE current.tainan ADD COLUMN IF NOT EXISTS mahsba varchar;
CREATE TABLE IF NOT EXISTS current.thuchi ();
ALTER TABLE current.thuchi ADD COLUMN IF NOT EXISTS khct integer, ADD COLUMN IF NOT EXISTS loai integer, ADD COLUMN IF NOT EXISTS lydo varchar,
    ADD COLUMN IF NOT EXISTS mabn varchar, ADD COLUMN IF NOT EXISTS makb varchar, ADD COLUMN IF NOT EXISTS ngayct timestamp,
    ADD COLUMN IF NOT EXISTS nguoigiao varchar, ADD COLUMN IF NOT EXISTS quyen varchar, ADD COLUMN IF NOT EXISTS soct varchar,
    ADD COLUMN IF NOT EXISTS taikhoan varchar, ADD COLUMN IF NOT EXISTS thucthu numeric, ADD COLUMN IF NOT EXISTS xoa integer;
ALTER TABLE current.ttcon ADD COLUMN IF NOT EXISTS diachi varchar, ADD COLUMN IF NOT EXISTS dvtuoi integer, ADD COLUMN IF NOT EXISTS giayks varchar,
    ADD COLUMN IF NOT EXISTS gioitinh integer, ADD COLUMN IF NOT EXISTS hoten varchar, ADD COLUMN IF NOT EXISTS kqcdoan varchar,
    ADD COLUMN IF NOT EXISTS kqcdoanp varchar, ADD COLUMN IF NOT EXISTS loaitt integer, ADD COLUMN IF NOT EXISTS mabnme varchar,
    ADD COLUMN IF NOT EXISTS mabvdk varchar, ADD COLUMN IF NOT EXISTS macc varchar, ADD COLUMN IF NOT EXISTS madt varchar,
    ADD COLUMN IF NOT EXISTS maicd varchar, ADD COLUMN IF NOT EXISTS maicdp varchar, ADD COLUMN IF NOT EXISTS makbme varchar,
    ADD COLUMN IF NOT EXISTS manv varchar, ADD COLUMN IF NOT EXISTS mathe varchar, ADD COLUMN IF NOT EXISTS mayhct varchar,
    ADD COLUMN IF NOT EXISTS mienchitra numeric, ADD COLUMN IF NOT EXISTS namsinh integer, ADD COLUMN IF NOT EXISTS ngaybd timestamp,
    ADD COLUMN IF NOT EXISTS ngaykt timestamp, ADD COLUMN IF NOT EXISTS ngaysinh timestamp, ADD COLUMN IF NOT EXISTS ptngansach numeric,
    ADD COLUMN IF NOT EXISTS ptthu integer, ADD COLUMN IF NOT EXISTS tenyhct varchar, ADD COLUMN IF NOT EXISTS tuoi integer,
    ADD COLUMN IF NOT EXISTS tuyen integer, ADD COLUMN IF NOT EXISTS vanchuyen integer;
-- Closed months: each store twin holds the columns of its current table (every section above)
DO $$
DECLARE t text; c record;
BEGIN
    FOREACH t IN ARRAY ARRAY['bnnoitru', 'psdangky', 'chuyenvien', 'chuyenvienlao', 'chuyenphong', 'chidinhcls', 'phauthuat', 'tainan', 'chungtu', 'pshdxn'] LOOP
        EXECUTE format('CREATE TABLE IF NOT EXISTS store.%I ()', t);
        FOR c IN SELECT attname, format_type(atttypid, atttypmod) AS typ FROM pg_attribute
                  WHERE attrelid = ('current.' || t)::regclass AND attnum > 0 AND NOT attisdropped LOOP
            EXECUTE format('ALTER TABLE store.%I ADD COLUMN IF NOT EXISTS %I %s', t, c.attname, c.typ);
        END LOOP;
    END LOOP;
END $$;
