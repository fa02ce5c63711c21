-- Schema of dbhospital that the built jobs run on: each table, column and function that
-- their adapters name, typed as the code binds and reads them. Sample rows belong to tests.
-- current: this year's data; store: closed months (the tables the code reads or writes there
-- when CheckKetChuyen finds the month closed); xml130: the insurance XML sending state.
CREATE SCHEMA IF NOT EXISTS current;
CREATE SCHEMA IF NOT EXISTS store;
CREATE SCHEMA IF NOT EXISTS xml130;

CREATE TABLE current.benhan (
    mabn varchar,
    maba varchar,
    makb varchar,
    tomtatkq varchar
);

CREATE TABLE current.bnnoitru (
    mabn varchar(20),
    maba varchar(20),
    tngt integer,
    makb varchar(20),
    madv varchar(20),
    maphong varchar(20),
    sogiuong varchar(20),
    buong varchar(20),
    madt varchar(20),
    mathe varchar(30),
    manv varchar(20),
    mahsba varchar(30),
    ngayvv timestamp,
    ngayrv timestamp,
    ngayvao timestamp,
    ngaykcb timestamp,
    namvien integer DEFAULT 1,
    ravien integer DEFAULT 0,
    thangrv varchar(2),
    namrv varchar(4),
    xoa integer DEFAULT 0,
    dagui integer,
    iddienbien varchar(30),
    namsinh integer,
    maicd varchar(20),
    kqcdoan varchar(500),
    maicdp varchar(200),
    kqcdoanp varchar(1000),
    madvvv varchar(20),
    noigt varchar(200),
    cdoantd varchar(500),
    manvvv varchar(20),
    lydovv varchar(500),
    maicdvv varchar(20),
    kqcdoanvv varchar(500),
    maicdpvv varchar(200),
    kqcdoanpvv varchar(1000),
    tinhtrangvv varchar(500),
    loidan varchar(1000),
    mach numeric,
    huyetap varchar(20),
    nhietdo numeric,
    nhiptho numeric,
    cannang numeric,
    chieucao numeric,
    vongdau numeric,
    vongnguc numeric,
    bansao_cccd integer,
    the_bhyt integer,
    giay_cv integer,
    giay_to_khac varchar(500),
    mappdt varchar(20),
    tinhtrang varchar(1000),
    ghichu varchar(1000),
    ketluan varchar(1000),
    ngaytv timestamp,
    matttv varchar(20),
    matgtv varchar(20),
    maicdtv varchar(20),
    nguyennhantv varchar(500),
    khamnghiemtt numeric,
    maicdgp varchar(20),
    kqcdoangp varchar(500),
    tvtruoc24h varchar(10),
    quyen varchar(20),
    so varchar(20),
    tvtdcapcuu integer,
    ngayhen timestamp,
    henrv numeric,
    madvhen varchar(20),
    manvhen varchar(20),
    ngaylap timestamp,
    travedieutri integer,
    ngaytrave timestamp,
    maxt varchar,
    dienbien varchar,
    mayhct varchar,
    tenyhct varchar,
    chamsoc varchar,
    lt_covid integer,
    soluu varchar,
    makq varchar,
    mattdt varchar,
    taibien integer,
    matb varchar,
    bienchung integer,
    giaiphau integer,
    magp varchar,
    tomtat_kq varchar,
    tuyen integer,
    tuyenxml integer,
    mabvdk varchar,
    mabvkb varchar,
    manoigt varchar,
    thetam integer,
    dtss varchar,
    ngaybd date,
    ngaykt date,
    manoicap varchar,
    macc varchar,
    themoi integer,
    ptthu integer,
    hangbv integer,
    loaigoi integer,
    bangay integer,
    ngaymienct date,
    ngaymienct_ketthuc date,
    ngay5nam date,
    vanchuyen integer,
    nkho integer,
    tienthu_ktc integer,
    tienhotro numeric,
    mahongheo varchar,
    ptngansach numeric,
    mienchitra numeric,
    sdnguonkhac integer,
    ngaydkchuyen timestamp,
    magiuong_tb varchar,
    makhoaden varchar,
    tinhtrangbn varchar,
    thongbao varchar,
    cv2384 integer,
    luongtt numeric,
    namkt varchar,
    ngaytachthe timestamp,
    thangkt varchar,
    tienthu numeric,
    tuyenbv integer,
    benhnang integer,
    cbsv integer,
    ngaybenh numeric,
    socv varchar,
    maicdxml varchar,
    kqcdoanxml varchar,
    maicdpxml varchar,
    ngaytaikham date,
    ptthuxv numeric,
    mabac varchar,
    nhanphieu integer,
    tthotro integer DEFAULT 0,
    toangoaitru numeric,
    ngaytoangoaitru timestamp,
    nhanphieuxv integer
);

CREATE TABLE current.bntruyenmau (
    mabn varchar,
    makb varchar,
    maba varchar,
    loaitm integer,
    solan integer,
    phanung integer,
    mahsba varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.bocls (
    mabo varchar(20),
    macls varchar(20),
    thutu numeric,
    soluong numeric
);

CREATE TABLE current.capsoct (
    thangkt varchar(2),
    namkt varchar(4),
    loaixn varchar(10),
    tenmay varchar(50),
    stt numeric,
    maloai varchar(10)
);

CREATE TABLE current.cauhinh_cls_icd (
    macls varchar,
    maicd varchar
);

CREATE TABLE current.cauhinh_phong_cls (
    maphong varchar,
    macls varchar
);

CREATE TABLE current.cauhinh_thuoc_icd (
    mahh varchar(20),
    maicd varchar(20)
);

CREATE TABLE current.cauhinhmay (
    tenmayw varchar(100),
    madv varchar(20),
    module varchar(100),
    khott varchar(20),
    tenkhott varchar(200),
    khottnhathuoc varchar(20),
    tenkhottnhathuoc varchar(200),
    phienban varchar(20)
);

CREATE TABLE current.cauhinhvattu (
    mahh varchar,
    chidinh numeric,
    soluong numeric,
    macls varchar
);

CREATE TABLE current.cauhinhxn (
    maloai varchar,
    thutu varchar,
    macls varchar,
    macls37 varchar
);

CREATE TABLE current.chamsoc (
    idchamsoc varchar,
    mabn varchar,
    maba varchar,
    makb varchar,
    manv varchar,
    ngaykcb timestamp,
    mach numeric,
    huyetap varchar,
    nhietdo numeric,
    nhiptho numeric,
    chieucao numeric,
    cannang numeric,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    ylenh varchar,
    dienbien varchar,
    madv varchar,
    buong varchar,
    sogiuong varchar,
    xoa integer,
    ngayxoa timestamp
);

CREATE TABLE current.chidinhcls (
    mabn varchar(20),
    maba varchar(20),
    makb varchar(20),
    idchidinh varchar(30),
    macls varchar(20),
    madv varchar(20),
    soluong numeric,
    dongia numeric,
    xoa integer DEFAULT 0,
    ngaykcb timestamp,
    ngaykq timestamp,
    ma_giuong varchar(20),
    madt varchar(20),
    ngaycd timestamp,
    noitru numeric,
    dath numeric,
    dalappttt numeric,
    ngayxoa timestamp,
    giabh numeric,
    thanhtien numeric,
    thangkt varchar,
    namkt varchar,
    soth varchar,
    ppcham varchar,
    iddienbien varchar,
    id varchar(50),
    toacon numeric,
    dichvu numeric,
    bhyt numeric,
    manv varchar,
    mathe varchar,
    chenhlech numeric,
    thuphi numeric,
    taikhoan varchar,
    tile numeric,
    giabhdm numeric,
    tenmay varchar,
    maicd varchar,
    dathu numeric,
    kqcdoan varchar,
    dain numeric,
    maphong varchar,
    madv_dichvu varchar,
    miengiam numeric,
    ptmiengiam numeric,
    thanhtienmg numeric,
    tinhtrang numeric,
    travedieutri numeric,
    buong varchar,
    sogiuong varchar,
    macon varchar,
    dongiausd numeric,
    thanhtienusd numeric,
    tygia numeric,
    ktcao integer,
    ldanh numeric,
    pttraituyen numeric,
    chiphint numeric,
    tenclsphu varchar,
    maicdp varchar,
    sophong varchar,
    stt_led numeric,
    dinhsuat numeric,
    sdnguonkhac numeric,
    mayhct varchar,
    tenyhct varchar,
    kqcdoanp varchar,
    idpacs varchar,
    intoadieutri integer,
    soct varchar,
    tamin integer,
    divat varchar
);

CREATE TABLE current.chidinhnutrition (
    id varchar,
    manv varchar,
    thangkt varchar,
    namkt varchar,
    ngaycd timestamp,
    macls varchar,
    madv varchar,
    giabh numeric,
    giadan numeric,
    giadv numeric,
    thanhtien numeric,
    soluong numeric,
    xoa integer DEFAULT 0,
    ngayxoa timestamp,
    dath integer DEFAULT 0,
    soth varchar,
    ngayth timestamp
);

CREATE TABLE current.chinhdoituong (
    mabn varchar,
    makb varchar,
    maba varchar,
    madt_bd varchar,
    mathe_bd varchar,
    ngaybd_bd date,
    ngaykt_bd date,
    mabvdk_bd varchar,
    madt varchar,
    mathe varchar,
    ngaybd date,
    ngaykt date,
    mabvdk varchar,
    ngaychinh timestamp,
    taikhoan varchar,
    tenmay varchar,
    lydo varchar,
    madv varchar,
    thangkt varchar,
    namkt varchar,
    noitru numeric
);

CREATE TABLE current.chungtu (
    sohd varchar(20),
    makh varchar(20),
    mabn varchar(20),
    madv varchar(20),
    loaixn varchar(10),
    ngayhd timestamp,
    xoa integer DEFAULT 0,
    soctnb varchar(20),
    namkt varchar(4),
    tutruc varchar(20),
    kyhieu varchar(10),
    loaitoa numeric,
    iddienbien varchar(20),
    ngaylap date,
    giolap timestamp,
    madt varchar(20),
    mathe varchar(30),
    noitru numeric,
    khochan varchar(20),
    khole varchar(20),
    thanhtien numeric,
    ghichu varchar(500),
    taikhoan varchar(50),
    tenmay varchar(50),
    thangkt varchar(2),
    travedieutri numeric,
    thanhtienbhyt numeric,
    sohdx varchar(20),
    tratoa numeric,
    toacon numeric,
    macon varchar(20),
    toaxv integer,
    thanhtoan varchar(10),
    manv varchar(20),
    macls varchar(20),
    idchidinh varchar(20),
    dain integer,
    dathu integer,
    ttchinhtoa integer,
    toatutruc integer,
    nhanct integer,
    userin varchar(50),
    tenkhbl varchar(100),
    maicd varchar(20),
    kqcdoan varchar(500),
    ngayuong varchar(20),
    taikham varchar(20),
    chedoan varchar(200),
    sinhhoat varchar(200),
    ngayxoa timestamp,
    maicdp varchar(200),
    kqcdoanp varchar(1000),
    tienvat numeric,
    boan numeric,
    benhnang numeric,
    tresot numeric,
    thobt numeric,
    phancm numeric,
    trekhat numeric,
    maphong varchar(20),
    madonthuoc varchar(30),
    loaitoatt numeric,
    mayhct varchar(50),
    tenyhct varchar(200),
    ngayth timestamp,
    ngayth_khoa timestamp,
    tamin integer,
    solanin integer,
    tamkhoa integer,
    api integer,
    intoadieutri integer,
    ngayin timestamp,
    oid serial,
    manvn varchar(20)
);

CREATE TABLE current.chuyenphong (
    mabn varchar(20),
    maba varchar(20),
    makb varchar(20),
    ngaychuyen date,
    madvc varchar(20),
    mapc varchar(20),
    madvn varchar(20),
    mapn varchar(20),
    taikhoan varchar(50),
    tenmay varchar(100),
    thangkt varchar(2),
    namkt varchar(4),
    ngayvao date
);

CREATE TABLE current.chuyentiep (
    mabn varchar(20),
    makb varchar(20),
    manv varchar(20),
    tinhtrang varchar(1000),
    lydo varchar(1000),
    noinhan varchar(500),
    ngaychuyen timestamp,
    ngaychamsoc timestamp,
    arv numeric,
    arvls varchar(200),
    arvcd4 varchar(50),
    arvlym varchar(50),
    arvcn varchar(50),
    pdbd varchar(200),
    pdbdtu timestamp,
    cottu timestamp,
    cotden timestamp,
    chandoan varchar(1000),
    bk varchar(200),
    pdsd varchar(200),
    pdsdtu timestamp,
    pdsdden timestamp,
    gdls numeric,
    benhly varchar(1000),
    luuy varchar(1000),
    cd4 varchar(50),
    lym varchar(50),
    hb varchar(50),
    alt varchar(50),
    arvtu timestamp,
    arvden timestamp,
    thuoc1 varchar(200),
    soluong1 numeric,
    thuoc2 varchar(200),
    soluong2 numeric,
    thuoc3 varchar(200),
    soluong3 numeric,
    thuoc4 varchar(200),
    soluong4 numeric,
    xoa integer DEFAULT 0,
    ngayxoa timestamp
);

CREATE TABLE current.chuyenvien (
    mabn varchar(20),
    maba varchar(20),
    makb varchar(20),
    noitru integer,
    maicd varchar(20),
    kqcdoan varchar(500),
    maicdp varchar(200),
    kqcdoanp varchar(1000),
    ngaycv timestamp,
    mabv varchar(20),
    lydo varchar(500),
    malydocv varchar(20),
    phuongtien varchar(200),
    manvc varchar(20),
    dauhieuls varchar(1000),
    tinhtrang varchar(1000),
    manv varchar(20),
    taikhoan varchar(50),
    tenmay varchar(100),
    thangkt varchar(2),
    namkt varchar(4),
    madv varchar(20),
    maphong varchar(20),
    sogiuong varchar(20),
    noigioithieu numeric,
    xetnghiem varchar(1000),
    thuoc varchar(1000),
    socv varchar(20),
    lydoct numeric,
    htchuyen numeric,
    kqdieutri numeric,
    huongdt varchar(1000),
    tuyencmkt numeric,
    dudk numeric,
    giatri1nam numeric,
    phuongphaptt varchar(1000),
    la_nguoi_benh integer,
    xoa integer DEFAULT 0,
    ngayxoa timestamp
);

CREATE TABLE current.chuyenvienlao (
    mabn varchar(20),
    maba varchar(20),
    makb varchar(20),
    noitru integer,
    maicd varchar(20),
    kqcdoan varchar(500),
    maicdp varchar(200),
    kqcdoanp varchar(1000),
    ngaycv timestamp,
    mabv varchar(20),
    lydo varchar(500),
    malydocv varchar(20),
    phuongtien varchar(200),
    manvc varchar(20),
    dauhieuls varchar(1000),
    tinhtrang varchar(1000),
    manv varchar(20),
    taikhoan varchar(50),
    tenmay varchar(100),
    thangkt varchar(2),
    namkt varchar(4),
    madv varchar(20),
    maphong varchar(20),
    sogiuong varchar(20),
    noigioithieu numeric,
    xetnghiem varchar(1000),
    thuoc varchar(1000),
    socv varchar(20),
    lydoct numeric,
    htchuyen numeric,
    kqdieutri numeric,
    huongdt varchar(1000),
    tuyencmkt numeric,
    dudk numeric,
    giatri1nam numeric,
    phuongphaptt varchar(1000),
    la_nguoi_benh integer,
    xoa integer DEFAULT 0,
    ngayxoa timestamp
);

CREATE TABLE current.clskhoa (
    macls varchar(20),
    madv varchar(20),
    manv varchar(20)
);

CREATE TABLE current.cnsong (
    id varchar,
    mabn varchar,
    maba varchar,
    makb varchar,
    manv varchar,
    ngay timestamp,
    mach numeric,
    huyetap varchar,
    nhietdo numeric,
    nhiptho numeric,
    cannang numeric,
    madv varchar,
    xoa integer,
    ngayxoa timestamp
);

CREATE TABLE current.congno (
    chi numeric,
    maba varchar,
    mabn varchar,
    miengiam numeric,
    tamung numeric,
    thu numeric,
    xoa integer,
    thangkt varchar(2),
    namkt varchar(4)
);

CREATE TABLE current.ctthuoc (
    matoa varchar(20),
    mahh varchar(20),
    soluong numeric(18,2),
    chidinh varchar(500)
);

CREATE TABLE current.ctthuocbs (
    idtoabs integer,
    mahh varchar(20),
    soluong numeric(18,2),
    chidinh varchar(500)
);

CREATE TABLE current.dmbenhnhan (
    mabn varchar(20),
    holot varchar(100),
    ten varchar(50),
    gioitinh integer,
    ngaysinh timestamp,
    diachi varchar(500),
    noict varchar(500),
    diachinoict varchar(500),
    cmnd varchar(20),
    ngaycap date,
    noicap varchar(200),
    dienthoai varchar(20),
    madt varchar(20),
    manghe varchar(20),
    maxa varchar(20),
    maqg varchar(20),
    nhom_mau varchar,
    hinh bytea,
    bhxh varchar,
    iddinhdanh varchar,
    giayks varchar,
    matg varchar,
    macv varchar,
    ngoaikieu varchar,
    vienchuc integer,
    thanhthi integer,
    madtuong varchar,
    PRIMARY KEY (mabn)
);

CREATE TABLE current.dmbenhvien (
    mabv varchar(20),
    tenbv varchar(200),
    tuyencmkt integer,
    chuyenvien integer,
    xoa integer DEFAULT 0,
    matinh varchar,
    masyt varchar,
    bhyt integer
);

CREATE TABLE current.dmbo (
    mabo varchar(20),
    tenbo varchar(200)
);

CREATE TABLE current.dmbophan (
    mabp varchar(20),
    tenbp varchar(200)
);

CREATE TABLE current.dmbyt_benhyhct (
    ma_yhct varchar(20),
    ten_benh_yhct varchar(500),
    maicd10 varchar(20)
);

CREATE TABLE current.dmcachdt (
    cachdt numeric,
    diengiai varchar
);

CREATE TABLE current.dmcapdo (
    capdo varchar(20),
    diengiai varchar
);

CREATE TABLE current.dmchamsoc (
    chamsoc varchar(20),
    diengiai varchar(200)
);

CREATE TABLE current.dmchidinh (
    id serial,
    lieudung varchar(500),
    madv varchar(20)
);

CREATE TABLE current.dmchucai (
    macc varchar,
    maql varchar,
    moi integer,
    ptthu numeric,
    ptngansach numeric,
    vanchuyen integer,
    mathe varchar,
    songay integer
);

CREATE TABLE current.dmchucvu (
    macv varchar,
    tencv varchar
);

CREATE TABLE current.dmcls (
    macls varchar(20),
    tencls varchar(300),
    dvt varchar(20),
    kho varchar(10),
    vattu integer,
    macha varchar,
    bhyt numeric,
    giabh numeric,
    giadan numeric,
    giadv numeric,
    giausd numeric,
    stt numeric,
    mau varchar,
    mabl varchar,
    maloai varchar,
    trisobt varchar,
    ketqua varchar,
    min varchar,
    max varchar,
    gioitinh numeric,
    laybo numeric,
    sttxn numeric,
    ktcao numeric,
    slmau numeric,
    giavon numeric,
    sudung numeric,
    ldanh numeric,
    pttraituyen numeric,
    type varchar,
    mienphi numeric,
    macls2 varchar,
    dongy numeric,
    maloaipt varchar,
    chiphint numeric,
    thuchien numeric,
    guinoikhac numeric,
    mack varchar(20),
    diengiaicls varchar(500),
    giabh03 numeric(18,2),
    giadan03 numeric(18,2),
    giadv03 numeric(18,2),
    giabh07 numeric(18,2),
    giadan07 numeric(18,2),
    giadv07 numeric(18,2),
    tt37 numeric,
    nguonkhac numeric,
    songay numeric,
    chidinh varchar,
    vocamgayte numeric,
    dinhsuat numeric,
    sophutthuchienylenh numeric,
    sophuttraketqua numeric,
    batbuoc_mamay numeric,
    kttutuoi integer,
    ktdentuoi integer,
    ccdmaicd varchar,
    ccdkqcdoan varchar,
    ktmaicd varchar,
    ktkqcdoan varchar,
    covid19 integer,
    tiendm numeric
);

CREATE TABLE current.dmcongviecphauthuat (
    macongviec varchar,
    diengiai varchar
);

CREATE TABLE current.dmdantoc (
    madt varchar(20),
    tendt varchar(100),
    ma4750 varchar
);

CREATE TABLE current.dmdapung (
    dapung numeric,
    diengiai varchar
);

CREATE TABLE current.dmdbtn (
    madb varchar(20),
    tendb varchar(200)
);

CREATE TABLE current.dmdiadiem (
    madd varchar(20),
    tendd varchar(200)
);

CREATE TABLE current.dmdoituong (
    madt varchar(20),
    tendt varchar(200),
    bhyt integer,
    cothe integer,
    cccd_required integer,
    xoa integer
);

CREATE TABLE current.dmdoituongkhocp (
    madt varchar(20),
    khocp varchar(20),
    noitru integer
);

CREATE TABLE current.dmdolot (
    dolot numeric,
    diengiai varchar
);

CREATE TABLE current.dmdonvi (
    madv varchar(20),
    tendv varchar(200),
    khoaduoc integer,
    xoa integer,
    loaidv integer,
    dieutri varchar(1),
    ma_khoa_cv2348 varchar(20),
    cc integer,
    khocp varchar(20),
    vietngan varchar(50),
    dienthoai varchar
);

CREATE TABLE current.dmduongdung (
    madd varchar(20),
    duongdung varchar(100)
);

CREATE TABLE current.dmgiaiphau (
    magp varchar,
    tengp varchar
);

CREATE TABLE current.dmgioitinh (
    id integer,
    gioitinh varchar
);

CREATE TABLE current.dmgiuongbenh (
    ma_giuong varchar(20),
    diengiai varchar(200),
    loai varchar(20),
    madv varchar(20),
    mabn varchar(20),
    maba varchar(20),
    ngayrv timestamp
);

CREATE TABLE current.dmhsba (
    mahsba varchar,
    tenhsba varchar
);

CREATE TABLE current.dmhspa (
    mahspa varchar(20),
    tenhspa varchar(200)
);

CREATE TABLE current.dmhuyen (
    mahuyen varchar,
    tenhuyen varchar,
    matinh varchar
);

CREATE TABLE current.dmicd (
    maicd varchar(20),
    tenviet varchar(500),
    capchuyenmon varchar,
    tenanh varchar(500),
    tenrieng varchar(500),
    manhom varchar(20),
    mapl varchar(20),
    xoa numeric,
    giatri1nam numeric,
    cdc_loaitru integer
);

CREATE TABLE current.dmketqua (
    makq varchar,
    tenkq varchar,
    cong integer,
    ma_medisoft varchar
);

CREATE TABLE current.dmkho (
    makho varchar(20),
    mahh varchar(20),
    bhyt numeric,
    ngayhh date,
    luuhanh varchar(1),
    xoa varchar(1)
);

CREATE TABLE current.dmkhocls (
    kho varchar(20),
    diengiai varchar(200)
);

CREATE TABLE current.dmkhocp (
    khocp varchar(20),
    diengiai varchar(200),
    khocpc varchar(20),
    khoaduoc integer,
    dongy integer,
    loai integer,
    noitru integer,
    khoa integer
);

CREATE TABLE current.dmloaibv (
    maloai varchar,
    ptthanhtoan numeric
);

CREATE TABLE current.dmloaicls (
    maloai varchar(20),
    tenloai varchar(200),
    kho varchar(20),
    phieuyc numeric,
    sophutthuchienylenh numeric,
    sophuttraketqua numeric
);

CREATE TABLE current.dmloaicvpt (
    loai varchar(20),
    tenloai varchar(200),
    hsphucap numeric
);

CREATE TABLE current.dmloaikhoql (
    kho varchar(10),
    diengiai varchar(200)
);

CREATE TABLE current.dmloaipt (
    maloai varchar(20),
    tenloai varchar(200),
    loai varchar(20)
);

CREATE TABLE current.dmloaiql (
    khoql varchar(20),
    diengiai varchar
);

CREATE TABLE current.dmloaitm (
    loaitm integer,
    tenloai varchar
);

CREATE TABLE current.dmloaixn (
    loaixn varchar(20),
    diengiai varchar(200)
);

CREATE TABLE current.dmlydocv (
    malydocv varchar(20),
    diengiai varchar(200)
);

CREATE TABLE current.dmmamay (
    mamay varchar(20),
    tenmay varchar(200),
    mamay_byt varchar(50),
    khocls varchar(20)
);

CREATE TABLE current.dmmauda (
    mauda integer,
    diengiai varchar
);

CREATE TABLE current.dmnghe (
    manghe varchar(20),
    tennghe varchar(200)
);

CREATE TABLE current.dmnhanvien (
    manv varchar(20),
    holot varchar(100),
    ten varchar(50),
    taikhoan varchar(50),
    madv varchar(20),
    trangthai varchar(1),
    duockham varchar(1),
    holot_thuan varchar(100),
    macc_hanhnghe_cv2348 varchar(30),
    matkhau varchar,
    macv varchar(20),
    chuky bytea,
    loai varchar
);

CREATE TABLE current.dmnhomicd (
    manhom varchar(20),
    tennhom varchar(200)
);

CREATE TABLE current.dmnhomsp (
    manhom varchar(20),
    tennhom varchar(200),
    kho varchar(20)
);

CREATE TABLE current.dmnntn (
    mann varchar(20),
    diengiai varchar(200)
);

CREATE TABLE current.dmnoicapthe (
    manoicap varchar(20),
    tennoicap varchar(200)
);

CREATE TABLE current.dmnuoiduong (
    nuoiduong varchar(20),
    diengiai varchar(200)
);

CREATE TABLE current.dmnutrition (
    macls varchar,
    macha varchar,
    tencls varchar,
    dvt varchar,
    bhyt numeric,
    giabh numeric,
    giadan numeric,
    giadv numeric,
    giausd numeric,
    stt numeric,
    mau varchar,
    mabl varchar,
    maloai varchar,
    kho varchar,
    trisobt varchar,
    ketqua varchar,
    min varchar,
    max varchar,
    gioitinh numeric,
    laybo numeric,
    sttxn numeric,
    ktcao numeric,
    slmau numeric,
    giavon numeric,
    sudung numeric,
    ldanh numeric,
    pttraituyen numeric,
    type varchar,
    mienphi numeric,
    macls2 varchar,
    dongy numeric,
    maloaipt varchar
);

CREATE TABLE current.dmoivo (
    oivo numeric,
    diengiai varchar
);

CREATE TABLE current.dmphanung (
    phanung integer,
    tenpu varchar
);

CREATE TABLE current.dmphieuyc (
    phieuyc varchar
);

CREATE TABLE current.dmphong (
    madv varchar(20),
    maphong varchar(20),
    tenphong varchar(200),
    xoa numeric
);

CREATE TABLE current.dmphong_cls (
    maphong varchar,
    sophong varchar,
    stt numeric,
    ngay timestamp
);

CREATE TABLE current.dmplbenh (
    mapl varchar(20),
    tenpl varchar(200)
);

CREATE TABLE current.dmppde (
    ppde numeric,
    tenpp varchar
);

CREATE TABLE current.dmppdt (
    mappdt varchar(20),
    diengiai varchar(200)
);

CREATE TABLE current.dmpphoisinh (
    mapp varchar,
    tenpp varchar
);

CREATE TABLE current.dmppvc (
    mappvc varchar(20),
    diengiai varchar(200)
);

CREATE TABLE current.dmquocgia (
    maqg varchar(20),
    tenqg varchar(100),
    ma4750 varchar
);

CREATE TABLE current.dmquyencs (
    quyen varchar(20),
    kyhieu varchar(20),
    tuso varchar(6),
    denso varchar(6),
    sohientai varchar(6),
    sudung integer
);

CREATE TABLE current.dmquyentv (
    quyen varchar(20),
    kyhieu varchar(20),
    tuso varchar(6),
    denso varchar(6),
    sohientai varchar(6),
    sudung integer
);

CREATE TABLE current.dmsinhthiet (
    mast varchar(20),
    diengiai varchar(200)
);

CREATE TABLE current.dmtaibien (
    matb varchar(20),
    tentb varchar(200)
);

CREATE TABLE current.dmtgtv (
    matgtv varchar(20),
    diengiai varchar(200)
);

CREATE TABLE current.dmthebhyt (
    mabn varchar,
    mathe varchar,
    ngaybd date,
    ngaykt date,
    mabvdk varchar,
    mabvkb varchar,
    manoicap varchar,
    macc varchar,
    themoi integer,
    ngaycuoi date,
    songay integer,
    namkt varchar(4)
);

CREATE TABLE current.dmthongtingcs (
    mabn varchar,
    hotenme varchar
);

CREATE TABLE current.dmthuoc (
    mahh varchar(20),
    tenhh varchar(200),
    dvt varchar(20),
    tenhc varchar(200),
    hamluong varchar(100),
    dachat integer,
    kho varchar(20),
    khoql varchar(20),
    manhom varchar(20),
    maloai varchar(20),
    madd varchar(20),
    tyle_tt numeric,
    theodon varchar(1),
    ghichu varchar(500),
    thuock integer,
    nguonkhac numeric,
    nhasx varchar(200),
    nuocsx varchar(200),
    xoa numeric,
    stent numeric,
    t_trantt integer,
    thuocsd integer,
    covid19 integer,
    tienich integer,
    PRIMARY KEY (mahh)
);

CREATE TABLE current.dmtienthai (
    tienthai varchar(20),
    diengiai varchar(200)
);

CREATE TABLE current.dmtinh (
    matinh varchar,
    tentinh varchar
);

CREATE TABLE current.dmtinhtrangkh (
    tinhtrang numeric,
    diengiai varchar
);

CREATE TABLE current.dmtinhtrangoi (
    tinhtrangoi numeric,
    diengiai varchar
);

CREATE TABLE current.dmtoathuoc (
    mahh varchar(20),
    cachdung text,
    chongcd text,
    congthuc text,
    dangbc text,
    thantrong text,
    tinhchat text,
    ttthuoc text,
    tacdungkmm text,
    chidinh text,
    ktmaicd varchar,
    ktkqcdoan varchar,
    kttutuoi integer,
    ktdentuoi integer,
    ccdmaicd varchar,
    ccdkqcdoan varchar
);

CREATE TABLE current.dmtongiao (
    matg varchar,
    tentg varchar
);

CREATE TABLE current.dmttdt (
    diengiai varchar,
    mattdt varchar
);

CREATE TABLE current.dmttkhisinh (
    ttkhisinh varchar(20),
    diengiai varchar(200)
);

CREATE TABLE current.dmtuoi (
    id integer,
    tendvtuoi varchar
);

CREATE TABLE current.dmtuongtrinhpt (
    mattpt varchar,
    tenttpt varchar,
    noidung varchar
);

CREATE TABLE current.dmxa (
    maxa varchar,
    tenxa varchar,
    mahuyen varchar,
    viettat varchar
);

CREATE TABLE current.dmxa4750 (
    id varchar(20),
    tenxa varchar(200),
    mahuyen varchar(20),
    tenhuyen varchar(200),
    matinh varchar(20),
    tentinh varchar(200),
    maxa varchar,
    viettat varchar
);

CREATE TABLE current.dmxutri (
    maxt varchar(20),
    tenxt varchar(200),
    cong integer
);

CREATE TABLE current.dshoichan (
    id varchar,
    mabn varchar,
    maba varchar,
    makb varchar,
    manv varchar,
    ghichu varchar
);

CREATE TABLE current.dsphauthuat (
    mabn varchar,
    maba varchar,
    loai integer,
    mabs varchar,
    giosinh timestamp,
    chandoan varchar,
    cannang varchar,
    ttsaupt varchar,
    ngaypt timestamp,
    hienthi integer,
    gioitinh varchar,
    ngaykt timestamp,
    madv varchar,
    ttbe varchar,
    chuyenkhoa varchar
);

CREATE TABLE current.dutru (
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

CREATE TABLE current.dutruct (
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

CREATE TABLE current.ekippt (
    id varchar,
    manv varchar,
    loai varchar,
    mabn varchar,
    maba varchar,
    oid serial,
    phauthuat numeric,
    makb varchar,
    maloai varchar,
    thangkt varchar,
    namkt varchar,
    noitru numeric
);

CREATE TABLE current.hbcnsinhhoat (
    mabn varchar,
    makb varchar,
    maba varchar,
    anuong numeric,
    chaitoc numeric,
    danhrang numeric,
    tam numeric,
    macqa numeric,
    divs numeric,
    namns numeric,
    namnn numeric,
    dungngoi numeric,
    tusandl numeric,
    khanangdc numeric,
    dungcutg numeric,
    manv varchar,
    ngayba date,
    mahsba varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.hbhoisinh (
    mabn varchar,
    makb varchar,
    maba varchar,
    mabnme varchar,
    mabame varchar,
    mapp varchar,
    ngayba date,
    mahsba varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.hbphukhoa (
    mabn varchar,
    makb varchar,
    maba varchar,
    lydovv varchar,
    ngaybenh numeric,
    qtbenhly varchar,
    tsbanthan varchar,
    tsgiadinh varchar,
    tuoi numeric,
    tckinh varchar,
    chuky numeric,
    songay numeric,
    luongkinh varchar,
    ngaycuoi date,
    daubung numeric,
    thoidiem numeric,
    ngaylgd date,
    tuoilgd numeric,
    ngayhk date,
    tuoihk numeric,
    benhddt varchar,
    tienthai varchar,
    manv varchar,
    ngayba date,
    mahsba varchar
);

CREATE TABLE current.hbqtsinhtruong (
    mabn varchar,
    makb varchar,
    maba varchar,
    lydovv varchar,
    ngaybenh numeric,
    qtbenhly varchar,
    tsbanthan varchar,
    tsgiadinh varchar,
    ttcon numeric,
    tienthai varchar,
    ttkhisinh varchar,
    cannangls numeric,
    ditatls numeric,
    maicddt varchar,
    kqcdoandt varchar,
    tinhthan varchar,
    vandong varchar,
    benhkhac varchar,
    nuoiduong varchar,
    caisua numeric,
    chamsoc varchar,
    tiemchung varchar,
    benhdtc varchar,
    manv varchar,
    ngayba date,
    mahsba varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.hbsankhoa (
    mabn varchar,
    makb varchar,
    maba varchar,
    lydovv varchar,
    ngaybenh numeric,
    tsbanthan varchar,
    tsgiadinh varchar,
    ngaybdk date,
    ngayktk date,
    tuoithai numeric,
    noikt varchar,
    tiempuv numeric,
    solantiem numeric,
    ngaycd timestamp,
    dauhieu varchar,
    chuyenbien varchar,
    namck date,
    tuoi numeric,
    tckinh varchar,
    chuky numeric,
    songay numeric,
    luongkinh varchar,
    ngaylgd date,
    tuoilgd numeric,
    benhddt varchar,
    manv varchar,
    ngayba date,
    mahsba varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.hbtresosinh (
    mabn varchar,
    makb varchar,
    maba varchar,
    mabnme varchar,
    mabame varchar,
    lydovv varchar,
    ngaybenh numeric,
    ngayov date,
    mausac varchar,
    cachde numeric,
    ngayde timestamp,
    lydoct varchar,
    tinhtrang numeric,
    ngaysinh timestamp,
    apgar1 numeric,
    apgar5 numeric,
    apgar10 numeric,
    cannang numeric,
    manv varchar,
    tennv varchar,
    chucdanh varchar,
    dinhduong varchar,
    mabs varchar,
    ngayba date,
    mahsba varchar
);

CREATE TABLE current.hbtsbenh (
    mabn varchar,
    makb varchar,
    maba varchar,
    lydovv varchar,
    ngaybenh numeric,
    qtbenhly varchar,
    tsbanthan varchar,
    dddiung numeric,
    ddmatuy numeric,
    ddruoubia numeric,
    ddthuocla numeric,
    ddthuoclao numeric,
    ddkhac numeric,
    tsgiadinh varchar,
    manv varchar,
    ngayba date,
    mahsba varchar,
    luuhanh varchar,
    noict varchar,
    thoigian date,
    moisinh varchar,
    ghichu varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.hoichan (
    id varchar,
    mabn varchar,
    maba varchar,
    makb varchar,
    ngay timestamp,
    buong varchar,
    giuong varchar,
    mact varchar,
    matk varchar,
    dienbien varchar,
    ketluan varchar,
    huongdt varchar,
    ghichu varchar,
    thangkt varchar,
    namkt varchar,
    noitru integer,
    madv varchar,
    taikhoan varchar,
    tenmay varchar,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    hoptai varchar,
    ychoichan varchar,
    tiensu varchar,
    tinhtrang varchar,
    chandoantd varchar,
    nguyennhan varchar,
    chamsoc varchar,
    mabs varchar,
    tdhoichan varchar,
    huongdt2 varchar,
    loaihc integer,
    xoa integer,
    para varchar,
    dusanh date,
    sanphu varchar,
    huyetap varchar,
    mach integer,
    nhietdo numeric,
    nhiptho numeric,
    vongbung numeric,
    becaotc numeric,
    timthai numeric,
    cotucung numeric,
    cotucungtxt varchar,
    kinhchot date,
    tim varchar,
    phoi varchar,
    bung varchar,
    niem varchar,
    amdao varchar,
    thantucung varchar,
    phanphutrai varchar,
    phanphuphai varchar,
    tuicung varchar,
    sieuam varchar,
    clskhac varchar,
    hinhthuc integer,
    lydo varchar,
    iddienbien varchar,
    ngayxoa timestamp
);

CREATE TABLE current.hsba (
    mabn varchar,
    maba varchar,
    makb varchar,
    mahsba varchar,
    taikhoan varchar,
    tructiepvao integer,
    noigioithieu integer,
    lanthu integer,
    benhdanh varchar,
    batcuong varchar,
    bieu varchar,
    tangphu varchar,
    kinhmach varchar,
    dinhvibenh varchar,
    nguyennhan varchar,
    benhsu varchar,
    tsbanthan varchar,
    tsgiadinh varchar,
    ddbenhtat varchar,
    toanthan varchar,
    tuanhoan varchar,
    hohap varchar,
    tieuhoa varchar,
    tietnieu varchar,
    thankinh varchar,
    coxuongkhop varchar,
    tmh varchar,
    rmh varchar,
    benhlykhac varchar,
    motabenhly varchar,
    cls varchar,
    tomtatbenhan varchar,
    phanbiet varchar,
    hinhthai varchar,
    than varchar,
    sac varchar,
    trach varchar,
    chatluoi varchar,
    sacluoi varchar,
    reuluoi varchar,
    motavongchan varchar,
    tiengnoi varchar,
    hoitho varchar,
    ho varchar,
    co varchar,
    khong varchar,
    holientuc varchar,
    comui integer,
    mui varchar,
    chatthai integer,
    bl_chatthai varchar,
    motavanchan varchar,
    coho integer,
    khongho integer,
    o integer,
    nac integer,
    hannhiet varchar,
    bl_hannhiet varchar,
    mohoi varchar,
    bl_daumat varchar,
    bl_lung varchar,
    bl_bungnguc varchar,
    bl_an varchar,
    bl_uong varchar,
    bl_tieutien varchar,
    bl_daitien varchar,
    bl_ngu varchar,
    bl_kinhnguyet varchar,
    bl_thongkinh varchar,
    bl_doiha varchar,
    bl_sinhducnam varchar,
    bl_sinhducnu varchar,
    mota_vanchan varchar,
    daumat integer,
    lung integer,
    bung integer,
    chantay integer,
    an integer,
    uong integer,
    daitieutien integer,
    ngu integer,
    kinhnguyet integer,
    sinhduc integer,
    dieukien integer,
    xc_da varchar,
    xc_mohoi varchar,
    xc_coxuongkhop varchar,
    xc_bung varchar,
    machchan varchar,
    tongkhan_phai varchar,
    tongkhan_trai varchar,
    vikhantrai_thon varchar,
    vikhantrai_quan varchar,
    vikhantrai_xich varchar,
    vikhanphai_thon varchar,
    vikhanphai_quan varchar,
    vikhanphai_xich varchar,
    mota_thietchan varchar,
    tomtat_tuchan varchar,
    bienchung_luantri varchar,
    tangphu_kinhlac varchar,
    chandoan_nguyennhan varchar,
    dtyhct integer,
    yhct_phapdieutri varchar,
    yhct_phuongthuoc varchar,
    yhct_phuonghuyet varchar,
    yhct_xoabop varchar,
    yhct_khac varchar,
    dtyhhd integer,
    yhhd_dieutri varchar,
    chedo_dinhduong varchar,
    chedo_chamsoc varchar,
    tienluong varchar,
    dienbiencls varchar,
    tomtatkq varchar,
    tinhtrang varchar,
    huongdt varchar,
    numxquang integer,
    numctscanner integer,
    numsieuam integer,
    numxetnghiem integer,
    numkhac integer,
    ppdieutri_yhhd varchar,
    ppdieutri_yhct varchar,
    PRIMARY KEY (mabn, maba, makb, mahsba)
);

CREATE TABLE current.icdbacsi (
    maicd varchar(20),
    tenviet varchar(500),
    tenanh varchar(500),
    tenrieng varchar(500),
    mapl varchar(20),
    manv varchar(20)
);

CREATE TABLE current.icdchuyenkhoa (
    maicd varchar(20),
    tenviet varchar(500),
    tenanh varchar(500),
    tenrieng varchar(500),
    madv varchar(20),
    mapl varchar(20)
);

CREATE TABLE current.kbdieuduong (
    mabn varchar,
    makb varchar,
    maba varchar,
    toanthan varchar,
    bophan varchar,
    khuyettat varchar,
    thankinhvd varchar,
    thankinhpx varchar,
    thankinhsn varchar,
    thankinhcg varchar,
    thankinhct varchar,
    thankinhrlcn varchar,
    tuanhoannt varchar,
    tuanhoantt varchar,
    tuanhoantm varchar,
    hohapln varchar,
    hohapttk varchar,
    hohapbl varchar,
    hohapcn varchar,
    tieuhoabl varchar,
    tieuhoacn varchar,
    damd varchar,
    khopht varchar,
    khopvv varchar,
    khoprv varchar,
    cobl varchar,
    cocn varchar,
    codt varchar,
    bacthu varchar,
    cotsongbl varchar,
    cotsongsch varchar,
    cotsongsti varchar,
    cotsongcn varchar,
    tietnieu varchar,
    coquank varchar,
    motatt varchar,
    sau varchar,
    truoc varchar,
    nghiengphai varchar,
    nghiengtrai varchar,
    canls varchar,
    tomtatba varchar,
    phanbiet varchar,
    vandekt varchar,
    mucdichdt varchar,
    manv varchar,
    ngayba date,
    mahsba varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.kbhuyethoc (
    mabn varchar,
    makb varchar,
    maba varchar,
    tinhthan varchar,
    hinhdanh varchar,
    da varchar,
    niemmac varchar,
    trieuchungxh varchar,
    ltmong varchar,
    tcphu varchar,
    tuyengiap varchar,
    gankt varchar,
    ganmd varchar,
    ganbo varchar,
    ganmg varchar,
    gandau varchar,
    lachkt varchar,
    lachmd varchar,
    lachbo varchar,
    lachmg varchar,
    lachdau varchar,
    hachvt varchar,
    hachkt varchar,
    hachsl varchar,
    hachdd varchar,
    hachdau varchar,
    thankinh varchar,
    timmach varchar,
    hohap varchar,
    tieuhoa varchar,
    tietnieu varchar,
    khac varchar,
    canls varchar,
    tomtatba varchar,
    phanbiet varchar,
    tienluong varchar,
    huongdt varchar,
    manv varchar,
    ngayba date,
    mahsba varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.kbmat (
    mabn varchar,
    makb varchar,
    maba varchar,
    toanthan varchar,
    maicdck varchar,
    kqcdoanck varchar,
    motabenhck varchar,
    thilucp varchar,
    thiluct varchar,
    thilucpk varchar,
    thiluctk varchar,
    nhanapp varchar,
    nhanapt varchar,
    nhanappk varchar,
    nhanaptk varchar,
    ledaop varchar,
    ledaot varchar,
    mimatp varchar,
    mimatt varchar,
    ketmacp varchar,
    ketmact varchar,
    mathotp varchar,
    mathott varchar,
    giacmacp varchar,
    giacmact varchar,
    cungmacp varchar,
    cungmact varchar,
    tienphongp varchar,
    tienphongt varchar,
    mongmatp varchar,
    mongmatt varchar,
    phanxadtp varchar,
    phanxadtt varchar,
    ttthep varchar,
    ttthet varchar,
    ttdichp varchar,
    ttdicht varchar,
    anhdtp varchar,
    anhdtt varchar,
    nhancaup varchar,
    nhancaut varchar,
    hocmatp varchar,
    hocmatt varchar,
    daymatp varchar,
    daymatt varchar,
    thilucrvp varchar,
    thilucrvt varchar,
    thilucrvpk varchar,
    thilucrvtk varchar,
    nhanaprvp varchar,
    nhanaprvt varchar,
    manv varchar,
    ngayba date,
    mahsba varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.kbmatgl (
    ledaop varchar,
    ledaot varchar,
    mathotp varchar,
    mathott varchar,
    mimatp varchar,
    mimatt varchar,
    ketmacp varchar,
    ketmact varchar,
    cuongtup varchar,
    cuongtut varchar,
    seomop varchar,
    seomot varchar,
    bongp varchar,
    bongt varchar,
    giacmacp varchar,
    giacmact varchar,
    tttrongsuotp varchar,
    tttrongsuott varchar,
    duongkinhp varchar,
    duongkinht varchar,
    docongp varchar,
    docongt varchar,
    phunep varchar,
    phunet varchar,
    tuap varchar,
    tuat varchar,
    cungmacp varchar,
    cungmact varchar,
    danloip varchar,
    danloit varchar,
    cmseomop varchar,
    cmseomot varchar,
    tienphongp varchar,
    tienphongt varchar,
    tpdosaup varchar,
    tpdosaut varchar,
    herickp varchar,
    herickt varchar,
    soitpp varchar,
    soitpt varchar,
    motap varchar,
    motat varchar,
    sodo varchar,
    mongmacp varchar,
    mongmact varchar,
    mausacp varchar,
    mausact varchar,
    thoaihoap varchar,
    thoaihoat varchar,
    dongtup varchar,
    dongtut varchar,
    sactop varchar,
    sactot varchar,
    phanxap varchar,
    phanxat varchar,
    tthuytinhp varchar,
    tthuytinht varchar,
    ttinhdichp varchar,
    ttinhdicht varchar,
    vnlacp varchar,
    vnlact varchar,
    nhancaup varchar,
    nhancaut varchar,
    daymatp varchar,
    daymatt varchar,
    giathip varchar,
    giathit varchar,
    lomgaip varchar,
    lomgait varchar,
    machmaup varchar,
    machmaut varchar,
    sodo2 varchar,
    manv varchar,
    ngayba date,
    mahsba varchar,
    mabn varchar,
    maba varchar,
    makb varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.kbmatlvn (
    mabn varchar,
    makb varchar,
    maba varchar,
    khucxat varchar,
    khucxas varchar,
    thiluc varchar,
    thiluck varchar,
    nhanap varchar,
    vnngoailai varchar,
    vnnoitai varchar,
    canqt varchar,
    nhancau varchar,
    tclac varchar,
    lacdung varchar,
    tanhinxa varchar,
    tanhingan varchar,
    sanhinxa varchar,
    sanhingan varchar,
    skhachquan varchar,
    schuquan varchar,
    dongthi varchar,
    hopthi varchar,
    bdhopthi varchar,
    phuthi varchar,
    vongmac varchar,
    songthip varchar,
    songthit varchar,
    ddsongthi varchar,
    mimat varchar,
    mathot varchar,
    banphant varchar,
    banphans varchar,
    trieuchung varchar,
    hoangdiem varchar,
    manv varchar,
    ngayba date,
    mahsba varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.kbmatte (
    mabn varchar,
    makb varchar,
    maba varchar,
    thilucp varchar,
    thiluct varchar,
    thilucpk varchar,
    thiluctk varchar,
    nhanapp varchar,
    nhanapt varchar,
    choimatp varchar,
    choimatt varchar,
    chaynmp varchar,
    chaynmt varchar,
    soasp varchar,
    soast varchar,
    momatp varchar,
    momatt varchar,
    rucmatp varchar,
    rucmatt varchar,
    trieuchungp varchar,
    trieuchungt varchar,
    mimatp varchar,
    mimatt varchar,
    lebop varchar,
    lebot varchar,
    ketmatp varchar,
    ketmact varchar,
    cungmacp varchar,
    cungmact varchar,
    vungriap varchar,
    vungriat varchar,
    dkgmp varchar,
    dkgmt varchar,
    sdtonthuongp varchar,
    sdtonthuongt varchar,
    tienphongp varchar,
    tienphongt varchar,
    gtienphongp varchar,
    gtienphongt varchar,
    mongmatp varchar,
    mongmatt varchar,
    dongtup varchar,
    dongtut varchar,
    tthuytinhp varchar,
    tthuytinht varchar,
    dichkinhp varchar,
    dichkinht varchar,
    nhancaup varchar,
    nhancaut varchar,
    vannhanp varchar,
    vannhant varchar,
    daymatp varchar,
    daymatt varchar,
    manv varchar,
    ngayba timestamp,
    mahsba varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.kbphukhoa (
    mabn varchar,
    makb varchar,
    maba varchar,
    dhthuphat varchar,
    moilon varchar,
    moibe varchar,
    amvat varchar,
    amho varchar,
    mangtrinh varchar,
    tangsm varchar,
    amdao varchar,
    cotc varchar,
    thantc varchar,
    phanphu varchar,
    cactc varchar,
    manv varchar,
    ngayba date,
    mahsba varchar
);

CREATE TABLE current.kbrhm (
    mabn varchar,
    makb varchar,
    maba varchar,
    toanthan varchar,
    maicdck varchar,
    kqcdoanck varchar,
    motabenhck varchar,
    matphai varchar,
    matthang varchar,
    mattrai varchar,
    hamtren varchar,
    hong varchar,
    hamduoi varchar,
    moi varchar,
    orang varchar,
    cungham varchar,
    vmcung varchar,
    vmmem varchar,
    tomtat varchar,
    manv varchar,
    ngayba date,
    mahsba varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.kbsan (
    mabn varchar,
    makb varchar,
    maba varchar,
    ptcu numeric,
    hinhdangtc varchar,
    tuthe varchar,
    chieucaotc numeric,
    vongbung numeric,
    concotc varchar,
    timthai numeric,
    vu varchar,
    bishop numeric,
    amho varchar,
    amdao varchar,
    cotc double precision,
    phanphu varchar,
    oivo numeric,
    ngayvo timestamp,
    mausac varchar,
    luongoi varchar,
    ngoi varchar,
    thengoi varchar,
    kieuthe varchar,
    dolot numeric,
    tangsm varchar,
    tinhtrangoi numeric,
    dknhv double precision,
    mach double precision,
    nhietdo double precision,
    huyetap varchar,
    nhiptho double precision,
    chieucao double precision,
    cannang double precision,
    manv varchar,
    ngayba date,
    mahsba varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.kbthankinh (
    mabn varchar,
    makb varchar,
    maba varchar,
    daytksn varchar,
    daymat varchar,
    vandong varchar,
    truonglc varchar,
    camgiac varchar,
    phanxa varchar,
    bieuhien varchar,
    ythuckg varchar,
    ythuctg varchar,
    ythucbt varchar,
    camxuc varchar,
    trigiac varchar,
    tuduyht varchar,
    tuduynd varchar,
    hanhvicyt varchar,
    hanhvibn varchar,
    trinhomm varchar,
    trinhoth varchar,
    trinangpt varchar,
    trinangth varchar,
    chuy varchar,
    canls varchar,
    tomtatba varchar,
    manv varchar,
    ngayba date,
    mahsba varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.kbtmh (
    mabn varchar,
    makb varchar,
    maba varchar,
    toanthan varchar,
    maicdck varchar,
    kqcdoanck varchar,
    motabenhck varchar,
    mangnhip varchar,
    mangnhit varchar,
    muitruoc varchar,
    muisau varchar,
    thanhquan varchar,
    hong varchar,
    conghiengp varchar,
    conghiengt varchar,
    kqtoanthan varchar,
    manv varchar,
    ngayba timestamp,
    mahsba varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.kbtongquat (
    mabn varchar,
    maba varchar,
    makb varchar,
    manv varchar,
    toanthan varchar,
    tuanhoan varchar,
    hohap varchar,
    tietnieu varchar,
    bophan varchar,
    canls varchar,
    kqcls varchar,
    daxutri varchar,
    tmh varchar,
    benhck varchar,
    danm varchar,
    hach varchar,
    vu varchar,
    timmach varchar,
    tieuhoa varchar,
    sinhduc varchar,
    thankinh varchar,
    xuongco varchar,
    noitiet varchar,
    mat varchar,
    rhm varchar,
    dalieu varchar,
    motatt varchar,
    kyhieutt varchar,
    tiledb double precision,
    thantruoc varchar,
    thansau varchar,
    chanphai varchar,
    chantrai varchar,
    duiphai varchar,
    duitrai varchar,
    mbtphai varchar,
    mbttrai varchar,
    lbtphai varchar,
    lbttrai varchar,
    ttsuckhoe varchar,
    phanloai varchar,
    yeudiem varchar,
    tomtat varchar,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    phanbiet varchar,
    tienluong varchar,
    huongdt varchar,
    mach double precision,
    nhietdo double precision,
    huyetap varchar,
    nhiptho double precision,
    chieucao double precision,
    cannang double precision,
    ngayba date,
    mahsba varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.kbtqmat (
    mabn varchar,
    makb varchar,
    maba varchar,
    toanthan varchar,
    hohap varchar,
    xuongkhop varchar,
    tuanhoan varchar,
    tietnieu varchar,
    tieuhoa varchar,
    tmh varchar,
    tomtat varchar,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    phanbiet varchar,
    tienluong varchar,
    ppdt varchar,
    chedoan varchar,
    kiencu varchar,
    chamsoc varchar,
    manv varchar,
    ngayba date,
    mahsba varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.kbtresosinh (
    mabn varchar,
    makb varchar,
    maba varchar,
    hotennv varchar,
    chucvunv varchar,
    ditat integer,
    cohm integer,
    ditatct varchar,
    maicdvk varchar,
    kqcdoanvk varchar,
    toanthan varchar,
    mauda integer,
    cannang integer,
    chieudai integer,
    vongdau integer,
    nhietdo integer,
    nhiptho integer,
    nghephoi varchar,
    silveman integer,
    nhiptim integer,
    bung varchar,
    cqsdngoai varchar,
    xuongkhop varchar,
    tkphanxa varchar,
    tktruonglc varchar,
    canls varchar,
    tomtatba varchar,
    cdtheodoi varchar,
    manv varchar,
    ngayba date,
    mahsba varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.khambenh (
    mabn varchar(20),
    maba varchar(20),
    makb varchar(20),
    dakham integer,
    mach numeric,
    huyetap varchar(20),
    nhietdo numeric,
    nhiptho numeric,
    cannang numeric,
    chieucao numeric,
    vongdau numeric,
    ngaykcb timestamp,
    manv varchar,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    maxt varchar,
    thangkt varchar,
    namkt varchar,
    madv varchar,
    maphong varchar,
    mapl varchar,
    lydo varchar,
    ngaybenh numeric,
    tinhtrang numeric,
    dain numeric,
    mabv varchar,
    xoa integer
);

CREATE TABLE current.lichtruc (
    id serial,
    madv varchar(20),
    maphong varchar(20),
    manv varchar(20),
    holot varchar(100),
    ten varchar(50),
    ngaytruc timestamp,
    trangthai numeric,
    tenmay varchar(100),
    module varchar(100),
    taikhoan varchar(50)
);

CREATE TABLE current.mahoack917 (
    mack varchar(20),
    tenck varchar(200)
);

CREATE TABLE current.ngaylv (
    thang varchar(7),
    ngay date,
    dakhoa boolean DEFAULT false
);

CREATE TABLE current.nhatky (
    id serial,
    taikhoan varchar(50),
    tenmay varchar(100),
    tacvu varchar(200),
    chungtu varchar(100),
    module varchar(100),
    noidung text,
    ngaygio timestamp DEFAULT LOCALTIMESTAMP,
    PRIMARY KEY (id)
);

CREATE TABLE current.phacdo (
    maicd varchar(20),
    trangthai numeric
);

CREATE TABLE current.phauthuat (
    id varchar(30),
    mabn varchar(20),
    maba varchar(20),
    makb varchar(20),
    macls varchar(20),
    ngaygiobd timestamp,
    ngaygiokt timestamp,
    maicdt varchar(20),
    kqcdoant varchar(500),
    kqcdoanpt varchar(1000),
    manv_bspt varchar(20),
    manv_bsgm varchar(20),
    tinhhinhpt integer,
    vande_lienquan varchar(1000),
    ketqua_sau_phauthuat varchar(1000),
    phuongphap_phauthuat integer,
    phuongphap_gayme varchar(200),
    dieutri_ngoai_phauthuat integer,
    dieutri_ngoaipt_cuthe varchar(1000),
    taibien_phauthuat varchar(1000),
    taibien_khac varchar(1000),
    noidung_danghe varchar(1000),
    madv varchar,
    maloai varchar,
    mast varchar,
    thangkt varchar,
    namkt varchar,
    maicd varchar,
    kqcdoan varchar,
    maicds varchar,
    kqcdoans varchar,
    mappvc varchar,
    vitri varchar,
    luocdo varchar,
    manv1 varchar,
    danluu varchar,
    manv2 varchar,
    bac varchar,
    ngayrutchi date,
    ngaycatchi date,
    matb varchar,
    mappdt varchar,
    khac varchar,
    trinhtu varchar,
    taikhoan varchar,
    mahsba varchar,
    matgtv varchar,
    tenmay varchar,
    path varchar,
    mamay varchar,
    maicdpt varchar,
    maicdps varchar,
    kqcdoanps varchar,
    nhommau varchar,
    rh varchar,
    ghichu varchar,
    phut numeric,
    mota varchar
);

CREATE TABLE current.phcn (
    id varchar,
    mabn varchar,
    maba varchar,
    makb varchar,
    madv varchar,
    macls varchar,
    idchidinh varchar,
    iddienbien varchar,
    ngay timestamp,
    manv varchar,
    phut numeric,
    mota varchar,
    taikhoan varchar,
    tenmay varchar,
    thangkt varchar,
    namkt varchar,
    xoa integer,
    ngayxoa timestamp
);

CREATE TABLE current.phieutainan (
    mabn varchar(20),
    makb varchar(20),
    maba varchar(20),
    nghenghiep numeric,
    diadiem numeric,
    bophan numeric,
    nguyennhan numeric,
    dienbien numeric,
    xutri numeric,
    thangkt varchar(2),
    namkt varchar(4),
    ngaylap date
);

CREATE TABLE current.phongmo (
    mabn varchar,
    maba varchar,
    makb varchar,
    hoten varchar,
    namsinh date,
    gioitinh integer,
    tinhtrang integer,
    ngaymo timestamp,
    madv varchar
);

CREATE TABLE current.plbenhkhoa (
    maicd varchar(20),
    madv varchar(20),
    mapl varchar(20),
    taikhoan varchar(50),
    ngaydc date,
    tenmay varchar(100)
);

CREATE TABLE current.psdangky (
    mabn varchar(20),
    makb varchar(20),
    maba varchar(20),
    tuoi integer,
    dvttuoi integer,
    tiepnhan varchar(20),
    mathe varchar(30),
    loaiqh varchar(50),
    hotenqh varchar(200),
    diachiqh varchar(500),
    namsinhqh date,
    tuoiqh integer,
    dienthoaiqh varchar(20),
    cmndqh varchar(20),
    ngayrv timestamp,
    ravien integer,
    trangthaichuyentuyen integer,
    giayxacnhancutru integer,
    ngaydk timestamp,
    madt varchar,
    ngaybd date,
    ngaykt date,
    mabvdk varchar,
    giayxacnhan varchar,
    giaychungsinh varchar,
    ttkham integer,
    huyetap varchar,
    mach numeric,
    nhiptho numeric,
    chieucao numeric,
    cannang numeric,
    nhietdo numeric,
    xoa integer DEFAULT 0,
    luongtt numeric,
    tienthu numeric,
    vongdau numeric,
    vongnguc numeric,
    tungaytd date,
    denngaytd date,
    cdoantd varchar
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
    taikhoan varchar(50),
    kyhieu varchar(10),
    loaitoa numeric,
    iddienbien varchar(20),
    ngayhd date,
    ngaylap date,
    giolap timestamp,
    madt varchar(20),
    mathe varchar(30),
    madv varchar(20),
    noitru numeric,
    khochan varchar(20),
    khole varchar(20),
    giabhyt numeric,
    giakc numeric,
    solo varchar(20),
    visa varchar(20),
    tenmay varchar(50),
    thangkt varchar(2),
    namkt varchar(4),
    travedieutri numeric,
    thanhtienbhyt numeric,
    toacon numeric,
    macon varchar(20),
    bhyt numeric,
    thuock numeric,
    thanhtoan varchar(10),
    sdnguonkhac numeric,
    sohdx varchar(20),
    soctvp varchar(20),
    dain integer,
    toatutruc integer,
    tutruc varchar(20),
    soctnb varchar(50),
    nhanct integer,
    tienvat numeric,
    theodon numeric,
    sang numeric,
    trua numeric,
    chieu numeric,
    toi numeric,
    toaxv numeric,
    maphong varchar(20),
    loaitoatt numeric,
    lieu_dung varchar(500),
    ngayth timestamp,
    ngayth_khoa timestamp,
    ttchinhtoa integer,
    intoadieutri integer,
    khoaso integer,
    tamin integer,
    oid serial
);

CREATE TABLE current.pshspa (
    mabn varchar,
    makb varchar,
    maba varchar,
    mahspa varchar,
    soto numeric,
    mahsba varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.pskhamha (
    mabn varchar,
    maba varchar,
    makb varchar,
    macls varchar,
    ngaycd timestamp,
    ketluan varchar,
    ketluan_plaintext varchar
);

CREATE TABLE current.pskhodb (
    madt varchar(20),
    makho varchar(20),
    noitru numeric(1,0) DEFAULT 0
);

CREATE TABLE current.psmotaxn (
    mabn varchar,
    maba varchar,
    makb varchar,
    macls varchar,
    ketqua varchar
);

CREATE TABLE current.psnguoinuoiduong (
    maba varchar,
    mabame varchar,
    ma_bhxh_nnd varchar,
    ma_the_nnd varchar,
    ho_ten_nnd varchar,
    ngaysinh_nnd timestamp,
    ma_dantoc_nnd varchar,
    so_cccd_nnd varchar,
    ngaycap_cccd_nnd timestamp,
    noicap_cccd_nnd varchar,
    noi_cu_tru_nnd varchar,
    ma_quoctich_nnd varchar,
    id_cu_tru_nnd varchar
);

CREATE TABLE current.pssinhthiet (
    mabn varchar,
    makb varchar,
    maba varchar,
    noitru integer,
    macls varchar,
    ngaykcb timestamp,
    duoclaytu text,
    dungdichcodinh text,
    ngaycodinh timestamp,
    tomtat text,
    quatrinhdieutri text,
    nhanxetdaithelaysinhthiet text,
    ketqualantruoc text,
    chandoanlamsang text,
    chandoangiaiphaubenh text
);

CREATE TABLE current.psspkemtheo (
    mahh varchar(20),
    mahhkem varchar(20),
    tangtheo numeric,
    soluongkt numeric,
    keotheo numeric
);

CREATE TABLE current.pstonkho (
    mahh varchar(20),
    giavat numeric,
    giaxuat numeric,
    giabhyt numeric,
    giakc numeric,
    handung varchar(20),
    solo varchar(20),
    visa varchar(20),
    tondau numeric DEFAULT 0,
    nhap numeric DEFAULT 0,
    xuat numeric DEFAULT 0,
    toncuoi numeric DEFAULT 0,
    tontt numeric DEFAULT 0,
    tamnhap numeric DEFAULT 0,
    tamxuat numeric DEFAULT 0,
    madv varchar(20),
    khocp varchar(20),
    thangkt varchar(2),
    namkt varchar(4),
    uutien numeric,
    xoa integer DEFAULT 0,
    oid serial
);

CREATE TABLE current.psttthuoc (
    mahh varchar(20),
    mahhtt varchar(20),
    capdo varchar(20)
);

CREATE TABLE current.qtdieutri (
    mabn varchar,
    maba varchar,
    makb varchar,
    manv varchar,
    ngaygio timestamp,
    mach numeric,
    huyetap varchar,
    nhietdo numeric,
    nhiptho numeric,
    chieucao numeric,
    cannang numeric,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    maxt varchar,
    dienbien varchar,
    madv varchar,
    maphong varchar,
    sogiuong varchar,
    mahsba varchar,
    iddienbien varchar,
    thangkt varchar,
    namkt varchar,
    ma_giuong varchar,
    chamsoc varchar,
    mayhct varchar,
    tenyhct varchar,
    hb varchar,
    fio2 varchar,
    giai_doan_benh varchar,
    ylenh varchar
);

CREATE TABLE current.quyenmatoathuoc (
    quyen varchar(4),
    kyhieu varchar(10),
    tuso varchar(6),
    denso varchar(6),
    sohientai varchar(6),
    sudung integer,
    ngungsd integer
);

CREATE TABLE current.socs (
    stt double precision,
    nam varchar,
    tam boolean,
    dacap boolean
);

CREATE TABLE current.socv (
    socv varchar(20),
    tam boolean,
    dacap boolean
);

CREATE TABLE current.soluutru (
    stt numeric,
    tam boolean,
    dacap boolean
);

CREATE TABLE current.system (
    tents varchar(100),
    giatri varchar(500),
    id numeric,
    diengiai varchar(500),
    loai varchar(10),
    module varchar(20),
    anh bytea,
    PRIMARY KEY (tents)
);

CREATE TABLE current.tainan (
    madv varchar(20),
    mabn varchar(20),
    maba varchar(20),
    makb varchar(20),
    ngaytn timestamp,
    diachitn varchar(500),
    mabp varchar(20),
    mann varchar(20),
    madb varchar(20),
    maxt varchar(20),
    madd varchar(20),
    manv varchar(20),
    maicd varchar(20),
    kqcdoan varchar(500),
    maicdp varchar(200),
    kqcdoanp varchar(1000),
    capcuu integer,
    noitru integer,
    tinhtrangvv varchar(500),
    tinhtrangrv varchar(500),
    taikhoan varchar(50),
    tenmay varchar(100),
    thangkt varchar(2),
    namkt varchar(4),
    xacnhan integer,
    lydotn varchar(500),
    dieutri varchar(500),
    ravien integer,
    chuyenvien integer,
    mabv varchar(20),
    mahsba varchar
);

CREATE TABLE current.thangkt (
    thang varchar(10),
    thangkt varchar(2),
    namkt varchar(4),
    ngaybd date,
    ngaykt date,
    dakhoa boolean DEFAULT false,
    ketchuyen boolean DEFAULT false
);

CREATE TABLE current.thuchi (
    khct integer,
    loai varchar,
    lydo varchar,
    mabn varchar,
    makb varchar,
    ngayct timestamp,
    nguoigiao varchar,
    quyen varchar,
    soct varchar,
    taikhoan varchar,
    thucthu numeric,
    xoa integer,
    noitru integer
);

CREATE TABLE current.tkbamat (
    mabn varchar,
    makb varchar,
    maba varchar,
    qtbenhly varchar,
    canls varchar,
    ppdieutri varchar,
    thilucp varchar,
    thiluct varchar,
    thilucpk varchar,
    thiluctk varchar,
    nhanapp varchar,
    nhanapt varchar,
    ttravien varchar,
    huongdt varchar,
    nguoigiao varchar,
    nguoinhan varchar,
    manv varchar,
    ngayba date,
    mahsba varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.tkdatatemp (
    formstatus varchar(10),
    mahh varchar(20),
    giavat numeric,
    giaxuat numeric,
    handung varchar(20),
    visa varchar(20),
    solo varchar(20),
    soluong numeric,
    sohd varchar(20),
    ngaylv date,
    loaixn varchar(10),
    trangthai varchar(10),
    change varchar(10),
    module varchar(50),
    tenmay varchar(50),
    tenmaywin varchar(100),
    khocp varchar(20),
    thangkt varchar(2),
    namkt varchar(4),
    madv varchar(20),
    da_can_kho integer,
    tutruc varchar(20)
);

CREATE TABLE current.tksanbd (
    mabn varchar,
    makb varchar,
    maba varchar,
    ngayvb timestamp,
    ssngaysinh timestamp,
    ssapgar1 numeric,
    ssapgar5 numeric,
    ssapgar10 numeric,
    sscannang numeric,
    sschieucao numeric,
    ssvongdau numeric,
    ssdonthai numeric,
    ssdathai numeric,
    sstatbs numeric,
    sscohm numeric,
    sstentatbs varchar,
    sstttre varchar,
    ssxuly varchar,
    rrau numeric,
    rngaysr timestamp,
    rcachsr varchar,
    rmatmang varchar,
    rmatmui varchar,
    rbanhrau varchar,
    rcannang numeric,
    rraucc numeric,
    rcdcr numeric,
    rchaymauss numeric,
    rmaumat numeric,
    rkiemsoattc numeric,
    rxuly varchar,
    sdda varchar,
    sdniemmac varchar,
    sdppde numeric,
    sdlydoct varchar,
    sdtangsm numeric,
    sdppkhau varchar,
    sdsmkhau numeric,
    sdcotc numeric,
    sdmach numeric,
    sdnhietdo numeric,
    sdhuyetap varchar,
    sdnhiptho numeric,
    manv varchar,
    ngayba timestamp,
    mahsba varchar,
    nguoitheodoi varchar,
    chucdanh varchar,
    maicdtpt varchar,
    kqcdoantpt varchar,
    maicdspt varchar,
    kqcdoanspt varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.tksanbdphauthuat (
    mabn varchar,
    makb varchar,
    maba varchar,
    id varchar,
    ngaypt timestamp,
    mappvc varchar,
    mabspt varchar,
    mabsgm varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.toabacsi (
    idtoabs serial,
    manv varchar(20),
    matoa varchar(20),
    diengiai varchar(500),
    ngayuong integer,
    chedoan varchar(500),
    sinhhoat varchar(500),
    ghichu varchar(500),
    stt numeric,
    noitru numeric,
    khoaduoc numeric
);

CREATE TABLE current.toaphacdo (
    matoa varchar(20),
    tentoa varchar(200),
    diengiai varchar(500),
    ngayuong integer,
    chedoan varchar(500),
    sinhhoat varchar(500),
    ghichu varchar(500)
);

CREATE TABLE current.tomtatba (
    id serial,
    mabn varchar,
    maba varchar,
    qtcdoan varchar,
    qtdtri varchar,
    tinhtrangrv varchar,
    huongdt varchar,
    noitru integer,
    ngaylap date,
    manv varchar,
    makhoa varchar,
    xoa integer DEFAULT 0,
    dienbiencls varchar,
    xetnghiem varchar,
    danhgia varchar,
    buong varchar,
    giuong varchar,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    qtbenhly varchar,
    tsbenh varchar,
    dhlamsang varchar,
    ppdieutri integer,
    ppdieutri_ghichu varchar,
    pttt integer,
    pttt_ghichu varchar
);

CREATE TABLE current.tongket15 (
    id varchar,
    mabn varchar,
    maba varchar,
    makb varchar,
    ngaysk timestamp,
    manv varchar,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    dienbien varchar,
    xetnghiem varchar,
    qtdieutri varchar,
    dgketqua varchar,
    huongdieutri varchar,
    buong varchar,
    giuong varchar,
    madv varchar,
    taikhoan varchar,
    tenmay varchar,
    xoa integer,
    ngayxoa timestamp
);

CREATE TABLE current.tongketba (
    mabn varchar,
    makb varchar,
    maba varchar,
    qtbenhly varchar,
    kqxetnghiem varchar,
    ppdieutri varchar,
    cachdt numeric,
    txtptaiu varchar,
    txtptaihach varchar,
    txdttaiu varchar,
    txdttaihach varchar,
    phauthuat varchar,
    txhptaiu varchar,
    txhptaihach varchar,
    hoachat varchar,
    sodot numeric,
    dapung numeric,
    dieutrik varchar,
    ttravien varchar,
    huongdt varchar,
    nguoigiao varchar,
    nguoinhan varchar,
    manv varchar,
    ngayba date,
    mahsba varchar,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.truyendich (
    id varchar,
    mabn varchar,
    maba varchar,
    makb varchar,
    ngayth timestamp,
    tocdo double precision,
    giobd timestamp,
    giokt timestamp,
    mabs varchar,
    mayt varchar,
    madv varchar,
    taikhoan varchar,
    tenmay varchar,
    thangkt varchar,
    namkt varchar,
    xoa integer,
    ngayxoa timestamp
);

CREATE TABLE current.truyendichct (
    id varchar,
    mabn varchar,
    maba varchar,
    makb varchar,
    ngayth timestamp,
    mahh varchar,
    solo varchar,
    soluong double precision,
    mabs varchar,
    mayt varchar,
    madv varchar,
    taikhoan varchar,
    tenmay varchar,
    thangkt varchar,
    namkt varchar,
    xoa integer,
    ngayxoa timestamp
);

CREATE TABLE current.tssankhoa (
    mabn varchar,
    maba varchar,
    makb varchar,
    lanthai numeric,
    nam numeric,
    dedt numeric,
    say numeric,
    hut numeric,
    nao numeric,
    covac numeric,
    chuantc numeric,
    chuatrung numeric,
    thaicl numeric,
    conhs numeric,
    cannang double precision,
    ppde numeric,
    taibien numeric,
    thangkt varchar,
    namkt varchar
);

CREATE TABLE current.ttcon (
    mabame varchar(20),
    maba varchar(20),
    quyen varchar(20),
    so varchar(20),
    xoa integer DEFAULT 0,
    mabnme varchar,
    loaitt integer,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    mayhct varchar,
    tenyhct varchar,
    iddienbien varchar,
    manv varchar,
    hienthi numeric,
    sksp varchar,
    nguoidd varchar,
    ngaysinh timestamp,
    cannang numeric,
    gioitinh numeric,
    chieucao numeric,
    suckhoe varchar,
    conthumay numeric,
    diachi varchar,
    dvtuoi integer,
    giayks varchar,
    hoten varchar,
    mabvdk varchar,
    macc varchar,
    madt varchar,
    makbme varchar,
    mathe varchar,
    mienchitra numeric,
    namsinh integer,
    ngaybd timestamp,
    ngaykt timestamp,
    ptngansach numeric,
    ptthu integer,
    tuoi integer,
    tuyen integer,
    vanchuyen integer,
    thutu varchar,
    taikhoan varchar,
    tenmay varchar,
    thangkt varchar,
    namkt varchar,
    ngaychinh timestamp,
    socon numeric,
    tendudinh varchar,
    soconsong numeric,
    hotencha varchar,
    noisinh varchar,
    ghichu varchar,
    dienbien varchar,
    thetam integer,
    lan_sinh numeric,
    sinhcon_phauthuat numeric,
    sinhcon_duoi32tuan numeric,
    ngayxoa timestamp,
    solanin integer,
    dagui integer,
    tenbvdk varchar,
    manoicap varchar,
    tennoicap varchar,
    tienhotro numeric,
    tienthu_ktc numeric,
    tuyenbv numeric,
    mahongheo varchar,
    dtss varchar,
    ngaymienct date,
    thongtuyen7312 numeric,
    tuyenxml integer,
    sdnguonkhac integer,
    ngaymienct_ketthuc date,
    ngay5nam date
);

CREATE TABLE store.bnnoitru (
    mabn varchar,
    maba varchar,
    makb varchar,
    ngayvv timestamp,
    ngayvao timestamp,
    ngaykcb timestamp,
    mach numeric,
    huyetap varchar,
    nhiptho numeric,
    nhietdo numeric,
    chieucao numeric,
    cannang numeric,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    maxt varchar,
    dienbien varchar,
    maphong varchar,
    sogiuong varchar,
    iddienbien varchar,
    manv varchar,
    mayhct varchar,
    tenyhct varchar,
    chamsoc varchar,
    ravien integer,
    ngayrv timestamp,
    lt_covid integer,
    soluu varchar,
    makq varchar,
    mattdt varchar,
    taibien integer,
    matb varchar,
    bienchung integer,
    giaiphau integer,
    magp varchar,
    mappdt varchar,
    ghichu varchar,
    loidan varchar,
    tomtat_kq varchar,
    thangrv varchar,
    namrv varchar,
    tuyen integer,
    tuyenxml integer,
    mabvdk varchar,
    mabvkb varchar,
    manoigt varchar,
    thetam integer,
    dtss varchar,
    tinhtrangvv varchar,
    madv varchar,
    ngaydkchuyen timestamp,
    magiuong_tb varchar,
    makhoaden varchar,
    tinhtrangbn varchar,
    thongbao varchar,
    namsinh numeric,
    namvien numeric,
    tngt integer,
    buong varchar(20),
    madt varchar(20),
    mathe varchar(30),
    mahsba varchar(30),
    xoa integer,
    dagui integer,
    madvvv varchar(20),
    noigt varchar(200),
    cdoantd varchar(500),
    manvvv varchar(20),
    lydovv varchar(500),
    maicdvv varchar(20),
    kqcdoanvv varchar(500),
    maicdpvv varchar(200),
    kqcdoanpvv varchar(1000),
    vongdau numeric,
    vongnguc numeric,
    bansao_cccd integer,
    the_bhyt integer,
    giay_cv integer,
    giay_to_khac varchar(500),
    tinhtrang varchar(1000),
    ketluan varchar(1000),
    ngaytv timestamp,
    matttv varchar(20),
    matgtv varchar(20),
    maicdtv varchar(20),
    nguyennhantv varchar(500),
    khamnghiemtt numeric,
    maicdgp varchar(20),
    kqcdoangp varchar(500),
    tvtruoc24h varchar(10),
    quyen varchar(20),
    so varchar(20),
    tvtdcapcuu integer,
    ngayhen timestamp,
    henrv numeric,
    madvhen varchar(20),
    manvhen varchar(20),
    ngaylap timestamp,
    travedieutri integer,
    ngaytrave timestamp,
    ngaybd date,
    ngaykt date,
    manoicap varchar,
    macc varchar,
    themoi integer,
    ptthu integer,
    hangbv integer,
    loaigoi integer,
    bangay integer,
    ngaymienct date,
    ngaymienct_ketthuc date,
    ngay5nam date,
    vanchuyen integer,
    nkho integer,
    tienthu_ktc integer,
    tienhotro numeric,
    mahongheo varchar,
    ptngansach numeric,
    mienchitra numeric,
    sdnguonkhac integer,
    cv2384 integer,
    luongtt numeric,
    namkt varchar,
    ngaytachthe timestamp,
    thangkt varchar,
    tienthu numeric,
    tuyenbv integer,
    benhnang integer,
    cbsv integer,
    ngaybenh numeric,
    socv varchar,
    maicdxml varchar,
    kqcdoanxml varchar,
    maicdpxml varchar,
    ngaytaikham date,
    ptthuxv numeric,
    mabac varchar,
    nhanphieu integer,
    tthotro integer DEFAULT 0
);

CREATE TABLE store.chamsoc (
    idchamsoc varchar,
    mabn varchar,
    maba varchar,
    makb varchar,
    manv varchar,
    ngaykcb timestamp,
    mach numeric,
    huyetap varchar,
    nhietdo numeric,
    nhiptho numeric,
    chieucao numeric,
    cannang numeric,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    ylenh varchar,
    dienbien varchar,
    madv varchar,
    buong varchar,
    sogiuong varchar,
    xoa integer,
    ngayxoa timestamp
);

CREATE TABLE store.chidinhcls (
    macls varchar,
    mabn varchar,
    makb varchar,
    maba varchar,
    ngaykcb timestamp,
    madt varchar,
    id varchar,
    dalappttt numeric,
    dath numeric,
    manv varchar,
    soluong numeric,
    dongia numeric,
    thanhtien numeric,
    thangkt varchar,
    namkt varchar,
    noitru numeric,
    xoa numeric,
    dathu numeric,
    dain numeric,
    dichvu numeric,
    bhyt numeric,
    giabh numeric,
    mathe varchar,
    madv varchar,
    ngayxoa timestamp,
    ngaycd timestamp,
    chenhlech numeric,
    thuphi numeric,
    iddienbien varchar,
    idchidinh varchar,
    taikhoan varchar,
    tile numeric,
    giabhdm numeric,
    ngaykq timestamp,
    ma_giuong varchar,
    tenmay varchar,
    maicd varchar,
    kqcdoan varchar,
    maphong varchar,
    madv_dichvu varchar,
    miengiam numeric,
    ptmiengiam numeric,
    thanhtienmg numeric,
    tinhtrang numeric,
    travedieutri numeric,
    buong varchar,
    sogiuong varchar,
    toacon numeric,
    macon varchar,
    dongiausd numeric,
    thanhtienusd numeric,
    tygia numeric,
    ktcao integer,
    ldanh numeric,
    pttraituyen numeric,
    chiphint numeric,
    tenclsphu varchar,
    maicdp varchar,
    sophong varchar,
    stt_led numeric,
    dinhsuat numeric,
    sdnguonkhac numeric,
    mayhct varchar,
    tenyhct varchar,
    kqcdoanp varchar,
    idpacs varchar,
    soth varchar,
    ppcham varchar,
    intoadieutri integer,
    soct varchar,
    tamin integer
);

CREATE TABLE store.chinhdoituong (
    mabn varchar,
    makb varchar,
    maba varchar,
    madt_bd varchar,
    mathe_bd varchar,
    ngaybd_bd date,
    ngaykt_bd date,
    mabvdk_bd varchar,
    madt varchar,
    mathe varchar,
    ngaybd date,
    ngaykt date,
    mabvdk varchar,
    ngaychinh timestamp,
    taikhoan varchar,
    tenmay varchar,
    lydo varchar,
    madv varchar,
    thangkt varchar,
    namkt varchar,
    noitru numeric
);

CREATE TABLE store.chungtu (
    sohd varchar(20),
    makh varchar(20),
    loaixn varchar(10),
    xoa integer DEFAULT 0,
    kyhieu varchar(10),
    userin varchar(50),
    thangkt varchar(2),
    namkt varchar(4),
    mabn varchar(20),
    madv varchar(20),
    ngayhd timestamp,
    soctnb varchar(20),
    tutruc varchar(20),
    loaitoa numeric,
    iddienbien varchar(20),
    ngaylap date,
    giolap timestamp,
    madt varchar(20),
    mathe varchar(30),
    noitru numeric,
    khochan varchar(20),
    khole varchar(20),
    thanhtien numeric,
    ghichu varchar(500),
    taikhoan varchar(50),
    tenmay varchar(50),
    travedieutri numeric,
    thanhtienbhyt numeric,
    sohdx varchar(20),
    tratoa numeric,
    toacon numeric,
    macon varchar(20),
    toaxv integer,
    thanhtoan varchar(10),
    manv varchar(20),
    macls varchar(20),
    idchidinh varchar(20),
    dain integer,
    dathu integer,
    ttchinhtoa integer,
    toatutruc integer,
    nhanct integer,
    tenkhbl varchar(100),
    maicd varchar(20),
    kqcdoan varchar(500),
    ngayuong varchar(20),
    taikham varchar(20),
    chedoan varchar(200),
    sinhhoat varchar(200),
    ngayxoa timestamp,
    maicdp varchar(200),
    kqcdoanp varchar(1000),
    tienvat numeric,
    boan numeric,
    benhnang numeric,
    tresot numeric,
    thobt numeric,
    phancm numeric,
    trekhat numeric,
    maphong varchar(20),
    madonthuoc varchar(30),
    loaitoatt numeric,
    mayhct varchar(50),
    tenyhct varchar(200),
    ngayth timestamp,
    ngayth_khoa timestamp,
    tamin integer,
    solanin integer,
    tamkhoa integer,
    api integer,
    intoadieutri integer,
    manvn varchar(20)
);

CREATE TABLE store.chuyenphong (
    mabn varchar(20),
    maba varchar(20),
    makb varchar(20),
    ngaychuyen date,
    madvc varchar(20),
    mapc varchar(20),
    madvn varchar(20),
    mapn varchar(20),
    taikhoan varchar(50),
    tenmay varchar(100),
    thangkt varchar(2),
    namkt varchar(4),
    ngayvao date
);

CREATE TABLE store.chuyenvien (
    mabn varchar(20),
    maba varchar(20),
    makb varchar(20),
    noitru integer,
    maicd varchar(20),
    kqcdoan varchar(500),
    maicdp varchar(200),
    kqcdoanp varchar(1000),
    ngaycv timestamp,
    mabv varchar(20),
    lydo varchar(500),
    malydocv varchar(20),
    phuongtien varchar(200),
    manvc varchar(20),
    dauhieuls varchar(1000),
    tinhtrang varchar(1000),
    manv varchar(20),
    taikhoan varchar(50),
    tenmay varchar(100),
    thangkt varchar(2),
    namkt varchar(4),
    madv varchar(20),
    maphong varchar(20),
    sogiuong varchar(20),
    noigioithieu numeric,
    xetnghiem varchar(1000),
    thuoc varchar(1000),
    socv varchar(20),
    lydoct numeric,
    htchuyen numeric,
    kqdieutri numeric,
    huongdt varchar(1000),
    tuyencmkt numeric,
    dudk numeric,
    giatri1nam numeric,
    phuongphaptt varchar(1000),
    la_nguoi_benh integer,
    xoa integer,
    ngayxoa timestamp
);

CREATE TABLE store.chuyenvienlao (
    mabn varchar(20),
    maba varchar(20),
    makb varchar(20),
    noitru integer,
    maicd varchar(20),
    kqcdoan varchar(500),
    maicdp varchar(200),
    kqcdoanp varchar(1000),
    ngaycv timestamp,
    mabv varchar(20),
    lydo varchar(500),
    malydocv varchar(20),
    phuongtien varchar(200),
    manvc varchar(20),
    dauhieuls varchar(1000),
    tinhtrang varchar(1000),
    manv varchar(20),
    taikhoan varchar(50),
    tenmay varchar(100),
    thangkt varchar(2),
    namkt varchar(4),
    madv varchar(20),
    maphong varchar(20),
    sogiuong varchar(20),
    noigioithieu numeric,
    xetnghiem varchar(1000),
    thuoc varchar(1000),
    socv varchar(20),
    lydoct numeric,
    htchuyen numeric,
    kqdieutri numeric,
    huongdt varchar(1000),
    tuyencmkt numeric,
    dudk numeric,
    giatri1nam numeric,
    phuongphaptt varchar(1000),
    la_nguoi_benh integer,
    xoa integer,
    ngayxoa timestamp
);

CREATE TABLE store.cnsong (
    id varchar,
    mabn varchar,
    maba varchar,
    makb varchar,
    manv varchar,
    ngay timestamp,
    mach numeric,
    huyetap varchar,
    nhietdo numeric,
    nhiptho numeric,
    cannang numeric,
    madv varchar,
    xoa integer,
    ngayxoa timestamp
);

CREATE TABLE store.congno (
    chi numeric,
    maba varchar,
    mabn varchar,
    miengiam numeric,
    tamung numeric,
    thu numeric,
    xoa integer
);

CREATE TABLE store.dshoichan (
    id varchar,
    mabn varchar,
    maba varchar,
    makb varchar,
    manv varchar,
    ghichu varchar
);

CREATE TABLE store.dutru (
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

CREATE TABLE store.dutruct (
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

CREATE TABLE store.ekippt (
    id varchar,
    manv varchar,
    loai varchar,
    mabn varchar,
    maba varchar,
    oid serial,
    phauthuat numeric,
    makb varchar,
    maloai varchar,
    thangkt varchar,
    namkt varchar,
    noitru numeric
);

CREATE TABLE store.hoichan (
    id varchar,
    mabn varchar,
    maba varchar,
    makb varchar,
    ngay timestamp,
    buong varchar,
    giuong varchar,
    mact varchar,
    matk varchar,
    dienbien varchar,
    ketluan varchar,
    huongdt varchar,
    ghichu varchar,
    thangkt varchar,
    namkt varchar,
    noitru integer,
    madv varchar,
    taikhoan varchar,
    tenmay varchar,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    hoptai varchar,
    ychoichan varchar,
    tiensu varchar,
    tinhtrang varchar,
    chandoantd varchar,
    nguyennhan varchar,
    chamsoc varchar,
    mabs varchar,
    tdhoichan varchar,
    huongdt2 varchar,
    loaihc integer,
    xoa integer,
    para varchar,
    dusanh date,
    sanphu varchar,
    huyetap varchar,
    mach integer,
    nhietdo numeric,
    nhiptho numeric,
    vongbung numeric,
    becaotc numeric,
    timthai numeric,
    cotucung numeric,
    cotucungtxt varchar,
    kinhchot date,
    tim varchar,
    phoi varchar,
    bung varchar,
    niem varchar,
    amdao varchar,
    thantucung varchar,
    phanphutrai varchar,
    phanphuphai varchar,
    tuicung varchar,
    sieuam varchar,
    clskhac varchar,
    hinhthuc integer,
    lydo varchar,
    iddienbien varchar,
    ngayxoa timestamp
);

CREATE TABLE store.phauthuat (
    manv1 varchar,
    madv varchar,
    mabn varchar,
    macls varchar,
    manv2 varchar,
    maba varchar,
    ngaygiobd timestamp,
    mast varchar,
    makb varchar,
    id varchar,
    mappdt varchar,
    ngaygiokt timestamp,
    matb varchar,
    maicd varchar,
    matgtv varchar,
    kqcdoan varchar,
    maloai varchar,
    maicdt varchar,
    mappvc varchar,
    kqcdoant varchar,
    mamay varchar,
    maicds varchar,
    path varchar,
    kqcdoans varchar,
    maicdpt varchar,
    tinhhinhpt integer,
    maicdps varchar,
    vitri varchar,
    kqcdoanpt varchar,
    luocdo varchar,
    kqcdoanps varchar,
    danluu varchar,
    nhommau varchar,
    bac varchar,
    rh varchar,
    ngayrutchi date,
    ngaycatchi date,
    khac varchar,
    trinhtu varchar,
    taikhoan varchar,
    mahsba varchar,
    tenmay varchar,
    thangkt varchar,
    namkt varchar,
    ghichu varchar,
    manv_bspt varchar(20),
    manv_bsgm varchar(20),
    vande_lienquan varchar(1000),
    ketqua_sau_phauthuat varchar(1000),
    phuongphap_phauthuat integer,
    phuongphap_gayme varchar(200),
    dieutri_ngoai_phauthuat integer,
    dieutri_ngoaipt_cuthe varchar(1000),
    taibien_phauthuat varchar(1000),
    taibien_khac varchar(1000),
    noidung_danghe varchar(1000)
);

CREATE TABLE store.psdangky (
    mabn varchar(20),
    makb varchar(20),
    maba varchar(20),
    tuoi integer,
    dvttuoi integer,
    tiepnhan varchar(20),
    mathe varchar(30),
    loaiqh varchar(50),
    hotenqh varchar(200),
    diachiqh varchar(500),
    namsinhqh date,
    tuoiqh integer,
    dienthoaiqh varchar(20),
    cmndqh varchar(20),
    ngayrv timestamp,
    ravien integer,
    trangthaichuyentuyen integer,
    giayxacnhancutru integer,
    ngaydk timestamp,
    madt varchar,
    ngaybd date,
    ngaykt date,
    mabvdk varchar,
    giayxacnhan varchar,
    giaychungsinh varchar,
    ttkham integer,
    huyetap varchar,
    mach numeric,
    nhiptho numeric,
    chieucao numeric,
    cannang numeric,
    nhietdo numeric,
    xoa integer,
    luongtt numeric,
    tienthu numeric,
    vongdau numeric,
    vongnguc numeric,
    tungaytd date,
    denngaytd date,
    cdoantd varchar
);

CREATE TABLE store.pshdxn (
    sohd varchar(20),
    makh varchar(20),
    loaixn varchar(10),
    xoa integer DEFAULT 0,
    kyhieu varchar(10),
    mahh varchar(20),
    giavat numeric,
    giaban numeric,
    giabhyt numeric,
    handung varchar(20),
    visa varchar(20),
    solo varchar(20),
    soluong numeric,
    thanhtien numeric,
    tutruc varchar(20),
    toatutruc integer,
    khochan varchar(20),
    khole varchar(20),
    thangkt varchar(2),
    namkt varchar(4),
    mabn varchar(20),
    stt integer,
    cachuong varchar(200),
    ngayxoa timestamp,
    taikhoan varchar(50),
    loaitoa numeric,
    iddienbien varchar(20),
    ngayhd date,
    ngaylap date,
    giolap timestamp,
    madt varchar(20),
    mathe varchar(30),
    madv varchar(20),
    noitru numeric,
    giakc numeric,
    tenmay varchar(50),
    travedieutri numeric,
    thanhtienbhyt numeric,
    toacon numeric,
    macon varchar(20),
    bhyt numeric,
    thuock numeric,
    thanhtoan varchar(10),
    sdnguonkhac numeric,
    sohdx varchar(20),
    soctvp varchar(20),
    dain integer,
    soctnb varchar(50),
    nhanct integer,
    tienvat numeric,
    theodon numeric,
    sang numeric,
    trua numeric,
    chieu numeric,
    toi numeric,
    toaxv numeric,
    maphong varchar(20),
    loaitoatt numeric,
    lieu_dung varchar(500),
    ngayth timestamp,
    ngayth_khoa timestamp,
    ttchinhtoa integer,
    intoadieutri integer,
    khoaso integer,
    tamin integer,
    oid serial
);

CREATE TABLE store.pstonkho (
    mahh varchar(20),
    giavat numeric,
    giaxuat numeric,
    giabhyt numeric,
    giakc numeric,
    handung varchar(20),
    solo varchar(20),
    visa varchar(20),
    tondau numeric DEFAULT 0,
    nhap numeric DEFAULT 0,
    xuat numeric DEFAULT 0,
    toncuoi numeric DEFAULT 0,
    tontt numeric DEFAULT 0,
    tamnhap numeric DEFAULT 0,
    tamxuat numeric DEFAULT 0,
    madv varchar(20),
    khocp varchar(20),
    thangkt varchar(2),
    namkt varchar(4),
    uutien numeric,
    xoa integer DEFAULT 0,
    oid serial
);

CREATE TABLE store.qtdieutri (
    mabn varchar,
    maba varchar,
    makb varchar,
    manv varchar,
    ngaygio timestamp,
    mach numeric,
    huyetap varchar,
    nhietdo numeric,
    nhiptho numeric,
    chieucao numeric,
    cannang numeric,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    maxt varchar,
    dienbien varchar,
    madv varchar,
    maphong varchar,
    sogiuong varchar,
    mahsba varchar,
    iddienbien varchar,
    thangkt varchar,
    namkt varchar,
    ma_giuong varchar,
    chamsoc varchar,
    mayhct varchar,
    tenyhct varchar,
    hb varchar,
    fio2 varchar,
    giai_doan_benh varchar,
    ylenh varchar
);

CREATE TABLE store.tainan (
    madv varchar(20),
    mabn varchar(20),
    maba varchar(20),
    makb varchar(20),
    ngaytn timestamp,
    diachitn varchar(500),
    mabp varchar(20),
    mann varchar(20),
    madb varchar(20),
    maxt varchar(20),
    madd varchar(20),
    manv varchar(20),
    maicd varchar(20),
    kqcdoan varchar(500),
    maicdp varchar(200),
    kqcdoanp varchar(1000),
    capcuu integer,
    noitru integer,
    tinhtrangvv varchar(500),
    tinhtrangrv varchar(500),
    taikhoan varchar(50),
    tenmay varchar(100),
    thangkt varchar(2),
    namkt varchar(4),
    xacnhan integer,
    lydotn varchar(500),
    dieutri varchar(500),
    ravien integer,
    chuyenvien integer,
    mabv varchar(20),
    mahsba varchar
);

CREATE TABLE store.tongket15 (
    id varchar,
    mabn varchar,
    maba varchar,
    makb varchar,
    ngaysk timestamp,
    manv varchar,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    dienbien varchar,
    xetnghiem varchar,
    qtdieutri varchar,
    dgketqua varchar,
    huongdieutri varchar,
    buong varchar,
    giuong varchar,
    madv varchar,
    taikhoan varchar,
    tenmay varchar,
    xoa integer,
    ngayxoa timestamp
);

CREATE TABLE store.truyendich (
    id varchar,
    mabn varchar,
    maba varchar,
    makb varchar,
    ngayth timestamp,
    tocdo double precision,
    giobd timestamp,
    giokt timestamp,
    mabs varchar,
    mayt varchar,
    madv varchar,
    taikhoan varchar,
    tenmay varchar,
    thangkt varchar,
    namkt varchar,
    xoa integer,
    ngayxoa timestamp
);

CREATE TABLE store.truyendichct (
    id varchar,
    mabn varchar,
    maba varchar,
    makb varchar,
    ngayth timestamp,
    mahh varchar,
    solo varchar,
    soluong double precision,
    mabs varchar,
    mayt varchar,
    madv varchar,
    taikhoan varchar,
    tenmay varchar,
    thangkt varchar,
    namkt varchar,
    xoa integer,
    ngayxoa timestamp
);

CREATE TABLE store.ttcon (
    mabnme varchar,
    mabame varchar,
    loaitt integer,
    maicd varchar,
    kqcdoan varchar,
    maicdp varchar,
    kqcdoanp varchar,
    mayhct varchar,
    tenyhct varchar,
    iddienbien varchar,
    manv varchar,
    maba varchar(20),
    quyen varchar(20),
    so varchar(20),
    xoa integer,
    hienthi numeric,
    sksp varchar,
    nguoidd varchar,
    ngaysinh timestamp,
    cannang numeric,
    gioitinh numeric,
    chieucao numeric,
    suckhoe varchar,
    conthumay numeric,
    diachi varchar,
    dvtuoi integer,
    giayks varchar,
    hoten varchar,
    mabvdk varchar,
    macc varchar,
    madt varchar,
    makbme varchar,
    mathe varchar,
    mienchitra numeric,
    namsinh integer,
    ngaybd timestamp,
    ngaykt timestamp,
    ptngansach numeric,
    ptthu integer,
    tuoi integer,
    tuyen integer,
    vanchuyen integer,
    thutu varchar,
    taikhoan varchar,
    tenmay varchar,
    thangkt varchar,
    namkt varchar,
    ngaychinh timestamp,
    socon numeric,
    tendudinh varchar,
    soconsong numeric,
    hotencha varchar,
    noisinh varchar,
    ghichu varchar,
    dienbien varchar,
    thetam integer,
    lan_sinh numeric,
    sinhcon_phauthuat numeric,
    sinhcon_duoi32tuan numeric,
    ngayxoa timestamp,
    solanin integer,
    dagui integer,
    tenbvdk varchar,
    manoicap varchar,
    tennoicap varchar,
    tienhotro numeric,
    tienthu_ktc numeric,
    tuyenbv numeric,
    mahongheo varchar,
    dtss varchar,
    ngaymienct date,
    thongtuyen7312 numeric,
    tuyenxml integer,
    sdnguonkhac integer,
    ngaymienct_ketthuc date,
    ngay5nam date
);

CREATE TABLE xml130.psxml (
    mabn varchar,
    maba varchar,
    makb varchar,
    daguibhxh integer
);

-- current.isnull(value, default): coalesce under the name the SQL calls
CREATE OR REPLACE FUNCTION current.isnull(anycompatible, anycompatible) RETURNS anycompatible
    AS 'SELECT coalesce($1, $2)' LANGUAGE sql IMMUTABLE;

-- generatesohd(thangkt, namkt, tenmay, loaixn, maloai) takes the next number of
-- (month, year, machine, kind) in capsoct and gives it as text (callers save it as the document's stt)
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

-- current.sumtext(text): the texts of a group joined (each already ends with its separator)
CREATE OR REPLACE FUNCTION current.sumtext_concat(text, text) RETURNS text
    AS 'SELECT coalesce($1, '''') || coalesce($2, '''')' LANGUAGE sql IMMUTABLE;
CREATE OR REPLACE AGGREGATE current.sumtext(text) (SFUNC = current.sumtext_concat, STYPE = text);
