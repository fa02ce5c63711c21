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
    ADD COLUMN IF NOT EXISTS mabvkb varchar, ADD COLUMN IF NOT EXISTS manoigt varchar, ADD COLUMN IF NOT EXISTS thetam varchar,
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
    ADD COLUMN IF NOT EXISTS mabvkb varchar, ADD COLUMN IF NOT EXISTS manoigt varchar, ADD COLUMN IF NOT EXISTS thetam varchar,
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
    ADD COLUMN IF NOT EXISTS kho varchar, ADD COLUMN IF NOT EXISTS trisobt numeric, ADD COLUMN IF NOT EXISTS ketqua varchar,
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
    ADD COLUMN IF NOT EXISTS kho varchar, ADD COLUMN IF NOT EXISTS trisobt numeric, ADD COLUMN IF NOT EXISTS ketqua varchar,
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
