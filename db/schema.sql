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

-- current.isnull(value, default), as the SQL calls it
CREATE OR REPLACE FUNCTION current.isnull(anycompatible, anycompatible) RETURNS anycompatible
    LANGUAGE sql IMMUTABLE AS 'SELECT COALESCE($1, $2)';
