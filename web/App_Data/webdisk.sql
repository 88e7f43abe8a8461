-- Webdisk database: schema and seed rows (SQLite dialect).
-- Stands in for the Access database the code was written for; the start script creates the data file
-- named by the `conn` appSetting with:  sqlite3 webdisk.db < webdisk.sql
-- Types as Mono.Data.Sqlite maps them: INTEGER PRIMARY KEY = id (Int64), INT = Int32, DOUBLE, TEXT = String,
-- DATETIME = DateTime (stored as 'yyyy-MM-dd HH:mm:ss'), BIT = Boolean (Access Yes/No).
-- Text columns are COLLATE NOCASE because Access compares text without case; the AllPath path columns
-- (Postion, DirName, FileName) keep exact case, as the files on disk do.
-- Seed: administrator admin / admin888; levels Free (default) and VIP (paid, 10 a month); no storage
-- group (members' files stay in the local Userpath folder, the admin pages' "不指定");
-- prepaid cards TEST0001 / 11112222 (100) and TEST0002 / 33334444 (50); points on: a card gives 1 point per unit of
-- money (jf1), 10 points turn into 1 unit of money (jf2).

PRAGMA foreign_keys = OFF;
BEGIN TRANSACTION;

-- ---------------------------------------------------------------- site settings (one row)
CREATE TABLE config (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  Title TEXT COLLATE NOCASE DEFAULT '',
  Userpath TEXT COLLATE NOCASE DEFAULT '',
  temppath TEXT COLLATE NOCASE DEFAULT '',
  ValidateCode TEXT COLLATE NOCASE DEFAULT '0',
  ValidateCode1 TEXT COLLATE NOCASE DEFAULT '0',
  ValidateCode2 TEXT COLLATE NOCASE DEFAULT '0',
  Uploadmode TEXT COLLATE NOCASE DEFAULT '1',
  NoType TEXT COLLATE NOCASE DEFAULT '',
  AllowType TEXT COLLATE NOCASE DEFAULT '',
  Downmode TEXT COLLATE NOCASE DEFAULT '1',
  Allowreg TEXT COLLATE NOCASE DEFAULT '1',
  RegSH TEXT COLLATE NOCASE DEFAULT '0',
  Filetype TEXT COLLATE NOCASE DEFAULT '',
  Editfiletype TEXT COLLATE NOCASE DEFAULT '',
  Picfiletype TEXT COLLATE NOCASE DEFAULT '',
  Playfiletype TEXT COLLATE NOCASE DEFAULT '',
  editpictype TEXT COLLATE NOCASE DEFAULT '',
  Level TEXT COLLATE NOCASE DEFAULT '',
  Team TEXT COLLATE NOCASE DEFAULT '',
  Agreement TEXT COLLATE NOCASE DEFAULT '',
  Mailip TEXT COLLATE NOCASE DEFAULT '',
  Mailname TEXT COLLATE NOCASE DEFAULT '',
  Mailusername TEXT COLLATE NOCASE DEFAULT '',
  Mailpassword TEXT COLLATE NOCASE DEFAULT '',
  Downcount TEXT COLLATE NOCASE DEFAULT '30',
  NoTwoUrl TEXT COLLATE NOCASE DEFAULT '',
  bottom TEXT COLLATE NOCASE DEFAULT '',
  userlist TEXT COLLATE NOCASE DEFAULT '1',
  mailval TEXT COLLATE NOCASE DEFAULT '0',
  usezip TEXT COLLATE NOCASE DEFAULT '1',
  dupip TEXT COLLATE NOCASE DEFAULT '1',
  dupregtime TEXT COLLATE NOCASE DEFAULT '0',
  maildowntime TEXT COLLATE NOCASE DEFAULT '0',
  maildowncount TEXT COLLATE NOCASE DEFAULT '0',
  mailcontent TEXT COLLATE NOCASE DEFAULT '',
  filter TEXT COLLATE NOCASE DEFAULT '',
  linecount TEXT COLLATE NOCASE DEFAULT '20',
  usechinese TEXT COLLATE NOCASE DEFAULT '1',
  len1 TEXT COLLATE NOCASE DEFAULT '3',
  len2 TEXT COLLATE NOCASE DEFAULT '16',
  len3 TEXT COLLATE NOCASE DEFAULT '6',
  len4 TEXT COLLATE NOCASE DEFAULT '16',
  pickday TEXT COLLATE NOCASE DEFAULT '0',
  pickcount TEXT COLLATE NOCASE DEFAULT '0',
  ftphost TEXT COLLATE NOCASE DEFAULT '',
  logo TEXT COLLATE NOCASE DEFAULT '',
  jf_use TEXT COLLATE NOCASE DEFAULT '0',
  jf_reg TEXT COLLATE NOCASE DEFAULT '0',
  jf_tj TEXT COLLATE NOCASE DEFAULT '0',
  jf1 TEXT COLLATE NOCASE DEFAULT '0',
  jf2 TEXT COLLATE NOCASE DEFAULT '1',
  outteam TEXT COLLATE NOCASE DEFAULT '',
  usepay TEXT COLLATE NOCASE DEFAULT '1',
  alipaypartner TEXT COLLATE NOCASE DEFAULT '',
  alipayemail TEXT COLLATE NOCASE DEFAULT '',
  alipaykey TEXT COLLATE NOCASE DEFAULT '',
  bankcode TEXT COLLATE NOCASE DEFAULT '',
  bankmd5 TEXT COLLATE NOCASE DEFAULT '',
  banksubmit TEXT COLLATE NOCASE DEFAULT '0',
  allowip TEXT COLLATE NOCASE DEFAULT '',
  allowregip TEXT COLLATE NOCASE DEFAULT '',
  passtype TEXT COLLATE NOCASE DEFAULT '0',
  time1 TEXT COLLATE NOCASE DEFAULT '0',
  time2 TEXT COLLATE NOCASE DEFAULT '0',
  time3 TEXT COLLATE NOCASE DEFAULT '0',
  time4 TEXT COLLATE NOCASE DEFAULT '0',
  passmailt TEXT COLLATE NOCASE DEFAULT '',
  passmail TEXT COLLATE NOCASE DEFAULT '',
  expirymailt TEXT COLLATE NOCASE DEFAULT '',
  expirymail TEXT COLLATE NOCASE DEFAULT '',
  markmailt TEXT COLLATE NOCASE DEFAULT '',
  markmail TEXT COLLATE NOCASE DEFAULT '',
  regcount TEXT COLLATE NOCASE DEFAULT '0',
  sendregsucc TEXT COLLATE NOCASE DEFAULT '0',
  regsuccmailt TEXT COLLATE NOCASE DEFAULT '',
  regsuccmail TEXT COLLATE NOCASE DEFAULT '',
  userdel TEXT COLLATE NOCASE DEFAULT '0',
  noshow1 TEXT COLLATE NOCASE DEFAULT '0',
  noshow2 TEXT COLLATE NOCASE DEFAULT '0',
  noshow3 TEXT COLLATE NOCASE DEFAULT '0',
  noshow4 TEXT COLLATE NOCASE DEFAULT '0',
  noshow5 TEXT COLLATE NOCASE DEFAULT '0',
  Adv1 TEXT COLLATE NOCASE DEFAULT '',
  Adv2 TEXT COLLATE NOCASE DEFAULT '',
  Adv3 TEXT COLLATE NOCASE DEFAULT '',
  Adv4 TEXT COLLATE NOCASE DEFAULT '',
  Adv5 TEXT COLLATE NOCASE DEFAULT '',
  Adv6 TEXT COLLATE NOCASE DEFAULT ''
);

-- ---------------------------------------------------------------- user levels (groups); limits '1' = allowed
CREATE TABLE Level (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  level TEXT COLLATE NOCASE DEFAULT '',
  spacesize INT DEFAULT 0,            -- MB, 0 = unlimited
  uploadsize INT DEFAULT 0,           -- MB per file, 0 = unlimited
  [order] INT DEFAULT 0,
  enddate INT DEFAULT 0,              -- days bought per unit, 0 = no expiry
  TwoUrl TEXT COLLATE NOCASE DEFAULT '',
  FriendCount INT DEFAULT 0,
  LyCount INT DEFAULT 0,
  SmsCount INT DEFAULT 0,
  rate INT DEFAULT 0,
  money INT DEFAULT 0,                -- price per unit, 0 = free
  jd TEXT COLLATE NOCASE DEFAULT '',  -- period: the language's pay/month, pay/halfyear, pay/year text
  limit1 TEXT COLLATE NOCASE DEFAULT '',
  limit2 TEXT COLLATE NOCASE DEFAULT '',
  limit3 TEXT COLLATE NOCASE DEFAULT '',
  limit4 TEXT COLLATE NOCASE DEFAULT '',
  limit5 TEXT COLLATE NOCASE DEFAULT '',
  limit6 TEXT COLLATE NOCASE DEFAULT '',
  limit7 TEXT COLLATE NOCASE DEFAULT '',
  limit8 TEXT COLLATE NOCASE DEFAULT '',
  limit9 TEXT COLLATE NOCASE DEFAULT '',
  limit10 TEXT COLLATE NOCASE DEFAULT '',
  limit11 TEXT COLLATE NOCASE DEFAULT '',
  limit12 TEXT COLLATE NOCASE DEFAULT '',
  limit13 TEXT COLLATE NOCASE DEFAULT '',
  limit14 TEXT COLLATE NOCASE DEFAULT '',
  maxdown INT DEFAULT 0,              -- MB a day, 0 = unlimited
  ftp TEXT COLLATE NOCASE DEFAULT '',
  sm TEXT COLLATE NOCASE DEFAULT '',
  hide TEXT COLLATE NOCASE DEFAULT '0',
  tools TEXT COLLATE NOCASE DEFAULT '1',
  outlink TEXT COLLATE NOCASE DEFAULT '1',
  fromurl1 TEXT COLLATE NOCASE DEFAULT '',
  fromurl2 TEXT COLLATE NOCASE DEFAULT ''
);

-- ---------------------------------------------------------------- storage groups; TeamPath '' = the local Userpath folder
CREATE TABLE team (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  Team TEXT COLLATE NOCASE DEFAULT '',
  TeamMemo TEXT COLLATE NOCASE DEFAULT '',
  TeamPath TEXT COLLATE NOCASE DEFAULT '',
  TeamFolder TEXT COLLATE NOCASE DEFAULT '',
  TeamURL TEXT COLLATE NOCASE DEFAULT '',
  TeamHide TEXT COLLATE NOCASE DEFAULT ''
);

-- ---------------------------------------------------------------- user roles (Config.userrole), no rows
CREATE TABLE userrole (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  rolename TEXT COLLATE NOCASE DEFAULT '',
  limit1 TEXT COLLATE NOCASE DEFAULT '0',
  limit2 TEXT COLLATE NOCASE DEFAULT '0',
  limit3 TEXT COLLATE NOCASE DEFAULT '0',
  limit4 TEXT COLLATE NOCASE DEFAULT '0',
  limit5 TEXT COLLATE NOCASE DEFAULT '0',
  limit6 TEXT COLLATE NOCASE DEFAULT '0',
  limit7 TEXT COLLATE NOCASE DEFAULT '0',
  limit8 TEXT COLLATE NOCASE DEFAULT '0',
  limit9 TEXT COLLATE NOCASE DEFAULT '0',
  limit10 TEXT COLLATE NOCASE DEFAULT '0',
  limit11 TEXT COLLATE NOCASE DEFAULT '0',
  limit12 TEXT COLLATE NOCASE DEFAULT '0',
  limit13 TEXT COLLATE NOCASE DEFAULT '0',
  limit14 TEXT COLLATE NOCASE DEFAULT '0',
  limit15 TEXT COLLATE NOCASE DEFAULT '0'
);

-- ---------------------------------------------------------------- users
CREATE TABLE reg (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  uusername TEXT COLLATE NOCASE,
  upassword TEXT COLLATE NOCASE DEFAULT '',
  uemail TEXT COLLATE NOCASE DEFAULT '',
  uquestion TEXT COLLATE NOCASE DEFAULT '',
  uanswer TEXT COLLATE NOCASE DEFAULT '',
  passcode TEXT COLLATE NOCASE DEFAULT '',
  mailmark TEXT COLLATE NOCASE DEFAULT '',
  ulock TEXT COLLATE NOCASE DEFAULT '0',
  umark TEXT COLLATE NOCASE DEFAULT '1',
  level TEXT COLLATE NOCASE DEFAULT '',
  team TEXT COLLATE NOCASE DEFAULT '',
  enddate DATETIME DEFAULT '1900-01-01 00:00:00',   -- 1900-01-01 = no expiry
  regdate DATETIME DEFAULT (datetime('now','localtime')),
  uplogin DATETIME,
  logincount INT DEFAULT 0,
  ip TEXT COLLATE NOCASE DEFAULT '',
  spacetotal INT DEFAULT 0,
  money INT DEFAULT 0,
  jf INT DEFAULT 0,
  cxnum INT DEFAULT 0,
  maxcount INT DEFAULT 0,
  maxcountdate DATETIME,
  style INT DEFAULT 0,
  realname TEXT COLLATE NOCASE DEFAULT '',
  sex TEXT COLLATE NOCASE DEFAULT '',
  url TEXT COLLATE NOCASE DEFAULT '',
  qq TEXT COLLATE NOCASE DEFAULT '',
  msn TEXT COLLATE NOCASE DEFAULT '',
  phone TEXT COLLATE NOCASE DEFAULT '',
  address TEXT COLLATE NOCASE DEFAULT '',
  company TEXT COLLATE NOCASE DEFAULT '',
  bm TEXT COLLATE NOCASE DEFAULT '',
  recommend TEXT COLLATE NOCASE DEFAULT '',
  tjuser TEXT COLLATE NOCASE DEFAULT '',
  domain TEXT COLLATE NOCASE DEFAULT '',
  allowurl TEXT COLLATE NOCASE DEFAULT '',
  gg TEXT COLLATE NOCASE DEFAULT '',
  spacetitle TEXT COLLATE NOCASE DEFAULT '',
  spacepass TEXT COLLATE NOCASE DEFAULT '',
  allowadd TEXT COLLATE NOCASE DEFAULT '1',
  allowly TEXT COLLATE NOCASE DEFAULT '1',
  mode TEXT COLLATE NOCASE DEFAULT '0',               -- '1' = ActiveX uploader (uploadA.aspx), else the form upload
  link TEXT COLLATE NOCASE DEFAULT '',
  role TEXT COLLATE NOCASE DEFAULT '',
  dept TEXT COLLATE NOCASE DEFAULT '',
  dept2 TEXT COLLATE NOCASE DEFAULT '',
  dept3 TEXT COLLATE NOCASE DEFAULT '',
  dept4 TEXT COLLATE NOCASE DEFAULT '',
  dept5 TEXT COLLATE NOCASE DEFAULT '',
  workgroup TEXT COLLATE NOCASE DEFAULT '',
  workgroup2 TEXT COLLATE NOCASE DEFAULT '',
  workgroup3 TEXT COLLATE NOCASE DEFAULT '',
  workgroup4 TEXT COLLATE NOCASE DEFAULT '',
  workgroup5 TEXT COLLATE NOCASE DEFAULT ''
);
CREATE INDEX reg_uusername ON reg (uusername);

-- ---------------------------------------------------------------- sub-accounts of a user
CREATE TABLE login (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  username TEXT COLLATE NOCASE DEFAULT '',
  password TEXT COLLATE NOCASE DEFAULT '',
  root TEXT COLLATE NOCASE DEFAULT '',      -- admin otherlogin.aspx starts with where root='1'
  limit1 TEXT COLLATE NOCASE DEFAULT '',
  limit2 TEXT COLLATE NOCASE DEFAULT '',
  limit3 TEXT COLLATE NOCASE DEFAULT '',
  limit4 TEXT COLLATE NOCASE DEFAULT '',
  limit5 TEXT COLLATE NOCASE DEFAULT '',
  limit6 TEXT COLLATE NOCASE DEFAULT '',
  limit7 TEXT COLLATE NOCASE DEFAULT '',
  limit8 TEXT COLLATE NOCASE DEFAULT '',
  limit9 TEXT COLLATE NOCASE DEFAULT '',
  limit10 TEXT COLLATE NOCASE DEFAULT '',
  limit11 TEXT COLLATE NOCASE DEFAULT '',
  limit12 TEXT COLLATE NOCASE DEFAULT '',
  limit13 TEXT COLLATE NOCASE DEFAULT '',
  limit14 TEXT COLLATE NOCASE DEFAULT '',
  limit15 TEXT COLLATE NOCASE DEFAULT ''
);

-- ---------------------------------------------------------------- file and folder index (one row per file or folder)
-- Text columns have no default: the code tells rows apart by NULL (files have DirName NULL, folders FileName NULL;
-- Share NULL = a row made only for a pick/mail code; Root NULL, see share.aspx).
CREATE TABLE AllPath (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  UserName TEXT COLLATE NOCASE,
  Postion TEXT,
  DirName TEXT,
  FileName TEXT,
  FileSize INT DEFAULT 0,
  FileExt TEXT COLLATE NOCASE,
  LastTime DATETIME,
  Note TEXT COLLATE NOCASE,
  Share TEXT COLLATE NOCASE,
  ShareSee TEXT COLLATE NOCASE,
  ShareAdd TEXT COLLATE NOCASE,
  ShareEdit TEXT COLLATE NOCASE,
  ShareDel TEXT COLLATE NOCASE,
  AddFile TEXT COLLATE NOCASE,
  EditFile TEXT COLLATE NOCASE,
  DelFile TEXT COLLATE NOCASE,
  OpenPass TEXT COLLATE NOCASE,
  Kind INT DEFAULT 0,
  Root TEXT COLLATE NOCASE,
  [top] TEXT COLLATE NOCASE,
  good TEXT COLLATE NOCASE,
  usertop TEXT COLLATE NOCASE,
  usergood TEXT COLLATE NOCASE,
  DownCount INT DEFAULT 0,
  PickCode TEXT COLLATE NOCASE,
  PickTime DATETIME,
  pickcount INT DEFAULT 0,
  MailCode TEXT COLLATE NOCASE,
  MailTime DATETIME,
  MailCodecount INT DEFAULT 0,
  UploadCode TEXT COLLATE NOCASE,
  UploadCodeTime DATETIME,
  isdel TEXT COLLATE NOCASE,
  userdel TEXT COLLATE NOCASE,
  mark TEXT COLLATE NOCASE,
  uploadperson TEXT COLLATE NOCASE,
  editperson TEXT COLLATE NOCASE,
  maildowntime INT DEFAULT 0,
  maildowncount INT DEFAULT 0,
  qs TEXT COLLATE NOCASE,
  lockname TEXT COLLATE NOCASE,
  locktime TEXT COLLATE NOCASE,
  safe INT DEFAULT 0,
  outshare TEXT COLLATE NOCASE,
  share1company TEXT COLLATE NOCASE,
  share1dept TEXT COLLATE NOCASE,
  share1workgroup TEXT COLLATE NOCASE,
  share1user TEXT COLLATE NOCASE,
  share2company TEXT COLLATE NOCASE,
  share2dept TEXT COLLATE NOCASE,
  share2workgroup TEXT COLLATE NOCASE,
  share2user TEXT COLLATE NOCASE,
  share3company TEXT COLLATE NOCASE,
  share3dept TEXT COLLATE NOCASE,
  share3workgroup TEXT COLLATE NOCASE,
  share3user TEXT COLLATE NOCASE,
  share4company TEXT COLLATE NOCASE,
  share4dept TEXT COLLATE NOCASE,
  share4workgroup TEXT COLLATE NOCASE,
  share4user TEXT COLLATE NOCASE
);
CREATE INDEX allpath_user ON AllPath (UserName, Postion);

-- ---------------------------------------------------------------- share categories (root 0 = top level, else the parent kind id)
CREATE TABLE kind (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  kind TEXT COLLATE NOCASE DEFAULT '',
  korder INT DEFAULT 0,
  root INT DEFAULT 0
);

-- ---------------------------------------------------------------- administrators and their log
CREATE TABLE admin (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  adminname TEXT COLLATE NOCASE,
  adminpass TEXT COLLATE NOCASE DEFAULT '',   -- Tools.MD5(password, Config.passtype)
  isadmin TEXT COLLATE NOCASE DEFAULT '',     -- '1' = superuser, else flag holds the permission codes
  flag TEXT COLLATE NOCASE DEFAULT ''
);

CREATE TABLE Admin_Log (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  actionpostion TEXT COLLATE NOCASE DEFAULT '',
  [action] TEXT COLLATE NOCASE DEFAULT '',
  ActionTime DATETIME,
  ip TEXT COLLATE NOCASE DEFAULT '',
  actionuser TEXT COLLATE NOCASE DEFAULT '',
  type TEXT COLLATE NOCASE DEFAULT '',
  ToUser TEXT COLLATE NOCASE DEFAULT '',
  hostname TEXT COLLATE NOCASE DEFAULT ''
);

-- ---------------------------------------------------------------- user navigation tree (LeftTree.aspx)
-- ParentNodeId NULL = root node; same type as Id (Int64) for the DataRelation. Target '_blank' / '_top' open
-- a window, any other value ('main') opens the page in the content frame. m '1' = attach the user's folder tree.
CREATE TABLE Menu (
  Id INTEGER PRIMARY KEY AUTOINCREMENT,
  ParentNodeId INTEGER,
  [Text] TEXT COLLATE NOCASE DEFAULT '',
  ImageUrl TEXT COLLATE NOCASE DEFAULT '',
  [Url] TEXT COLLATE NOCASE DEFAULT '',
  [Target] TEXT COLLATE NOCASE DEFAULT '',
  [Show] TEXT COLLATE NOCASE DEFAULT '1',
  OrderID INT DEFAULT 0,
  [Sys] TEXT COLLATE NOCASE DEFAULT '',
  Depth INT DEFAULT 0,
  Expand TEXT COLLATE NOCASE DEFAULT '0',
  m TEXT COLLATE NOCASE DEFAULT ''
);

-- ---------------------------------------------------------------- styles (skins)
CREATE TABLE style (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  pic TEXT COLLATE NOCASE DEFAULT '',
  title TEXT COLLATE NOCASE DEFAULT '',
  path TEXT COLLATE NOCASE DEFAULT '',
  show TEXT COLLATE NOCASE DEFAULT '',
  mr TEXT COLLATE NOCASE DEFAULT ''
);

-- ---------------------------------------------------------------- bulletins; level/team are ',a,b,' lists
CREATE TABLE gg (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  level TEXT COLLATE NOCASE DEFAULT '',
  team TEXT COLLATE NOCASE DEFAULT '',
  guest TEXT COLLATE NOCASE DEFAULT '',
  title TEXT COLLATE NOCASE DEFAULT '',
  content TEXT COLLATE NOCASE DEFAULT '',
  [datetime] DATETIME,
  adduser TEXT COLLATE NOCASE DEFAULT ''
);

-- ---------------------------------------------------------------- JavaScript embed widgets (homeapply.aspx)
CREATE TABLE transfer (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  T_name TEXT COLLATE NOCASE DEFAULT '',
  T_sm TEXT COLLATE NOCASE DEFAULT '',
  T_type TEXT COLLATE NOCASE DEFAULT '',
  T_count INT DEFAULT 0,
  T_len INT DEFAULT 0,
  T_order TEXT COLLATE NOCASE DEFAULT '',
  T_filter TEXT COLLATE NOCASE DEFAULT '',
  T_user TEXT COLLATE NOCASE DEFAULT '',
  T_kind TEXT COLLATE NOCASE DEFAULT '',
  T_level TEXT COLLATE NOCASE DEFAULT '',
  Skin_Head TEXT COLLATE NOCASE DEFAULT '',
  Skin_Main TEXT COLLATE NOCASE DEFAULT '',
  Skin_Footer TEXT COLLATE NOCASE DEFAULT ''
);

-- ---------------------------------------------------------------- copy-link / player codes ({fileurl} is replaced)
CREATE TABLE copyurl (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  title TEXT COLLATE NOCASE DEFAULT '',
  code TEXT COLLATE NOCASE DEFAULT '',
  type TEXT COLLATE NOCASE DEFAULT '',
  sht TEXT COLLATE NOCASE DEFAULT '',
  mr TEXT COLLATE NOCASE DEFAULT ''
);

CREATE TABLE shorturl (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  url TEXT COLLATE NOCASE DEFAULT '',
  usetime DATETIME
);

-- ---------------------------------------------------------------- chunked uploads (Service.asmx)
CREATE TABLE UPTasks (
  ID INTEGER PRIMARY KEY AUTOINCREMENT,
  [Name] TEXT COLLATE NOCASE DEFAULT '',
  [Virual] TEXT COLLATE NOCASE DEFAULT '',
  [Suffix] TEXT COLLATE NOCASE DEFAULT '',
  [Size] INT DEFAULT 0,
  [Loaded] INT DEFAULT 0,
  [threads] INT DEFAULT 0
);

-- ---------------------------------------------------------------- FTP server accounts (Serv-U style)
CREATE TABLE UserAccounts (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  UserName TEXT COLLATE NOCASE,
  Password TEXT COLLATE NOCASE DEFAULT '',
  Access TEXT COLLATE NOCASE DEFAULT '',
  HomeDir TEXT COLLATE NOCASE DEFAULT '',
  Groups TEXT COLLATE NOCASE DEFAULT '',
  MaxUsers INT DEFAULT 0,
  MaxUp INT DEFAULT 0,
  MaxDown INT DEFAULT 0,
  Privilege INT DEFAULT 0,
  QuotaMax DOUBLE DEFAULT 0,
  QuotaEnable BIT DEFAULT 0,
  Disable BIT DEFAULT 0,
  LockHomeDir BIT DEFAULT 0,
  RelPaths BIT DEFAULT 0,
  Expiration DATETIME DEFAULT '1980-01-01 00:00:00'   -- 1980-01-01 = no limit
);

-- ---------------------------------------------------------------- messages, guestbook, friends, reports, download log
CREATE TABLE message (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  From_User TEXT COLLATE NOCASE DEFAULT '',
  To_User TEXT COLLATE NOCASE DEFAULT '',
  Title TEXT COLLATE NOCASE DEFAULT '',
  Content TEXT COLLATE NOCASE DEFAULT '',
  SendTime DATETIME,
  InceptTime DATETIME,                 -- NULL = unread
  Type TEXT COLLATE NOCASE DEFAULT '',  -- '1' inbox, '2' draft, '3' sent, '4' trash
  friend TEXT COLLATE NOCASE DEFAULT ''
);

CREATE TABLE ly (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  username TEXT COLLATE NOCASE DEFAULT '',
  ly_user TEXT COLLATE NOCASE DEFAULT '',
  ly_content TEXT COLLATE NOCASE DEFAULT '',
  ly_time DATETIME,
  ly_reply TEXT COLLATE NOCASE,
  reply_time DATETIME
);

CREATE TABLE friend (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  UserName TEXT COLLATE NOCASE DEFAULT '',
  FriendName TEXT COLLATE NOCASE DEFAULT ''
);

CREATE TABLE jb (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  [mail] TEXT COLLATE NOCASE DEFAULT '',
  url TEXT COLLATE NOCASE DEFAULT '',
  type TEXT COLLATE NOCASE DEFAULT '',
  [memo] TEXT COLLATE NOCASE DEFAULT '',
  jbtime DATETIME
);

CREATE TABLE DownShow (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  UserName TEXT COLLATE NOCASE DEFAULT '',
  FileURL TEXT COLLATE NOCASE DEFAULT '',
  DownTime DATETIME,
  DownUser TEXT COLLATE NOCASE DEFAULT '',
  DownSize INT DEFAULT 0,
  FromUrl TEXT COLLATE NOCASE DEFAULT ''
);

-- ---------------------------------------------------------------- orders and prepaid cards
CREATE TABLE ord (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  username TEXT COLLATE NOCASE DEFAULT '',
  fromusername TEXT COLLATE NOCASE DEFAULT '',
  ord TEXT COLLATE NOCASE DEFAULT '',
  lx INT DEFAULT 0,                    -- Level.id
  buycount INT DEFAULT 0,
  money INT DEFAULT 0,
  done TEXT COLLATE NOCASE DEFAULT '',  -- '1' = paid
  [datetime] DATETIME
);

CREATE TABLE card (
  id INTEGER PRIMARY KEY AUTOINCREMENT,
  cardcode TEXT COLLATE NOCASE DEFAULT '',
  cardpass TEXT COLLATE NOCASE DEFAULT '',
  money INT DEFAULT 0,
  username TEXT COLLATE NOCASE DEFAULT '',   -- '' = not used yet
  [datetime] DATETIME
);

-- ================================================================ seed rows

INSERT INTO config (Title, Userpath, temppath, ValidateCode, ValidateCode1, ValidateCode2,
  Uploadmode, NoType, AllowType, Downmode, Allowreg, RegSH,
  Filetype, Editfiletype, Picfiletype, Playfiletype, editpictype,
  Level, Team, Agreement, Mailip, Mailname, Mailusername, Mailpassword,
  Downcount, NoTwoUrl, bottom, userlist, mailval, usezip, dupip, dupregtime,
  maildowntime, maildowncount, mailcontent, filter, linecount, usechinese,
  len1, len2, len3, len4, pickday, pickcount, ftphost, logo,
  jf_use, jf_reg, jf_tj, jf1, jf2, outteam,
  usepay, alipaypartner, alipayemail, alipaykey, bankcode, bankmd5, banksubmit,
  allowip, allowregip, passtype, time1, time2, time3, time4,
  passmailt, passmail, expirymailt, expirymail, markmailt, markmail,
  regcount, sendregsucc, regsuccmailt, regsuccmail,
  userdel, noshow1, noshow2, noshow3, noshow4, noshow5,
  Adv1, Adv2, Adv3, Adv4, Adv5, Adv6)
VALUES ('Webdisk', 'userfiles/', 'temp/', '0', '0', '0',
  '1', 'asp|aspx|asa|asax|ascx|ashx|asmx|axd|config|exe|bat|php|cgi',
  'jpg|jpeg|gif|png|bmp|txt|doc|xls|ppt|pdf|zip|rar|mp3|wma|wmv|avi|mp4|swf|htm|html|xml|url',
  '1', '1', '0',
  'doc|xls|ppt|pdf|txt|zip|rar|jpg|gif|png|bmp|mp3|wma|wmv|avi|swf|htm|html|xml|url',
  'txt|htm|html|css|js|xml|ini|log|doc|xls',
  'jpg|jpeg|gif|png|bmp',
  'mp3|wma|wav|mid|wmv|avi|mpg|mpeg|asf|mp4|flv|swf',
  'jpg|jpeg|gif|png|bmp',
  'Free', '', '', '127.0.0.1', 'webdisk@localhost', '', '',
  '30', 'www', 'Webdisk', '1', '0', '1', '1', '0',
  '7', '100',
  '&fromname 给您发送了文件：&downurl<br>&content<br>发件人邮箱：&frommail',
  '', '20', '1',
  '3', '16', '6', '16', '7', '100', '127.0.0.1', '',
  '1', '0', '0', '1', '10', '',
  '1', '2088000000000000', 'pay@localhost', 'testalipaykey', '1001', 'testbankmd5key', '0',
  '', '', '0', '0', '0', '0', '0',
  '找回密码', '&username：请打开 &url 重设密码。',
  '帐户即将到期', '&username：您的帐户将于 &date 到期，续费请访问 &url 。',
  '激活帐户', '&username：请打开 &url 激活帐户。',
  '0', '0', '注册成功', '欢迎注册 Webdisk。',
  '0', '0', '0', '0', '0', '0',
  '', '', '', '', '', '');

-- levels: Free is the default (Config.Level); VIP is bought for 10 a month (jd = the language's pay/month text)
INSERT INTO Level (id, level, spacesize, uploadsize, [order], enddate, TwoUrl, FriendCount, LyCount, SmsCount, rate, money, jd,
  limit1, limit2, limit3, limit4, limit5, limit6, limit7, limit8, limit9, limit10, limit11, limit12, limit13, limit14,
  maxdown, ftp, sm, hide, tools, outlink, fromurl1, fromurl2)
VALUES (1, 'Free', 1000, 100, 1, 0, '', 0, 0, 0, 0, 0, '月',
  '1', '1', '1', '1', '1', '1', '1', '1', '1', '1', '1', '1', '1', '1',
  0, '', '免费用户', '0', '1', '1', '', '');
INSERT INTO Level (id, level, spacesize, uploadsize, [order], enddate, TwoUrl, FriendCount, LyCount, SmsCount, rate, money, jd,
  limit1, limit2, limit3, limit4, limit5, limit6, limit7, limit8, limit9, limit10, limit11, limit12, limit13, limit14,
  maxdown, ftp, sm, hide, tools, outlink, fromurl1, fromurl2)
VALUES (2, 'VIP', 2000, 200, 2, 30, '', 0, 0, 0, 0, 10, '月',
  '1', '1', '1', '1', '1', '1', '1', '1', '1', '1', '1', '1', '1', '1',
  0, '', 'VIP 用户', '0', '1', '1', '', '');

INSERT INTO style (id, pic, title, path, show, mr)
VALUES (1, 'style/default/style.gif', '默认样式', 'style/default/style.css', '1', '1');

-- administrator admin / admin888 (upper-case MD5, passtype '0')
INSERT INTO admin (id, adminname, adminpass, isadmin, flag)
VALUES (1, 'admin', '7FEF6171469E80D32C0559F88B377245', '1', '');

-- user menu
INSERT INTO Menu (Id, ParentNodeId, [Text], ImageUrl, [Url], [Target], [Show], OrderID, [Sys], Depth, Expand, m) VALUES
 (1,  NULL, '首页',       'pics/folder2.gif', 'right.aspx',         'main', '1', 1, '1', 0, '0', ''),
 (2,  NULL, '我的网盘',   'pics/folder2.gif', 'ContentPane.aspx',   'main', '1', 2, '1', 0, '1', '1'),
 (3,  NULL, '文件',       'pics/folder2.gif', '',                   'main', '1', 3, '1', 0, '1', ''),
 (4,  3,    '上传文件',   'pics/folder2.gif', 'upload.aspx?Path=/', 'main', '1', 1, '1', 1, '0', ''),
 (5,  3,    '我的共享',   'pics/folder2.gif', 'sharesee.aspx',      'main', '1', 2, '1', 1, '0', ''),
 (6,  3,    '共享文件',   'pics/folder2.gif', 'allshare.aspx',      'main', '1', 3, '1', 1, '0', ''),
 (7,  3,    '共享目录',   'pics/folder2.gif', 'allfolder.aspx',     'main', '1', 4, '1', 1, '0', ''),
 (8,  3,    '提取码',     'pics/folder2.gif', 'codelist.aspx',      'main', '1', 5, '1', 1, '0', ''),
 (9,  3,    '收到的文件', 'pics/folder2.gif', 'uploadfile.aspx',    'main', '1', 6, '1', 1, '0', ''),
 (10, 3,    '下载统计',   'pics/folder2.gif', 'downcount.aspx',     'main', '1', 7, '1', 1, '0', ''),
 (11, NULL, '帐户',       'pics/folder2.gif', '',                   'main', '1', 4, '1', 0, '1', ''),
 (12, 11,   '个人资料',   'pics/folder2.gif', 'regedit.aspx',       'main', '1', 1, '1', 1, '0', ''),
 (13, 11,   '空间设置',   'pics/folder2.gif', 'mysetup.aspx',       'main', '1', 2, '1', 1, '0', ''),
 (14, 11,   '界面风格',   'pics/folder2.gif', 'mystyle.aspx',       'main', '1', 3, '1', 1, '0', ''),
 (15, 11,   '子帐户',     'pics/folder2.gif', 'mylogin.aspx',       'main', '1', 4, '1', 1, '0', ''),
 (16, 11,   '我的余额',   'pics/folder2.gif', 'mymoney.aspx',       'main', '1', 5, '1', 1, '0', ''),
 (17, 11,   '升级',       'pics/folder2.gif', 'pay.aspx',           'main', '1', 6, '1', 1, '0', ''),
 (18, 11,   '付费记录',   'pics/folder2.gif', 'payhistory.aspx',    'main', '1', 7, '1', 1, '0', ''),
 (19, NULL, '交流',       'pics/folder2.gif', '',                   'main', '1', 5, '1', 0, '1', ''),
 (20, 19,   '我的好友',   'pics/folder2.gif', 'myfriend.aspx',      'main', '1', 1, '1', 1, '0', ''),
 (21, 19,   '加我的人',   'pics/folder2.gif', 'myfriendadd.aspx',   'main', '1', 2, '1', 1, '0', ''),
 (22, 19,   '查找用户',   'pics/folder2.gif', 'search_user.aspx',   'main', '1', 3, '1', 1, '0', ''),
 (23, 19,   '短消息',     'pics/folder2.gif', 'user_sms.aspx',      'main', '1', 4, '1', 1, '0', ''),
 (24, 19,   '留言',       'pics/folder2.gif', 'user_ly.aspx',       'main', '1', 5, '1', 1, '0', '');

-- default copy-link format
INSERT INTO copyurl (id, title, code, type, sht, mr)
VALUES (1, '下载地址', '{fileurl}', '', '', '1');

-- bulletin for the Free and VIP levels, also shown to guests
INSERT INTO gg (id, level, team, guest, title, content, [datetime], adduser)
VALUES (1, ',Free,VIP,', '', '1', '欢迎使用 Webdisk', '欢迎使用 Webdisk 网络硬盘。', '2024-01-01 00:00:00', 'admin');

-- share categories: two top-level kinds, one sub-kind under each
INSERT INTO kind (id, kind, korder, root) VALUES (1, '文档', 1, 0);
INSERT INTO kind (id, kind, korder, root) VALUES (2, '软件', 2, 0);
INSERT INTO kind (id, kind, korder, root) VALUES (3, '文本', 1, 1);
INSERT INTO kind (id, kind, korder, root) VALUES (4, '工具', 1, 2);

-- prepaid cards (unused: username '')
INSERT INTO card (id, cardcode, cardpass, money, username, [datetime]) VALUES (1, 'TEST0001', '11112222', 100, '', NULL);
INSERT INTO card (id, cardcode, cardpass, money, username, [datetime]) VALUES (2, 'TEST0002', '33334444', 50, '', NULL);

COMMIT;
