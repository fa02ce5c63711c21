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

-- issue 6: ChiDinhCLS, CLs_TMO, HDXN, BLShowPT, PhauThuat (jobs 36-40)
-- Orders of services, ward service documents, surgery lists and records; store.* are the closed-month twins.
CREATE OR REPLACE FUNCTION current.isnull(anycompatible, anycompatible) RETURNS anycompatible AS 'SELECT COALESCE($1, $2)' LANGUAGE sql IMMUTABLE;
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
