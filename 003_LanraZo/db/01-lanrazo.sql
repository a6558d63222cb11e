-- LanraZo's own tables and the stored procedures of the core classes
-- (LanraZoItem, LanraZoUser, Login, BaseItem).
USE LanraZo;

CREATE TABLE Site (
	SiteID INT PRIMARY KEY,
	Name VARCHAR(100) NOT NULL
);

CREATE TABLE Section (
	SectionID INT PRIMARY KEY,
	SiteID INT NOT NULL,
	ParentID INT NULL,
	Name VARCHAR(100) NOT NULL,
	ShowInSearch BOOLEAN NOT NULL DEFAULT 1
);

CREATE TABLE Item (
	ItemID INT AUTO_INCREMENT PRIMARY KEY,
	ItemTypeID INT NOT NULL,
	Title VARCHAR(100) NOT NULL,
	Summary VARCHAR(500) NOT NULL DEFAULT '',
	Keywords TEXT,
	Content MEDIUMTEXT,
	EventStartDate DATETIME NULL,
	EventEndDate DATETIME NULL,
	EventLocation VARCHAR(255) NULL,
	EventContactName VARCHAR(100) NULL,
	EventContactPhone VARCHAR(10) NULL,
	EventContactPhoneType VARCHAR(20) NULL,
	EventContactEmail VARCHAR(100) NULL,
	ExternalContentURL VARCHAR(255) NULL,
	ExternalContentType VARCHAR(20) NULL
);

-- An item's place in a site: its parent, section and lineage (the ancestors, as ",1,5,").
CREATE TABLE ItemSite (
	ItemID INT NOT NULL,
	SiteID INT NOT NULL,
	ParentID INT NOT NULL,
	SectionID INT NOT NULL,
	Lineage VARCHAR(255) NOT NULL,
	Depth INT NOT NULL DEFAULT 0,
	SortOrder INT NOT NULL DEFAULT 0,
	ScopeTypeID INT NOT NULL DEFAULT 1,
	PostDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
	ExpireDate DATETIME NOT NULL DEFAULT '9999-12-31',
	LastSavedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
	Inactive BOOLEAN NOT NULL DEFAULT 0,
	Restricted BOOLEAN NOT NULL DEFAULT 0,
	ApprovalLevel INT NOT NULL DEFAULT 0,
	RequiredApprovalLevel INT NOT NULL DEFAULT 0,
	Deleted BOOLEAN NOT NULL DEFAULT 0,
	PRIMARY KEY (ItemID, SiteID)
);

CREATE TABLE ItemDraft (
	ItemID INT PRIMARY KEY,
	ItemTypeID INT NOT NULL,
	Title VARCHAR(100) NOT NULL,
	Summary VARCHAR(500) NOT NULL DEFAULT '',
	Keywords TEXT,
	Content MEDIUMTEXT,
	DraftApprovalTypeID INT NOT NULL,
	UserID INT NOT NULL,
	CreatedDate DATETIME NOT NULL
);

-- The saved versions of items; a deleted item keeps its last version here.
CREATE TABLE ItemHistory (
	ItemHistoryID BIGINT AUTO_INCREMENT PRIMARY KEY,
	ItemID INT NOT NULL,
	Title VARCHAR(100) NOT NULL,
	Summary VARCHAR(500) NOT NULL DEFAULT '',
	Keywords TEXT,
	Content MEDIUMTEXT,
	UserID INT NULL,
	SaveDate DATETIME NOT NULL
);

CREATE TABLE Users (
	UserID INT AUTO_INCREMENT PRIMARY KEY,
	UserName VARCHAR(50) NULL,
	Password VARCHAR(50) NOT NULL DEFAULT '',
	FirstName VARCHAR(50) NOT NULL DEFAULT '',
	MiddleInitial VARCHAR(1) NOT NULL DEFAULT '',
	LastName VARCHAR(50) NOT NULL DEFAULT '',
	Context VARCHAR(255) NOT NULL DEFAULT '',
	Phone VARCHAR(10) NOT NULL DEFAULT '',
	PhoneExtension VARCHAR(20) NOT NULL DEFAULT '',
	PhoneType VARCHAR(20) NOT NULL DEFAULT '',
	Email VARCHAR(100) NOT NULL DEFAULT '',
	DivisionID INT NULL,
	AuthorityID INT NOT NULL DEFAULT 0,
	EmployeeType VARCHAR(50) NOT NULL DEFAULT 'Employee',
	Comments TEXT,
	LastLoggedIn DATETIME NULL,
	Deleted BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE LanraZoGroup (
	GroupID INT PRIMARY KEY,
	Name VARCHAR(100) NOT NULL,
	IsSingleMember BOOLEAN NOT NULL DEFAULT 0
);

CREATE TABLE GroupMember (
	GroupID INT NOT NULL,
	UserID INT NOT NULL,
	IsGroupAdmin BOOLEAN NOT NULL DEFAULT 0,
	PRIMARY KEY (GroupID, UserID)
);

-- The authority (0 to 5) of a user or of a group over an item and the branch below it.
CREATE TABLE ItemAuthority (
	ItemID INT NOT NULL,
	UserID INT NULL,
	GroupID INT NULL,
	Authority INT NOT NULL
);

CREATE TABLE ItemLock (
	ItemID INT PRIMARY KEY,
	UserID INT NOT NULL,
	ExpirationDate DATETIME NOT NULL
);

DELIMITER //

CREATE PROCEDURE GetItem(IN ItemID INT, IN SiteID INT)
BEGIN
	SELECT s.ItemID, s.SiteID, s.ParentID, s.SectionID, i.ItemTypeID, i.Title, i.Summary, s.Lineage,
		s.Inactive, s.Restricted, s.ScopeTypeID, s.PostDate, s.ExpireDate, s.ApprovalLevel, s.RequiredApprovalLevel,
		EXISTS (SELECT 1 FROM ItemDraft d WHERE d.ItemID = s.ItemID) AS HasDraft
	FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID
	WHERE s.ItemID = ItemID AND s.SiteID = SiteID AND s.Deleted = 0;
END //

CREATE PROCEDURE GetItemContent(IN ItemID INT)
BEGIN
	SELECT i.Content FROM Item i WHERE i.ItemID = ItemID;
END //

CREATE PROCEDURE GetLanraZoUser(IN UserName VARCHAR(50), IN UpdateLastLoggedIn BOOLEAN)
BEGIN
	DECLARE id INT;
	SELECT u.UserID INTO id FROM Users u WHERE u.UserName = UserName AND u.Deleted = 0;
	IF UpdateLastLoggedIn THEN
		UPDATE Users u SET u.LastLoggedIn = NOW() WHERE u.UserID = id;
	END IF;
	SELECT u.UserID, u.UserName, u.Password, u.FirstName, u.LastName, u.Context FROM Users u WHERE u.UserID = id;
	SELECT m.GroupID FROM GroupMember m WHERE m.UserID = id;
	SELECT a.ItemID, a.Authority FROM ItemAuthority a
	WHERE a.UserID = id OR a.GroupID IN (SELECT m.GroupID FROM GroupMember m WHERE m.UserID = id);
END //

CREATE PROCEDURE GetGroups()
BEGIN
	SELECT g.GroupID, g.Name FROM LanraZoGroup g ORDER BY g.Name;
END //

CREATE PROCEDURE DeleteLocksForUser(IN UserID INT)
BEGIN
	DELETE FROM ItemLock WHERE ItemLock.UserID = UserID;
END //

DELIMITER ;

GRANT EXECUTE ON PROCEDURE LanraZo.GetLanraZoUser TO 'lanrazo_viewer'@'%';
