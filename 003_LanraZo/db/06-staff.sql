-- The staff directory: divisions, job titles, locations with their codes, org units, and
-- the people's places and phone numbers; with the procedures of its controls.
USE LanraZo;

CREATE TABLE Division (
	DivisionID INT PRIMARY KEY,
	Name VARCHAR(100) NOT NULL,
	DefaultStaffDirectoryAuthorityID INT NOT NULL DEFAULT 1
);

CREATE TABLE JobTitle (
	JobTitleID INT AUTO_INCREMENT PRIMARY KEY,
	Name VARCHAR(100) NOT NULL,
	DivisionID INT NOT NULL
);

CREATE TABLE Location (
	LocationID INT AUTO_INCREMENT PRIMARY KEY,
	Name VARCHAR(100) NOT NULL,
	StreetAddress VARCHAR(50) NOT NULL DEFAULT '',
	SuiteNumber VARCHAR(50) NOT NULL DEFAULT '',
	City VARCHAR(50) NOT NULL DEFAULT '',
	ZipCode VARCHAR(10) NOT NULL DEFAULT '',
	Phone VARCHAR(14) NOT NULL DEFAULT '',
	TTY VARCHAR(14) NOT NULL DEFAULT '',
	Fax VARCHAR(14) NOT NULL DEFAULT '',
	County VARCHAR(20) NOT NULL DEFAULT '',
	Region INT NULL,
	DivisionID INT NOT NULL
);

-- A location's codes (###-XX-###-XX-X) and their property control coordinators.
CREATE TABLE LocationCode (
	Code VARCHAR(50) PRIMARY KEY,
	LocationID INT NOT NULL,
	Description VARCHAR(100) NOT NULL DEFAULT '',
	UserID INT NULL
);

CREATE TABLE OrgUnit (
	OrgUnitID INT AUTO_INCREMENT PRIMARY KEY,
	Name VARCHAR(100) NOT NULL,
	ParentID INT NULL,
	SupervisorID INT NULL,
	DivisionID INT NOT NULL
);

CREATE TABLE UserJobTitle (UserID INT NOT NULL, JobTitleID INT NOT NULL, PRIMARY KEY (UserID, JobTitleID));
CREATE TABLE UserLocation (UserID INT NOT NULL, LocationID INT NOT NULL, PRIMARY KEY (UserID, LocationID));
CREATE TABLE UserOrgUnit (UserID INT NOT NULL, OrgUnitID INT NOT NULL, PRIMARY KEY (UserID, OrgUnitID));
CREATE TABLE PhoneNumber (
	UserID INT NOT NULL,
	Phone VARCHAR(10) NOT NULL,
	Extension VARCHAR(20) NOT NULL DEFAULT '',
	PhoneType VARCHAR(20) NOT NULL DEFAULT 'Voice',
	PrivateNumber BOOLEAN NOT NULL DEFAULT 0,
	`Rank` INT NOT NULL DEFAULT 1
);

DELIMITER //

CREATE PROCEDURE GetStaffDirectoryAuthority(IN UserID INT, OUT AuthorityID INT, OUT DivisionID INT)
BEGIN
	SELECT u.AuthorityID, u.DivisionID INTO AuthorityID, DivisionID FROM Users u WHERE u.UserID = UserID AND u.Deleted = 0;
END //

CREATE PROCEDURE GetDivisions()
BEGIN
	SELECT d.DivisionID, d.Name, d.DefaultStaffDirectoryAuthorityID FROM Division d ORDER BY d.Name;
END //

CREATE PROCEDURE SaveDivision(IN DivisionID INT, IN Name VARCHAR(100), IN DefaultStaffDirectoryAuthorityID INT)
BEGIN
	UPDATE Division d SET d.Name = Name, d.DefaultStaffDirectoryAuthorityID = DefaultStaffDirectoryAuthorityID WHERE d.DivisionID = DivisionID;
END //

-- A division that people, locations, job titles or org units belong to is not deleted.
CREATE PROCEDURE DeleteDivision(IN DivisionID INT, OUT WasDivisionDeleted BOOLEAN)
BEGIN
	SET WasDivisionDeleted = NOT EXISTS (SELECT 1 FROM Users u WHERE u.DivisionID = DivisionID AND u.Deleted = 0)
		AND NOT EXISTS (SELECT 1 FROM Location l WHERE l.DivisionID = DivisionID) AND NOT EXISTS (SELECT 1 FROM JobTitle j WHERE j.DivisionID = DivisionID)
		AND NOT EXISTS (SELECT 1 FROM OrgUnit o WHERE o.DivisionID = DivisionID);
	IF WasDivisionDeleted THEN DELETE FROM Division WHERE Division.DivisionID = DivisionID; END IF;
END //

CREATE PROCEDURE InsertDivision(IN DivisionID INT, IN Name VARCHAR(100), IN DefaultStaffDirectoryAuthorityID INT, OUT IsDivisionIDBeingUsed BOOLEAN)
BEGIN
	SET IsDivisionIDBeingUsed = EXISTS (SELECT 1 FROM Division d WHERE d.DivisionID = DivisionID);
	IF NOT IsDivisionIDBeingUsed THEN
		INSERT INTO Division (DivisionID, Name, DefaultStaffDirectoryAuthorityID) VALUES (DivisionID, Name, DefaultStaffDirectoryAuthorityID);
	END IF;
END //

CREATE PROCEDURE GetDefaultAuthorityForDivision(IN DivisionID INT, OUT DefaultAuthorityID INT)
BEGIN
	SELECT d.DefaultStaffDirectoryAuthorityID INTO DefaultAuthorityID FROM Division d WHERE d.DivisionID = DivisionID;
END //

CREATE PROCEDURE GetUserDivisionInformation(IN UserID INT, OUT FirstName VARCHAR(50), OUT LastName VARCHAR(50), OUT DivisionID INT, OUT DivisionName VARCHAR(100))
BEGIN
	SELECT u.FirstName, u.LastName, u.DivisionID, d.Name INTO FirstName, LastName, DivisionID, DivisionName
	FROM Users u LEFT JOIN Division d ON d.DivisionID = u.DivisionID WHERE u.UserID = UserID;
END //

-- A person who changes division leaves the places of the old one.
CREATE PROCEDURE UpdateDivisionForStaff(IN UserID INT, IN NewDivisionID INT)
BEGIN
	UPDATE Users u SET u.DivisionID = NewDivisionID WHERE u.UserID = UserID;
	DELETE FROM UserJobTitle WHERE UserJobTitle.UserID = UserID;
	DELETE FROM UserLocation WHERE UserLocation.UserID = UserID;
	DELETE FROM UserOrgUnit WHERE UserOrgUnit.UserID = UserID;
END //

CREATE PROCEDURE GetJobTitleInformation(IN JobTitleID INT, OUT Name VARCHAR(100), OUT DivisionID INT)
BEGIN
	SELECT j.Name, j.DivisionID INTO Name, DivisionID FROM JobTitle j WHERE j.JobTitleID = JobTitleID;
END //

CREATE PROCEDURE SaveJobTitle(IN JobTitleID INT, IN Name VARCHAR(100), IN DivisionID INT, OUT IsJobTitleNameUnique BOOLEAN)
BEGIN
	SET IsJobTitleNameUnique = NOT EXISTS (SELECT 1 FROM JobTitle j WHERE j.Name = Name AND j.DivisionID = DivisionID AND j.JobTitleID <> COALESCE(JobTitleID, 0));
	IF IsJobTitleNameUnique THEN
		IF JobTitleID IS NULL THEN
			INSERT INTO JobTitle (Name, DivisionID) VALUES (Name, DivisionID);
		ELSE
			UPDATE JobTitle j SET j.Name = Name, j.DivisionID = DivisionID WHERE j.JobTitleID = JobTitleID;
		END IF;
	END IF;
END //

CREATE PROCEDURE DeleteJobTitle(IN JobTitleID INT, OUT CanDeleteJobTitle BOOLEAN)
BEGIN
	SET CanDeleteJobTitle = NOT EXISTS (SELECT 1 FROM UserJobTitle u WHERE u.JobTitleID = JobTitleID);
	IF CanDeleteJobTitle THEN DELETE FROM JobTitle WHERE JobTitle.JobTitleID = JobTitleID; END IF;
END //

CREATE PROCEDURE GetLocationInformation(IN LocationID INT, OUT Name VARCHAR(100), OUT StreetAddress VARCHAR(50), OUT SuiteNumber VARCHAR(50),
	OUT City VARCHAR(50), OUT ZipCode VARCHAR(10), OUT Phone VARCHAR(14), OUT TTY VARCHAR(14), OUT Fax VARCHAR(14), OUT County VARCHAR(20),
	OUT Region INT, OUT DivisionID INT)
BEGIN
	SELECT l.Name, l.StreetAddress, l.SuiteNumber, l.City, l.ZipCode, l.Phone, l.TTY, l.Fax, l.County, l.Region, l.DivisionID
	INTO Name, StreetAddress, SuiteNumber, City, ZipCode, Phone, TTY, Fax, County, Region, DivisionID FROM Location l WHERE l.LocationID = LocationID;
	SELECT c.Code AS LocationCode, c.Description, c.UserID, u.FirstName, u.LastName
	FROM LocationCode c LEFT JOIN Users u ON u.UserID = c.UserID WHERE c.LocationID = LocationID ORDER BY c.Code;
END //

-- Saves a location (LocationID NULL adds one) and its codes from
-- <root><locationcode number description userid/></root>.
CREATE PROCEDURE SaveLocation(IN LocationID INT, IN Name VARCHAR(100), IN StreetAddress VARCHAR(50), IN SuiteNumber VARCHAR(50), IN City VARCHAR(50),
	IN ZipCode VARCHAR(10), IN Phone VARCHAR(14), IN TTY VARCHAR(14), IN Fax VARCHAR(14), IN County VARCHAR(20), IN Region INT, IN DivisionID INT,
	IN LocationCodeXML TEXT, OUT IsLocationNameUnique BOOLEAN)
BEGIN
	DECLARE i INT DEFAULT 1;
	SET IsLocationNameUnique = NOT EXISTS (SELECT 1 FROM Location l WHERE l.Name = Name AND l.LocationID <> COALESCE(LocationID, 0));
	IF IsLocationNameUnique THEN
		IF LocationID IS NULL THEN
			INSERT INTO Location (Name, DivisionID) VALUES (Name, DivisionID);
			SET LocationID = LAST_INSERT_ID();
		END IF;
		UPDATE Location l SET l.Name = Name, l.StreetAddress = StreetAddress, l.SuiteNumber = SuiteNumber, l.City = City, l.ZipCode = ZipCode,
			l.Phone = Phone, l.TTY = TTY, l.Fax = Fax, l.County = County, l.Region = Region, l.DivisionID = DivisionID
		WHERE l.LocationID = LocationID;
		DELETE FROM LocationCode WHERE LocationCode.LocationID = LocationID;
		WHILE i <= ExtractValue(LocationCodeXML, 'count(/root/locationcode)') DO
			INSERT INTO LocationCode (Code, LocationID, Description, UserID) VALUES (ExtractValue(LocationCodeXML, CONCAT('/root/locationcode[', i, ']/@number')),
				LocationID, ExtractValue(LocationCodeXML, CONCAT('/root/locationcode[', i, ']/@description')),
				NULLIF(ExtractValue(LocationCodeXML, CONCAT('/root/locationcode[', i, ']/@userid')), ''));
			SET i = i + 1;
		END WHILE;
	END IF;
END //

CREATE PROCEDURE DeleteLocation(IN LocationID INT, OUT CanDeleteLocation BOOLEAN)
BEGIN
	SET CanDeleteLocation = NOT EXISTS (SELECT 1 FROM UserLocation u WHERE u.LocationID = LocationID);
	IF CanDeleteLocation THEN
		DELETE FROM LocationCode WHERE LocationCode.LocationID = LocationID;
		DELETE FROM Location WHERE Location.LocationID = LocationID;
	END IF;
END //

CREATE PROCEDURE GetOrgUnitInformation(IN OrgUnitID INT, OUT OrgUnitName VARCHAR(100), OUT DivisionID INT, OUT ParentID INT, OUT ParentName VARCHAR(100),
	OUT SupervisorID INT, OUT SupervisorFirstName VARCHAR(50), OUT SupervisorLastName VARCHAR(50))
BEGIN
	SELECT o.Name, o.DivisionID, o.ParentID, p.Name, o.SupervisorID, s.FirstName, s.LastName
	INTO OrgUnitName, DivisionID, ParentID, ParentName, SupervisorID, SupervisorFirstName, SupervisorLastName
	FROM OrgUnit o LEFT JOIN OrgUnit p ON p.OrgUnitID = o.ParentID LEFT JOIN Users s ON s.UserID = o.SupervisorID WHERE o.OrgUnitID = OrgUnitID;
END //

-- OrgUnitID 0 adds an org unit.
CREATE PROCEDURE SaveOrgUnit(IN OrgUnitID INT, IN Name VARCHAR(100), IN ParentID INT, IN SupervisorID VARCHAR(50), IN DivisionID INT, OUT IsOrgUnitNameUnique BOOLEAN)
BEGIN
	SET IsOrgUnitNameUnique = NOT EXISTS (SELECT 1 FROM OrgUnit o WHERE o.Name = Name AND o.DivisionID = DivisionID AND o.OrgUnitID <> OrgUnitID);
	IF IsOrgUnitNameUnique THEN
		IF OrgUnitID = 0 THEN
			INSERT INTO OrgUnit (Name, ParentID, SupervisorID, DivisionID) VALUES (Name, ParentID, NULLIF(SupervisorID, ''), DivisionID);
		ELSE
			UPDATE OrgUnit o SET o.Name = Name, o.ParentID = ParentID, o.SupervisorID = NULLIF(SupervisorID, ''), o.DivisionID = DivisionID WHERE o.OrgUnitID = OrgUnitID;
		END IF;
	END IF;
END //

CREATE PROCEDURE DeleteOrgUnit(IN OrgUnitID INT, OUT CanDeleteOrgUnit BOOLEAN)
BEGIN
	SET CanDeleteOrgUnit = NOT EXISTS (SELECT 1 FROM UserOrgUnit u WHERE u.OrgUnitID = OrgUnitID) AND NOT EXISTS (SELECT 1 FROM OrgUnit c WHERE c.ParentID = OrgUnitID);
	IF CanDeleteOrgUnit THEN DELETE FROM OrgUnit WHERE OrgUnit.OrgUnitID = OrgUnitID; END IF;
END //

CREATE PROCEDURE DeleteOrgUnitSupervisor(IN OrgUnitID INT)
BEGIN
	UPDATE OrgUnit o SET o.SupervisorID = NULL WHERE o.OrgUnitID = OrgUnitID;
END //

-- A person's profile: the person, job titles, org units, locations, phone numbers (private
-- ones for all or the same division only), and for LanraZo admins authorities and groups.
CREATE PROCEDURE GetStaffDirectoryUserInformation(IN UserID INT, IN IsLanraZoAdmin BOOLEAN, IN ShowAllPhoneNumbers BOOLEAN, IN DivisionID INT)
BEGIN
	SELECT u.UserID, COALESCE(u.UserName, '') AS UserName, u.FirstName, u.MiddleInitial, u.LastName, COALESCE(d.Name, '') AS DivisionName,
		COALESCE(u.Comments, '') AS Comments, u.Password, u.EmployeeType, u.AuthorityID, u.DivisionID
	FROM Users u LEFT JOIN Division d ON d.DivisionID = u.DivisionID WHERE u.UserID = UserID AND u.Deleted = 0;
	SELECT j.JobTitleID, j.Name FROM UserJobTitle uj JOIN JobTitle j ON j.JobTitleID = uj.JobTitleID WHERE uj.UserID = UserID ORDER BY j.Name;
	SELECT o.OrgUnitID, o.Name FROM UserOrgUnit uo JOIN OrgUnit o ON o.OrgUnitID = uo.OrgUnitID WHERE uo.UserID = UserID ORDER BY o.Name;
	SELECT l.LocationID, l.Name, l.StreetAddress, l.SuiteNumber, l.City, l.ZipCode, l.Phone
	FROM UserLocation ul JOIN Location l ON l.LocationID = ul.LocationID WHERE ul.UserID = UserID ORDER BY l.Name;
	SELECT p.Phone, p.Extension, p.PhoneType, p.PrivateNumber FROM PhoneNumber p
	WHERE p.UserID = UserID AND (NOT p.PrivateNumber OR ShowAllPhoneNumbers OR DivisionID = (SELECT u.DivisionID FROM Users u WHERE u.UserID = UserID))
	ORDER BY p.`Rank`;
	SELECT s.ItemID, i.Title, a.Authority FROM ItemAuthority a JOIN ItemSite s ON s.ItemID = a.ItemID JOIN Item i ON i.ItemID = a.ItemID
	WHERE IsLanraZoAdmin AND a.UserID = UserID GROUP BY s.ItemID, i.Title, a.Authority ORDER BY i.Title;
	SELECT g.GroupID, g.Name FROM GroupMember m JOIN LanraZoGroup g ON g.GroupID = m.GroupID WHERE IsLanraZoAdmin AND m.UserID = UserID ORDER BY g.Name;
END //

-- Adds (UserID NULL) or saves a person of the staff directory with their places and phones
-- (<root><phone number extension type privatenumber rank/></root>).
CREATE PROCEDURE SaveStaff(INOUT UserID INT, IN AllowBlankUserNames BOOLEAN, IN UserName VARCHAR(50), IN Password VARCHAR(50), IN ShouldSavePassword BOOLEAN,
	IN FirstName VARCHAR(50), IN MiddleInitial VARCHAR(1), IN LastName VARCHAR(50), IN AuthorityID INT, IN DivisionID INT, IN EmployeeType VARCHAR(50),
	IN Comments TEXT, IN JobTitleIDs TEXT, IN SaveJobTitles BOOLEAN, IN LocationIDs TEXT, IN OrgUnitIDs TEXT, IN SaveOrgUnits BOOLEAN, IN PhoneNumberXML TEXT,
	OUT IsUserNameUnique BOOLEAN)
BEGIN
	DECLARE i INT DEFAULT 1;
	CALL AddUserIfUserNameIsUnique(UserID, UserName, AllowBlankUserNames, IsUserNameUnique);
	IF IsUserNameUnique THEN
		UPDATE Users u SET u.UserName = NULLIF(UserName, ''), u.Password = IF(ShouldSavePassword, Password, u.Password), u.FirstName = FirstName,
			u.MiddleInitial = MiddleInitial, u.LastName = LastName, u.AuthorityID = AuthorityID, u.DivisionID = DivisionID, u.EmployeeType = EmployeeType,
			u.Comments = Comments
		WHERE u.UserID = UserID;
		IF SaveJobTitles THEN
			DELETE FROM UserJobTitle WHERE UserJobTitle.UserID = UserID;
			INSERT INTO UserJobTitle (UserID, JobTitleID) SELECT UserID, j.JobTitleID FROM JobTitle j WHERE FIND_IN_SET(j.JobTitleID, JobTitleIDs);
		END IF;
		DELETE FROM UserLocation WHERE UserLocation.UserID = UserID;
		INSERT INTO UserLocation (UserID, LocationID) SELECT UserID, l.LocationID FROM Location l WHERE FIND_IN_SET(l.LocationID, LocationIDs);
		IF SaveOrgUnits THEN
			DELETE FROM UserOrgUnit WHERE UserOrgUnit.UserID = UserID;
			INSERT INTO UserOrgUnit (UserID, OrgUnitID) SELECT UserID, o.OrgUnitID FROM OrgUnit o WHERE FIND_IN_SET(o.OrgUnitID, OrgUnitIDs);
		END IF;
		DELETE FROM PhoneNumber WHERE PhoneNumber.UserID = UserID;
		WHILE i <= ExtractValue(PhoneNumberXML, 'count(/root/phone)') DO
			INSERT INTO PhoneNumber (UserID, Phone, Extension, PhoneType, PrivateNumber, `Rank`) VALUES (UserID,
				ExtractValue(PhoneNumberXML, CONCAT('/root/phone[', i, ']/@number')), ExtractValue(PhoneNumberXML, CONCAT('/root/phone[', i, ']/@extension')),
				ExtractValue(PhoneNumberXML, CONCAT('/root/phone[', i, ']/@type')), ExtractValue(PhoneNumberXML, CONCAT('/root/phone[', i, ']/@privatenumber')) IN ('1', 'true', 'True'),
				i);
			SET i = i + 1;
		END WHILE;
	END IF;
END //

CREATE PROCEDURE DeleteStaff(IN UserID INT, IN DeletedByUserID INT)
BEGIN
	CALL DeleteUser(UserID, DeletedByUserID);
	DELETE FROM UserJobTitle WHERE UserJobTitle.UserID = UserID;
	DELETE FROM UserLocation WHERE UserLocation.UserID = UserID;
	DELETE FROM UserOrgUnit WHERE UserOrgUnit.UserID = UserID;
	DELETE FROM PhoneNumber WHERE PhoneNumber.UserID = UserID;
END //

-- People whose name holds every word of the search, in a division and region; with their
-- first phone number (public ones only, unless ShowAllPhoneNumbers) or their location's.
CREATE PROCEDURE SearchStaff(IN SearchText VARCHAR(100), IN DivisionID INT, IN Region INT, IN ShowAllPhoneNumbers BOOLEAN)
BEGIN
	SELECT u.UserID, COALESCE(u.UserName, '') AS UserName, u.FirstName, u.LastName, d.Name AS DivisionName,
		(SELECT GROUP_CONCAT(j.Name ORDER BY j.Name SEPARATOR ', ') FROM UserJobTitle uj JOIN JobTitle j ON j.JobTitleID = uj.JobTitleID WHERE uj.UserID = u.UserID) AS JobTitle,
		p.Phone, p.Extension, p.PhoneType, (SELECT MIN(l.Phone) FROM UserLocation ul JOIN Location l ON l.LocationID = ul.LocationID WHERE ul.UserID = u.UserID) AS LocationPhone
	FROM Users u LEFT JOIN Division d ON d.DivisionID = u.DivisionID
		LEFT JOIN PhoneNumber p ON p.UserID = u.UserID AND p.`Rank` = (SELECT MIN(q.`Rank`) FROM PhoneNumber q WHERE q.UserID = u.UserID AND (ShowAllPhoneNumbers OR NOT q.PrivateNumber))
	WHERE u.Deleted = 0 AND u.DivisionID IS NOT NULL AND ContainsAllWords(CONCAT(u.FirstName, ' ', u.LastName, ' ', COALESCE(u.UserName, '')), SearchText)
		AND (DivisionID IS NULL OR u.DivisionID = DivisionID)
		AND (Region IS NULL OR EXISTS (SELECT 1 FROM UserLocation ul JOIN Location l ON l.LocationID = ul.LocationID WHERE ul.UserID = u.UserID AND l.Region = Region))
	ORDER BY u.LastName, u.FirstName;
END //

-- Location codes by code, by location name or by coordinator.
CREATE PROCEDURE SearchLocationCodes(IN SearchFor VARCHAR(20), IN SearchTerm VARCHAR(100))
BEGIN
	SELECT c.Code AS LocationCode, c.Description, l.LocationID, l.Name AS LocationName, l.StreetAddress, l.City, c.UserID,
		COALESCE(CONCAT(u.FirstName, ' ', u.LastName), '') AS CoordinatorName
	FROM LocationCode c JOIN Location l ON l.LocationID = c.LocationID LEFT JOIN Users u ON u.UserID = c.UserID
	WHERE CASE SearchFor WHEN 'LocationCode' THEN c.Code LIKE CONCAT(SearchTerm, '%') WHEN 'Coordinator' THEN CONCAT(u.FirstName, ' ', u.LastName) LIKE CONCAT('%', SearchTerm, '%')
		ELSE l.Name LIKE CONCAT('%', SearchTerm, '%') END
	ORDER BY c.Code;
END //

CREATE PROCEDURE GetUserInformationForWebService(IN UserID INT)
BEGIN
	SELECT u.UserID, u.FirstName, u.LastName, COALESCE(u.UserName, '') AS UserName, COALESCE(u.DivisionID, 0) AS DivisionID, COALESCE(d.Name, '') AS DivisionName
	FROM Users u LEFT JOIN Division d ON d.DivisionID = u.DivisionID WHERE u.UserID = UserID;
	SELECT l.LocationID, l.Name, l.StreetAddress, l.City, l.ZipCode, l.Phone, l.TTY, l.Fax, c.Code AS LocationCode, c.Description AS LocationCodeDescription,
		c.UserID AS LocationCodePropertyControlCoordinatorID
	FROM UserLocation ul JOIN Location l ON l.LocationID = ul.LocationID LEFT JOIN LocationCode c ON c.LocationID = l.LocationID
	WHERE ul.UserID = UserID ORDER BY l.LocationID, c.Code;
	SELECT o.OrgUnitID, o.Name FROM UserOrgUnit uo JOIN OrgUnit o ON o.OrgUnitID = uo.OrgUnitID WHERE uo.UserID = UserID;
	SELECT j.JobTitleID, j.Name FROM UserJobTitle uj JOIN JobTitle j ON j.JobTitleID = uj.JobTitleID WHERE uj.UserID = UserID;
	SELECT p.Phone, p.Extension, p.PhoneType, p.PrivateNumber FROM PhoneNumber p WHERE p.UserID = UserID ORDER BY p.`Rank`;
END //

DELIMITER ;

GRANT EXECUTE ON PROCEDURE LanraZo.GetStaffDirectoryAuthority TO 'lanrazo_viewer'@'%';
GRANT EXECUTE ON PROCEDURE LanraZo.GetDivisions TO 'lanrazo_viewer'@'%';
GRANT EXECUTE ON PROCEDURE LanraZo.SearchStaff TO 'lanrazo_viewer'@'%';
GRANT EXECUTE ON PROCEDURE LanraZo.SearchLocationCodes TO 'lanrazo_viewer'@'%';
GRANT EXECUTE ON PROCEDURE LanraZo.GetUserInformationForWebService TO 'lanrazo_viewer'@'%';
GRANT EXECUTE ON PROCEDURE LanraZo.GetSingleMemberGroupUserID TO 'lanrazo_viewer'@'%';
