-- The TORVILIO equipment database (AppSettings TORVILIOEquipmentDatabaseName): equipment with
-- its types, categories and subcategories, and its Add, Loan and Move transactions.
CREATE DATABASE IF NOT EXISTS TORVILIOEquipment CHARACTER SET utf8mb4;
GRANT SELECT, EXECUTE ON TORVILIOEquipment.* TO 'lanrazo_viewer'@'%', 'lanrazo_editor'@'%';
GRANT ALL PRIVILEGES ON TORVILIOEquipment.* TO 'lanrazo_admin'@'%';
USE TORVILIOEquipment;

CREATE TABLE Category (EquipmentType VARCHAR(10) NOT NULL, CategoryType VARCHAR(30) NOT NULL, PRIMARY KEY (EquipmentType, CategoryType));
CREATE TABLE SubCategory (EquipmentType VARCHAR(10) NOT NULL, CategoryType VARCHAR(30) NOT NULL, SubCategoryType VARCHAR(30) NOT NULL,
	PRIMARY KEY (EquipmentType, CategoryType, SubCategoryType));

CREATE TABLE Equipment (
	EquipmentID INT AUTO_INCREMENT PRIMARY KEY,
	EquipmentType VARCHAR(10) NOT NULL,
	CategoryType VARCHAR(30) NOT NULL DEFAULT '',
	SubCategoryType VARCHAR(30) NOT NULL DEFAULT '',
	TagNumber VARCHAR(50) NOT NULL DEFAULT '',
	SerialNumber VARCHAR(50) NOT NULL DEFAULT '',
	Manufacturer VARCHAR(50) NOT NULL DEFAULT '',
	Model VARCHAR(50) NOT NULL DEFAULT '',
	BOANumber VARCHAR(50) NOT NULL DEFAULT '',
	ConditionType VARCHAR(50) NOT NULL DEFAULT 'Good',
	Comments TEXT
);

-- Add, Loan or Move: from the originating location to the assignee's.
CREATE TABLE EquipmentTransaction (
	TransactionID INT AUTO_INCREMENT PRIMARY KEY,
	TransactionType VARCHAR(10) NOT NULL,
	TransactionUserID INT NOT NULL,
	TransactionDate DATETIME NOT NULL,
	OriginatingLocationCode VARCHAR(50) NULL, OriginatingLocationName VARCHAR(100) NOT NULL DEFAULT '',
	OriginatingLocationStreetAddress VARCHAR(50) NOT NULL DEFAULT '', OriginatingLocationBuildingFloor VARCHAR(50) NOT NULL DEFAULT '',
	OriginatingLocationCity VARCHAR(50) NOT NULL DEFAULT '', OriginatingPropertyControlCoordinatorUserID INT NULL,
	OriginatingPropertyControlCoordinatorName VARCHAR(100) NOT NULL DEFAULT '', OriginatingPropertyControlCoordinatorPhone VARCHAR(10) NOT NULL DEFAULT '',
	OriginatingPropertyControlCoordinatorPager VARCHAR(10) NOT NULL DEFAULT '', OriginatingPropertyControlCoordinatorCell VARCHAR(10) NOT NULL DEFAULT '',
	AssigneeLocationCode VARCHAR(50) NULL, AssigneeLocationName VARCHAR(100) NOT NULL DEFAULT '',
	AssigneeLocationStreetAddress VARCHAR(50) NOT NULL DEFAULT '', AssigneeLocationBuildingFloor VARCHAR(50) NOT NULL DEFAULT '',
	AssigneeLocationCity VARCHAR(50) NOT NULL DEFAULT '', AssigneePropertyControlCoordinatorUserID INT NULL,
	AssigneePropertyControlCoordinatorName VARCHAR(100) NOT NULL DEFAULT '', AssigneePropertyControlCoordinatorPhone VARCHAR(10) NOT NULL DEFAULT '',
	AssigneePropertyControlCoordinatorPager VARCHAR(10) NOT NULL DEFAULT '', AssigneePropertyControlCoordinatorCell VARCHAR(10) NOT NULL DEFAULT '',
	Comments TEXT NOT NULL DEFAULT '',
	DueDate DATETIME NULL,
	PrintDate DATETIME NULL
);

CREATE TABLE TransactionItem (
	TransactionID INT NOT NULL,
	EquipmentID INT NOT NULL,
	AssigneeUserID INT NULL,
	AssigneeUserName VARCHAR(50) NOT NULL DEFAULT '',
	AssigneeName VARCHAR(100) NOT NULL DEFAULT '',
	RoomNumber VARCHAR(20) NULL,
	ReturnDate DATETIME NULL,
	PRIMARY KEY (TransactionID, EquipmentID)
);

-- Where each piece of equipment is now: its latest transaction.
CREATE VIEW CurrentTransaction AS
	SELECT i.EquipmentID, t.* , i.AssigneeUserID, i.AssigneeName, i.RoomNumber, i.ReturnDate
	FROM TransactionItem i JOIN EquipmentTransaction t ON t.TransactionID = i.TransactionID
	WHERE t.TransactionID = (SELECT MAX(l.TransactionID) FROM TransactionItem l WHERE l.EquipmentID = i.EquipmentID);

-- The equipment with its current location and assignee, and its open loan.
CREATE VIEW EquipmentList AS
	SELECT e.EquipmentID, e.EquipmentType, e.CategoryType, e.SubCategoryType, e.TagNumber, e.SerialNumber, e.Manufacturer, e.Model, e.BOANumber,
		e.ConditionType, COALESCE(c.AssigneeLocationCode, '') AS LocationCode, COALESCE(c.AssigneeLocationName, '') AS LocationName,
		COALESCE(c.AssigneeLocationCity, '') AS City, c.AssigneeUserID AS UserID, COALESCE(c.AssigneeName, '') AS AssigneeName,
		COALESCE(c.RoomNumber, '') AS RoomNumber, IF(c.TransactionType = 'Loan' AND c.ReturnDate IS NULL, c.TransactionID, NULL) AS LoanTransactionID
	FROM Equipment e LEFT JOIN CurrentTransaction c ON c.EquipmentID = e.EquipmentID;

DELIMITER //

CREATE PROCEDURE GetCategoriesAndSubCategories(IN EquipmentType VARCHAR(10), IN CategoryType VARCHAR(30))
BEGIN
	SELECT '' AS CategoryType UNION ALL (SELECT c.CategoryType FROM Category c WHERE c.EquipmentType = EquipmentType ORDER BY c.CategoryType);
	SELECT '' AS SubCategoryType UNION ALL (SELECT s.SubCategoryType FROM SubCategory s WHERE s.EquipmentType = EquipmentType AND s.CategoryType = CategoryType ORDER BY s.SubCategoryType);
END //

CREATE PROCEDURE GetAllCategories(IN EquipmentType VARCHAR(10))
BEGIN
	SELECT c.CategoryType FROM Category c WHERE c.EquipmentType = EquipmentType ORDER BY c.CategoryType;
END //

CREATE PROCEDURE GetAllSubCategories(IN EquipmentType VARCHAR(30), IN CategoryType VARCHAR(30))
BEGIN
	SELECT s.SubCategoryType FROM SubCategory s WHERE s.EquipmentType = EquipmentType AND s.CategoryType = CategoryType ORDER BY s.SubCategoryType;
END //

-- Adds a category (OldCategoryType NULL) or renames one, with its subcategories and equipment.
CREATE PROCEDURE SaveCategory(IN OldCategoryType VARCHAR(30), IN CategoryType VARCHAR(30), IN EquipmentType VARCHAR(10), OUT IsCategoryTypeUnique BOOLEAN)
BEGIN
	SET IsCategoryTypeUnique = NOT EXISTS (SELECT 1 FROM Category c WHERE c.EquipmentType = EquipmentType AND c.CategoryType = CategoryType);
	IF IsCategoryTypeUnique THEN
		IF OldCategoryType IS NULL THEN
			INSERT INTO Category VALUES (EquipmentType, CategoryType);
		ELSE
			UPDATE Category c SET c.CategoryType = CategoryType WHERE c.EquipmentType = EquipmentType AND c.CategoryType = OldCategoryType;
			UPDATE SubCategory s SET s.CategoryType = CategoryType WHERE s.EquipmentType = EquipmentType AND s.CategoryType = OldCategoryType;
			UPDATE Equipment e SET e.CategoryType = CategoryType WHERE e.EquipmentType = EquipmentType AND e.CategoryType = OldCategoryType;
		END IF;
	END IF;
END //

-- A category that equipment is in is not deleted when CheckForCategoryBeingUsed.
CREATE PROCEDURE DeleteCategory(IN CategoryType VARCHAR(30), IN CheckForCategoryBeingUsed BOOLEAN, IN EquipmentType VARCHAR(10), OUT WasCategoryDeleted BOOLEAN)
BEGIN
	SET WasCategoryDeleted = NOT (CheckForCategoryBeingUsed AND EXISTS (SELECT 1 FROM Equipment e WHERE e.EquipmentType = EquipmentType AND e.CategoryType = CategoryType));
	IF WasCategoryDeleted THEN
		UPDATE Equipment e SET e.CategoryType = '', e.SubCategoryType = '' WHERE e.EquipmentType = EquipmentType AND e.CategoryType = CategoryType;
		DELETE FROM SubCategory WHERE SubCategory.EquipmentType = EquipmentType AND SubCategory.CategoryType = CategoryType;
		DELETE FROM Category WHERE Category.EquipmentType = EquipmentType AND Category.CategoryType = CategoryType;
	END IF;
END //

CREATE PROCEDURE SaveSubCategory(IN OldSubCategoryType VARCHAR(30), IN SubCategoryType VARCHAR(30), IN CategoryType VARCHAR(30), IN EquipmentType VARCHAR(10),
	OUT IsSubCategoryTypeUnique BOOLEAN)
BEGIN
	SET IsSubCategoryTypeUnique = NOT EXISTS (SELECT 1 FROM SubCategory s WHERE s.EquipmentType = EquipmentType AND s.CategoryType = CategoryType
		AND s.SubCategoryType = SubCategoryType);
	IF IsSubCategoryTypeUnique THEN
		IF OldSubCategoryType IS NULL THEN
			INSERT INTO SubCategory VALUES (EquipmentType, CategoryType, SubCategoryType);
		ELSE
			UPDATE SubCategory s SET s.SubCategoryType = SubCategoryType WHERE s.EquipmentType = EquipmentType AND s.CategoryType = CategoryType
				AND s.SubCategoryType = TRIM(OldSubCategoryType);
			UPDATE Equipment e SET e.SubCategoryType = SubCategoryType WHERE e.EquipmentType = EquipmentType AND e.CategoryType = CategoryType
				AND e.SubCategoryType = TRIM(OldSubCategoryType);
		END IF;
	END IF;
END //

CREATE PROCEDURE DeleteSubCategory(IN SubCategoryType VARCHAR(30), IN CategoryType VARCHAR(30), IN EquipmentType VARCHAR(10), IN CheckForSubCategoryBeingUsed BOOLEAN,
	OUT WasSubCategoryDeleted BOOLEAN)
BEGIN
	SET WasSubCategoryDeleted = NOT (CheckForSubCategoryBeingUsed AND EXISTS (SELECT 1 FROM Equipment e WHERE e.EquipmentType = EquipmentType
		AND e.CategoryType = CategoryType AND e.SubCategoryType = SubCategoryType));
	IF WasSubCategoryDeleted THEN
		UPDATE Equipment e SET e.SubCategoryType = '' WHERE e.EquipmentType = EquipmentType AND e.CategoryType = CategoryType AND e.SubCategoryType = SubCategoryType;
		DELETE FROM SubCategory WHERE SubCategory.EquipmentType = EquipmentType AND SubCategory.CategoryType = CategoryType AND SubCategory.SubCategoryType = SubCategoryType;
	END IF;
END //

CREATE PROCEDURE GetEquipmentDetails(IN EquipmentID INT)
BEGIN
	SELECT l.EquipmentType, l.CategoryType, l.SubCategoryType, l.TagNumber, l.SerialNumber, l.Manufacturer, l.Model, l.BOANumber, l.ConditionType,
		COALESCE(e.Comments, '') AS Comments, l.LoanTransactionID
	FROM EquipmentList l JOIN Equipment e ON e.EquipmentID = l.EquipmentID WHERE l.EquipmentID = EquipmentID;
	SELECT t.TransactionID, t.TransactionType, t.TransactionDate, i.ReturnDate, t.AssigneeLocationName, i.AssigneeName, i.RoomNumber
	FROM TransactionItem i JOIN EquipmentTransaction t ON t.TransactionID = i.TransactionID WHERE i.EquipmentID = EquipmentID ORDER BY t.TransactionID;
END //

-- Adds (EquipmentID NULL, with its first location as an Add transaction) or saves equipment.
CREATE PROCEDURE SaveEquipment(INOUT EquipmentID INT, OUT TagNumberIsUnique BOOLEAN, IN EquipmentType VARCHAR(50), IN CategoryType VARCHAR(30),
	IN SubCategoryType VARCHAR(30), IN TagNumber VARCHAR(50), IN SerialNumber VARCHAR(50), IN Manufacturer VARCHAR(50), IN Model VARCHAR(50),
	IN BOANumber VARCHAR(50), IN ConditionType VARCHAR(50), IN Comments TEXT, IN UserID INT, IN InitialLocationCode VARCHAR(15),
	IN InitialLocationName VARCHAR(50), IN InitialAssigneeUserID INT, IN InitialAssigneeName VARCHAR(100), IN InitialRoomNumber VARCHAR(20))
BEGIN
	SET TagNumberIsUnique = TagNumber = '' OR NOT EXISTS (SELECT 1 FROM Equipment e WHERE e.TagNumber = TagNumber AND e.EquipmentID <> COALESCE(EquipmentID, 0));
	IF TagNumberIsUnique THEN
		IF EquipmentID IS NULL THEN
			INSERT INTO Equipment (EquipmentType) VALUES (EquipmentType);
			SET EquipmentID = LAST_INSERT_ID();
			INSERT INTO EquipmentTransaction (TransactionType, TransactionUserID, TransactionDate, AssigneeLocationCode, AssigneeLocationName, AssigneeLocationCity)
			SELECT 'Add', UserID, NOW(), InitialLocationCode, InitialLocationName, COALESCE((SELECT l.City FROM LanraZo.LocationCode c JOIN LanraZo.Location l
				ON l.LocationID = c.LocationID WHERE c.Code = InitialLocationCode), '');
			INSERT INTO TransactionItem (TransactionID, EquipmentID, AssigneeUserID, AssigneeName, RoomNumber)
			VALUES (LAST_INSERT_ID(), EquipmentID, InitialAssigneeUserID, InitialAssigneeName, InitialRoomNumber);
		END IF;
		UPDATE Equipment e SET e.EquipmentType = EquipmentType, e.CategoryType = CategoryType, e.SubCategoryType = SubCategoryType, e.TagNumber = TagNumber,
			e.SerialNumber = SerialNumber, e.Manufacturer = Manufacturer, e.Model = Model, e.BOANumber = BOANumber, e.ConditionType = ConditionType, e.Comments = Comments
		WHERE e.EquipmentID = EquipmentID;
	END IF;
END //

CREATE PROCEDURE DeleteEquipment(IN EquipmentID INT)
BEGIN
	DELETE FROM TransactionItem WHERE TransactionItem.EquipmentID = EquipmentID;
	DELETE FROM Equipment WHERE Equipment.EquipmentID = EquipmentID;
END //

CREATE PROCEDURE GetEquipmentForCategorySubCategory(IN EquipmentType VARCHAR(10), IN CategoryType VARCHAR(30), IN SubCategoryType VARCHAR(30),
	IN LocationCode VARCHAR(20), IN RoomNumber VARCHAR(20))
BEGIN
	SELECT * FROM EquipmentList l WHERE l.EquipmentType = EquipmentType AND l.CategoryType = CategoryType
		AND (SubCategoryType IS NULL OR l.SubCategoryType = SubCategoryType) AND (LocationCode IS NULL OR l.LocationCode = LocationCode)
		AND (RoomNumber IS NULL OR l.RoomNumber = RoomNumber)
	ORDER BY l.TagNumber;
END //

-- By TagNumber, SerialNumber, Model, Manufacturer, LocationName or LocationCity.
CREATE PROCEDURE SearchEquipment(IN SearchFor VARCHAR(20), IN SearchTerm VARCHAR(100))
BEGIN
	SELECT * FROM EquipmentList l WHERE CASE SearchFor WHEN 'TagNumber' THEN l.TagNumber WHEN 'SerialNumber' THEN l.SerialNumber
		WHEN 'Model' THEN l.Model WHEN 'Manufacturer' THEN l.Manufacturer WHEN 'LocationName' THEN l.LocationName WHEN 'LocationCity' THEN l.City
		ELSE l.AssigneeName END LIKE CONCAT('%', SearchTerm, '%')
	ORDER BY l.TagNumber;
END //

-- The equipment at a location, by its code, name or city.
CREATE PROCEDURE GetEquipmentForLocationCode(IN LocationCode VARCHAR(50))
BEGIN
	SELECT * FROM EquipmentList l WHERE l.LocationCode = LocationCode OR l.LocationName LIKE CONCAT('%', LocationCode, '%') OR l.City = LocationCode
	ORDER BY l.TagNumber;
END //

CREATE PROCEDURE GetEquipmentForUserID(IN UserID INT)
BEGIN
	SELECT * FROM EquipmentList l WHERE l.UserID = UserID ORDER BY l.TagNumber;
END //

CREATE PROCEDURE SearchEquipmentAtLocationCode(IN SearchFor VARCHAR(20), IN SearchTerm VARCHAR(100), IN LocationCode VARCHAR(50))
BEGIN
	SELECT * FROM EquipmentList l WHERE (LocationCode IS NULL OR l.LocationCode = LocationCode)
		AND CASE SearchFor WHEN 'TagNumber' THEN l.TagNumber WHEN 'SerialNumber' THEN l.SerialNumber WHEN 'Model' THEN l.Model ELSE l.Manufacturer END
			LIKE CONCAT('%', SearchTerm, '%')
	ORDER BY l.TagNumber;
END //

-- What a transaction page shows of one piece of equipment: where it is and its coordinator.
CREATE PROCEDURE GetEquipmentInformationForTransaction(IN EquipmentID INT, OUT Manufacturer VARCHAR(50), OUT Model VARCHAR(50), OUT TagNumber VARCHAR(50),
	OUT AssigneeLocationCode VARCHAR(50), OUT AssigneeLocation VARCHAR(100), OUT AssigneeLocationStreetAddress VARCHAR(50),
	OUT AssigneeLocationBuildingFloor VARCHAR(50), OUT AssigneeLocationCity VARCHAR(50), OUT PropertyControlCoordinatorID INT)
BEGIN
	SELECT e.Manufacturer, e.Model, e.TagNumber, COALESCE(c.AssigneeLocationCode, ''), COALESCE(c.AssigneeLocationName, ''),
		COALESCE(c.AssigneeLocationStreetAddress, ''), COALESCE(c.AssigneeLocationBuildingFloor, ''), COALESCE(c.AssigneeLocationCity, ''),
		(SELECT lc.UserID FROM LanraZo.LocationCode lc WHERE lc.Code = c.AssigneeLocationCode)
	INTO Manufacturer, Model, TagNumber, AssigneeLocationCode, AssigneeLocation, AssigneeLocationStreetAddress, AssigneeLocationBuildingFloor,
		AssigneeLocationCity, PropertyControlCoordinatorID
	FROM Equipment e LEFT JOIN CurrentTransaction c ON c.EquipmentID = e.EquipmentID WHERE e.EquipmentID = EquipmentID;
END //

CREATE PROCEDURE GetTransactionInformation(IN TransactionID INT)
BEGIN
	SELECT t.*, u.FirstName, u.LastName FROM EquipmentTransaction t LEFT JOIN LanraZo.Users u ON u.UserID = t.TransactionUserID
	WHERE t.TransactionID = TransactionID;
	SELECT i.EquipmentID, e.Manufacturer, e.Model, e.TagNumber, i.AssigneeUserID, i.AssigneeUserName, i.AssigneeName, i.RoomNumber, i.ReturnDate
	FROM TransactionItem i JOIN Equipment e ON e.EquipmentID = i.EquipmentID WHERE i.TransactionID = TransactionID ORDER BY e.TagNumber;
END //

-- Saves the header of a transaction (TransactionID NULL adds one) for SaveMoveTransaction and SaveLoanTransaction.
CREATE PROCEDURE SaveTransactionHeader(INOUT TransactionID INT, IN TransactionType VARCHAR(10), IN TransactionUserID INT, IN TransactionDate DATETIME,
	IN OriginatingLocationCode VARCHAR(50), IN OriginatingLocationName VARCHAR(100), IN OriginatingLocationStreetAddress VARCHAR(50),
	IN OriginatingLocationBuildingFloor VARCHAR(50), IN OriginatingLocationCity VARCHAR(50), IN OriginatingPropertyControlCoordinatorUserID INT,
	IN OriginatingPropertyControlCoordinatorName VARCHAR(100), IN OriginatingPropertyControlCoordinatorPhone VARCHAR(10),
	IN OriginatingPropertyControlCoordinatorPager VARCHAR(10), IN OriginatingPropertyControlCoordinatorCell VARCHAR(10), IN AssigneeLocationCode VARCHAR(50),
	IN AssigneeLocationName VARCHAR(100), IN AssigneeLocationStreetAddress VARCHAR(50), IN AssigneeLocationBuildingFloor VARCHAR(50),
	IN AssigneeLocationCity VARCHAR(50), IN AssigneePropertyControlCoordinatorUserID INT, IN AssigneePropertyControlCoordinatorName VARCHAR(100),
	IN AssigneePropertyControlCoordinatorPhone VARCHAR(10), IN AssigneePropertyControlCoordinatorPager VARCHAR(10),
	IN AssigneePropertyControlCoordinatorCell VARCHAR(10), IN Comments TEXT, IN DueDate DATETIME)
BEGIN
	IF TransactionID IS NULL THEN
		INSERT INTO EquipmentTransaction (TransactionType, TransactionUserID, TransactionDate) VALUES (TransactionType, TransactionUserID, TransactionDate);
		SET TransactionID = LAST_INSERT_ID();
	END IF;
	UPDATE EquipmentTransaction t SET t.TransactionDate = TransactionDate, t.OriginatingLocationCode = OriginatingLocationCode,
		t.OriginatingLocationName = OriginatingLocationName, t.OriginatingLocationStreetAddress = OriginatingLocationStreetAddress,
		t.OriginatingLocationBuildingFloor = OriginatingLocationBuildingFloor, t.OriginatingLocationCity = OriginatingLocationCity,
		t.OriginatingPropertyControlCoordinatorUserID = OriginatingPropertyControlCoordinatorUserID,
		t.OriginatingPropertyControlCoordinatorName = OriginatingPropertyControlCoordinatorName, t.OriginatingPropertyControlCoordinatorPhone = OriginatingPropertyControlCoordinatorPhone,
		t.OriginatingPropertyControlCoordinatorPager = OriginatingPropertyControlCoordinatorPager, t.OriginatingPropertyControlCoordinatorCell = OriginatingPropertyControlCoordinatorCell,
		t.AssigneeLocationCode = AssigneeLocationCode, t.AssigneeLocationName = AssigneeLocationName, t.AssigneeLocationStreetAddress = AssigneeLocationStreetAddress,
		t.AssigneeLocationBuildingFloor = AssigneeLocationBuildingFloor, t.AssigneeLocationCity = AssigneeLocationCity,
		t.AssigneePropertyControlCoordinatorUserID = AssigneePropertyControlCoordinatorUserID, t.AssigneePropertyControlCoordinatorName = AssigneePropertyControlCoordinatorName,
		t.AssigneePropertyControlCoordinatorPhone = AssigneePropertyControlCoordinatorPhone, t.AssigneePropertyControlCoordinatorPager = AssigneePropertyControlCoordinatorPager,
		t.AssigneePropertyControlCoordinatorCell = AssigneePropertyControlCoordinatorCell, t.Comments = Comments, t.DueDate = DueDate
	WHERE t.TransactionID = TransactionID;
	DELETE FROM TransactionItem WHERE TransactionItem.TransactionID = TransactionID;
END //

-- <root><transactionitem equipmentid assigneduserid assignedusername roomnumber/></root>
CREATE PROCEDURE SaveMoveTransaction(INOUT TransactionID INT, IN TransactionUserID INT, IN TransactionDate DATETIME, IN OriginatingLocationCode VARCHAR(50),
	IN OriginatingLocationName VARCHAR(100), IN OriginatingLocationStreetAddress VARCHAR(50), IN OriginatingLocationBuildingFloor VARCHAR(50),
	IN OriginatingLocationCity VARCHAR(50), IN OriginatingPropertyControlCoordinatorUserID INT, IN OriginatingPropertyControlCoordinatorName VARCHAR(100),
	IN OriginatingPropertyControlCoordinatorPhone VARCHAR(10), IN OriginatingPropertyControlCoordinatorPager VARCHAR(10), IN OriginatingPropertyControlCoordinatorCell VARCHAR(10),
	IN AssigneeLocationCode VARCHAR(50), IN AssigneeLocationName VARCHAR(100), IN AssigneeLocationStreetAddress VARCHAR(50), IN AssigneeLocationBuildingFloor VARCHAR(50),
	IN AssigneeLocationCity VARCHAR(50), IN AssigneePropertyControlCoordinatorUserID INT, IN AssigneePropertyControlCoordinatorName VARCHAR(100),
	IN AssigneePropertyControlCoordinatorPhone VARCHAR(10), IN AssigneePropertyControlCoordinatorPager VARCHAR(10), IN AssigneePropertyControlCoordinatorCell VARCHAR(10),
	IN Comments TEXT, IN TransactionItemXML TEXT)
BEGIN
	DECLARE i INT DEFAULT 1;
	CALL SaveTransactionHeader(TransactionID, 'Move', TransactionUserID, TransactionDate, OriginatingLocationCode, OriginatingLocationName, OriginatingLocationStreetAddress,
		OriginatingLocationBuildingFloor, OriginatingLocationCity, OriginatingPropertyControlCoordinatorUserID, OriginatingPropertyControlCoordinatorName,
		OriginatingPropertyControlCoordinatorPhone, OriginatingPropertyControlCoordinatorPager, OriginatingPropertyControlCoordinatorCell, AssigneeLocationCode,
		AssigneeLocationName, AssigneeLocationStreetAddress, AssigneeLocationBuildingFloor, AssigneeLocationCity, AssigneePropertyControlCoordinatorUserID,
		AssigneePropertyControlCoordinatorName, AssigneePropertyControlCoordinatorPhone, AssigneePropertyControlCoordinatorPager, AssigneePropertyControlCoordinatorCell,
		Comments, NULL);
	WHILE i <= ExtractValue(TransactionItemXML, 'count(/root/transactionitem)') DO
		INSERT INTO TransactionItem (TransactionID, EquipmentID, AssigneeUserID, AssigneeName, RoomNumber) VALUES (TransactionID,
			ExtractValue(TransactionItemXML, CONCAT('/root/transactionitem[', i, ']/@equipmentid')),
			NULLIF(ExtractValue(TransactionItemXML, CONCAT('/root/transactionitem[', i, ']/@assigneduserid')), ''),
			ExtractValue(TransactionItemXML, CONCAT('/root/transactionitem[', i, ']/@assignedusername')),
			NULLIF(ExtractValue(TransactionItemXML, CONCAT('/root/transactionitem[', i, ']/@roomnumber')), ''));
		SET i = i + 1;
	END WHILE;
	UPDATE TransactionItem i JOIN LanraZo.Users u ON u.UserID = i.AssigneeUserID SET i.AssigneeUserName = COALESCE(u.UserName, '') WHERE i.TransactionID = TransactionID;
END //

-- <root><transactionitem equipmentid returndate/></root>
CREATE PROCEDURE SaveLoanTransaction(INOUT TransactionID INT, IN TransactionUserID INT, IN TransactionDate DATETIME, IN OriginatingLocationCode VARCHAR(50),
	IN OriginatingLocationName VARCHAR(100), IN OriginatingLocationStreetAddress VARCHAR(50), IN OriginatingLocationBuildingFloor VARCHAR(50),
	IN OriginatingLocationCity VARCHAR(50), IN OriginatingPropertyControlCoordinatorUserID INT, IN OriginatingPropertyControlCoordinatorName VARCHAR(100),
	IN OriginatingPropertyControlCoordinatorPhone VARCHAR(10), IN OriginatingPropertyControlCoordinatorPager VARCHAR(10), IN OriginatingPropertyControlCoordinatorCell VARCHAR(10),
	IN AssigneeLocationCode VARCHAR(50), IN AssigneeLocationName VARCHAR(100), IN AssigneeLocationStreetAddress VARCHAR(50), IN AssigneeLocationBuildingFloor VARCHAR(50),
	IN AssigneeLocationCity VARCHAR(50), IN AssigneePropertyControlCoordinatorUserID INT, IN AssigneePropertyControlCoordinatorName VARCHAR(100),
	IN AssigneePropertyControlCoordinatorPhone VARCHAR(10), IN AssigneePropertyControlCoordinatorPager VARCHAR(10), IN AssigneePropertyControlCoordinatorCell VARCHAR(10),
	IN AssigneeUserID INT, IN AssigneeUserName VARCHAR(100), IN DateDue DATETIME, IN Comments TEXT, IN TransactionItemXML TEXT)
BEGIN
	DECLARE i INT DEFAULT 1;
	CALL SaveTransactionHeader(TransactionID, 'Loan', TransactionUserID, TransactionDate, OriginatingLocationCode, OriginatingLocationName, OriginatingLocationStreetAddress,
		OriginatingLocationBuildingFloor, OriginatingLocationCity, OriginatingPropertyControlCoordinatorUserID, OriginatingPropertyControlCoordinatorName,
		OriginatingPropertyControlCoordinatorPhone, OriginatingPropertyControlCoordinatorPager, OriginatingPropertyControlCoordinatorCell, AssigneeLocationCode,
		AssigneeLocationName, AssigneeLocationStreetAddress, AssigneeLocationBuildingFloor, AssigneeLocationCity, AssigneePropertyControlCoordinatorUserID,
		AssigneePropertyControlCoordinatorName, AssigneePropertyControlCoordinatorPhone, AssigneePropertyControlCoordinatorPager, AssigneePropertyControlCoordinatorCell,
		Comments, DateDue);
	WHILE i <= ExtractValue(TransactionItemXML, 'count(/root/transactionitem)') DO
		INSERT INTO TransactionItem (TransactionID, EquipmentID, AssigneeUserID, AssigneeName, ReturnDate) VALUES (TransactionID,
			ExtractValue(TransactionItemXML, CONCAT('/root/transactionitem[', i, ']/@equipmentid')), AssigneeUserID, AssigneeUserName,
			STR_TO_DATE(NULLIF(ExtractValue(TransactionItemXML, CONCAT('/root/transactionitem[', i, ']/@returndate')), ''), '%c/%e/%Y'));
		SET i = i + 1;
	END WHILE;
	UPDATE TransactionItem i JOIN LanraZo.Users u ON u.UserID = i.AssigneeUserID SET i.AssigneeUserName = COALESCE(u.UserName, '') WHERE i.TransactionID = TransactionID;
END //

CREATE PROCEDURE DeleteMoveTransaction(IN TransactionID INT, OUT WasTransactionDeleted BOOLEAN)
BEGIN
	SET WasTransactionDeleted = NOT EXISTS (SELECT 1 FROM EquipmentTransaction t WHERE t.TransactionID = TransactionID AND t.PrintDate IS NOT NULL);
	IF WasTransactionDeleted THEN
		DELETE FROM TransactionItem WHERE TransactionItem.TransactionID = TransactionID;
		DELETE FROM EquipmentTransaction WHERE EquipmentTransaction.TransactionID = TransactionID;
	END IF;
END //

CREATE PROCEDURE DeleteLoanTransaction(IN TransactionID INT)
BEGIN
	DELETE FROM TransactionItem WHERE TransactionItem.TransactionID = TransactionID;
	DELETE FROM EquipmentTransaction WHERE EquipmentTransaction.TransactionID = TransactionID;
END //

CREATE PROCEDURE GetLoansPastDueDate()
BEGIN
	SELECT t.TransactionID, t.DueDate, t.TransactionDate, i.AssigneeName, t.AssigneeLocationName, e.TagNumber, e.Manufacturer, e.Model
	FROM EquipmentTransaction t JOIN TransactionItem i ON i.TransactionID = t.TransactionID JOIN Equipment e ON e.EquipmentID = i.EquipmentID
	WHERE t.TransactionType = 'Loan' AND i.ReturnDate IS NULL AND t.DueDate < CURDATE()
	ORDER BY t.DueDate;
END //

-- The transactions to or from a location code in the month of the given date.
CREATE PROCEDURE AllTransactionsInLocationCodeInMonth(IN LocationCode VARCHAR(50), IN Date DATETIME)
BEGIN
	SELECT t.TransactionID, t.TransactionType, t.TransactionDate, t.OriginatingLocationName, t.AssigneeLocationName,
		(SELECT COUNT(*) FROM TransactionItem i WHERE i.TransactionID = t.TransactionID) AS ItemCount
	FROM EquipmentTransaction t
	WHERE (t.OriginatingLocationCode = LocationCode OR t.AssigneeLocationCode = LocationCode) AND t.TransactionDate >= Date AND t.TransactionDate < Date + INTERVAL 1 MONTH
	ORDER BY t.TransactionDate;
END //

-- What the state forms show of a transaction; it is marked printed.
CREATE PROCEDURE GetInformationForPDF(IN TransactionID INT)
BEGIN
	UPDATE EquipmentTransaction t SET t.PrintDate = COALESCE(t.PrintDate, NOW()) WHERE t.TransactionID = TransactionID;
	SELECT t.* FROM EquipmentTransaction t WHERE t.TransactionID = TransactionID;
	SELECT e.EquipmentType, e.TagNumber, e.Model, e.Manufacturer, e.SerialNumber, e.BOANumber, e.ConditionType, i.AssigneeUserName AS UserName, i.AssigneeName
	FROM TransactionItem i JOIN Equipment e ON e.EquipmentID = i.EquipmentID WHERE i.TransactionID = TransactionID ORDER BY e.TagNumber;
END //

-- The whole database: equipment, transactions and their items.
CREATE PROCEDURE DownloadDatabase()
BEGIN
	SELECT * FROM EquipmentList ORDER BY TagNumber;
	SELECT * FROM EquipmentTransaction ORDER BY TransactionID;
	SELECT * FROM TransactionItem ORDER BY TransactionID, EquipmentID;
END //

DELIMITER ;
