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

-- issue 10: ChuyenVien, DsChuyenVien, ChuyenKhoa, XuatDieuVe, TronVien, TuVong, HenRaVien, GiayChungSinh
-- thang holds 'MM/yyyy' where adapters pass the working month as thang/nam (CheckKetChuyen(strThangLV))

CREATE TABLE IF NOT EXISTS current.bnnoitru ();
ALTER TABLE current.bnnoitru ADD COLUMN IF NOT EXISTS mabn varchar(20), ADD COLUMN IF NOT EXISTS maba varchar(20), ADD COLUMN IF NOT EXISTS makb varchar(20),
    ADD COLUMN IF NOT EXISTS madv varchar(20), ADD COLUMN IF NOT EXISTS maphong varchar(20), ADD COLUMN IF NOT EXISTS sogiuong varchar(20), ADD COLUMN IF NOT EXISTS buong varchar(20),
    ADD COLUMN IF NOT EXISTS madt varchar(20), ADD COLUMN IF NOT EXISTS mathe varchar(30), ADD COLUMN IF NOT EXISTS manv varchar(20), ADD COLUMN IF NOT EXISTS mahsba varchar(30),
    ADD COLUMN IF NOT EXISTS ngayvv timestamp, ADD COLUMN IF NOT EXISTS ngayrv timestamp, ADD COLUMN IF NOT EXISTS ngayvao date, ADD COLUMN IF NOT EXISTS ngaykcb timestamp,
    ADD COLUMN IF NOT EXISTS namvien integer, ADD COLUMN IF NOT EXISTS ravien integer, ADD COLUMN IF NOT EXISTS thangrv varchar(2), ADD COLUMN IF NOT EXISTS namrv varchar(4),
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
    ADD COLUMN IF NOT EXISTS loaiqh varchar(50), ADD COLUMN IF NOT EXISTS hotenqh varchar(200), ADD COLUMN IF NOT EXISTS diachiqh varchar(500), ADD COLUMN IF NOT EXISTS namsinhqh varchar(10),
    ADD COLUMN IF NOT EXISTS tuoiqh varchar(10), ADD COLUMN IF NOT EXISTS dienthoaiqh varchar(20), ADD COLUMN IF NOT EXISTS cmndqh varchar(20);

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

-- Next document number of a month, machine and kind: the stt kept in capsoct plus one
CREATE OR REPLACE FUNCTION current.generatesohd(p_thangkt text, p_namkt text, p_tenmay text, p_loaixn text, p_maloai text) RETURNS text AS $$
    SELECT (COALESCE(max(stt), 0) + 1)::text FROM current.capsoct
     WHERE thangkt = p_thangkt AND namkt = p_namkt AND upper(tenmay) = upper(p_tenmay) AND upper(loaixn) = upper(p_loaixn)
       AND COALESCE(maloai, '') = COALESCE(p_maloai, '');
$$ LANGUAGE sql;
CREATE OR REPLACE FUNCTION current.reverse(text) RETURNS text AS 'SELECT pg_catalog.reverse($1)' LANGUAGE sql IMMUTABLE;

-- Birth and death certificate books; newborns
CREATE TABLE IF NOT EXISTS current.dmquyencs (quyen varchar(20), kyhieu varchar(20), tuso varchar(6), denso varchar(6), sohientai varchar(6), sudung integer);
CREATE TABLE IF NOT EXISTS current.dmquyentv (LIKE current.dmquyencs);
CREATE TABLE IF NOT EXISTS current.ttcon ();
ALTER TABLE current.ttcon ADD COLUMN IF NOT EXISTS mabame varchar(20), ADD COLUMN IF NOT EXISTS maba varchar(20), ADD COLUMN IF NOT EXISTS quyen varchar(20),
    ADD COLUMN IF NOT EXISTS so varchar(20), ADD COLUMN IF NOT EXISTS xoa integer DEFAULT 0;

-- Closed months: store tables hold the same columns as their current twins
DO $$
DECLARE t text; c record;
BEGIN
    FOREACH t IN ARRAY ARRAY['bnnoitru', 'psdangky', 'chuyenvien', 'chuyenvienlao', 'chuyenphong', 'chungtu', 'pshdxn'] LOOP
        EXECUTE format('CREATE TABLE IF NOT EXISTS store.%I ()', t);
        FOR c IN SELECT attname, format_type(atttypid, atttypmod) AS typ FROM pg_attribute
                  WHERE attrelid = ('current.' || t)::regclass AND attnum > 0 AND NOT attisdropped LOOP
            EXECUTE format('ALTER TABLE store.%I ADD COLUMN IF NOT EXISTS %I %s', t, c.attname, c.typ);
        END LOOP;
    END LOOP;
END $$;

-- issue 9: TKChiPhiDieuTri, TongKetChiPhiAdapter, BaoCaoNoiTru, BLTaiNanThuongTich
-- current.isnull(x, 0) on numeric money columns: the (numeric, integer) twin of the polymorphic one
CREATE OR REPLACE FUNCTION current.isnull(anyelement, anyelement) RETURNS anyelement
    AS 'SELECT coalesce($1, $2)' LANGUAGE sql IMMUTABLE;
CREATE OR REPLACE FUNCTION current.isnull(numeric, integer) RETURNS numeric
    AS 'SELECT coalesce($1, $2)' LANGUAGE sql IMMUTABLE;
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
-- Closed months: store twins of the tables these jobs read by CheckKetChuyen, with the columns above
DO $$
DECLARE t text; c record;
BEGIN
    FOREACH t IN ARRAY ARRAY['bnnoitru', 'psdangky', 'chidinhcls', 'phauthuat', 'tainan', 'chungtu', 'pshdxn'] LOOP
        EXECUTE format('CREATE TABLE IF NOT EXISTS store.%I ()', t);
        FOR c IN SELECT attname, format_type(atttypid, atttypmod) AS typ FROM pg_attribute
                  WHERE attrelid = ('current.' || t)::regclass AND attnum > 0 AND NOT attisdropped LOOP
            EXECUTE format('ALTER TABLE store.%I ADD COLUMN IF NOT EXISTS %I %s', t, c.attname, c.typ);
        END LOOP;
    END LOOP;
END $$;
