create table PAGEACC_UserInfo (
	UserID integer primary key autoincrement,
	UserName varchar(50),
	Password varchar(50),
	IsAdmin bit not null default 0,
	AddTime datetime,
	UpdateTime datetime
);

create table PAGEACC_Config (
	PageID integer primary key autoincrement,
	Description varchar(255),
	Url varchar(255),
	StartTime varchar(10),
	EndTime varchar(10),
	Priority integer,
	TimeInterval integer,
	SavePath varchar(255),
	CopyPath text,
	UserID integer,
	UserName varchar(50),
	HashCode varchar(50),
	RunCount integer not null default 0,
	ErrorCount integer not null default 0,
	LastRunTime datetime
);
