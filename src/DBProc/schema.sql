-- The store tables the module reads and writes: box stock, product, stock change log.
create table if not exists MTSPXMKCZZ (MTSPXM varchar(64), FDBH int, SP_ID int, KCXS int, XSXS int, PCH varchar(64), SCRQ varchar(20));
create table if not exists SPXX (SP_ID int, SPCODE varchar(64), BARCODE varchar(64));
create table if not exists MTSPXMKCBDJL (MTSPXM varchar(64), CLSJ timestamp, DEPTID int, FDBH int, SP_ID int, DJLX int,
    DJLXMC varchar(64), SKTNO varchar(64), SKTJLBH int, XSXS int, KCXS int);
