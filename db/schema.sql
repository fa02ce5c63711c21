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

-- issue 3: DmBo, DmCLS, DmLoaiCLS, DmICD, DmNhomICD, ChonICD, DmNhanVien, DmThuoc, DMDoiTuong, BLBenhVien, GetDM, PhacDo, ToaPhacDo, ToaBacSi, CTThuoc, CTThuocBS
-- coalesce under the name the SQL calls (current.isnull(ls.macha,''), current.isnull(thuoc.xoa, 0))
CREATE OR REPLACE FUNCTION current.isnull(anycompatible, anycompatible) RETURNS anycompatible
    AS 'SELECT COALESCE($1, $2)' LANGUAGE sql IMMUTABLE;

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
ALTER TABLE current.dmdoituong ADD COLUMN IF NOT EXISTS xoa numeric;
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
