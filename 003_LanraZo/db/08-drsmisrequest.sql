-- DRS MIS requests, in the TORVILIO equipment database: the MIS/telecom purchase requests with
-- their request types and items, the system requests, and the cost centres of the bureaus' offices.
USE TORVILIOEquipment;

CREATE TABLE MISRequest (
	RequestID INT AUTO_INCREMENT PRIMARY KEY,
	EntryDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
	SubmitDate DATETIME NULL,
	ApprovalDate DATETIME NULL,
	DirectorApproval VARCHAR(30) NOT NULL DEFAULT '',
	DirectorApprovalDate DATETIME NULL,
	MISConfirmationDate DATETIME NULL,
	MISTaskNumber VARCHAR(30) NOT NULL DEFAULT '',
	MISEstimatedCompletionDate DATETIME NULL,
	MISCompletionDate DATETIME NULL,
	BOANumber VARCHAR(30) NOT NULL DEFAULT '',
	ActualCost DECIMAL(19,4) NULL,
	RequestStatusComments TEXT NOT NULL DEFAULT '',
	DeletedDate DATETIME NULL,
	RequesterID INT NULL, RequesterDivisionID INT NULL, RequesterSectionID INT NULL, RequesterLocationID INT NULL,
	RequesterUserName VARCHAR(50) NOT NULL DEFAULT '', RequesterName VARCHAR(50) NOT NULL DEFAULT '', RequesterDivision VARCHAR(50) NOT NULL DEFAULT '',
	RequesterSection VARCHAR(50) NOT NULL DEFAULT '', RequesterLocation VARCHAR(50) NOT NULL DEFAULT '', RequesterAddress VARCHAR(50) NOT NULL DEFAULT '',
	RequesterCity VARCHAR(50) NOT NULL DEFAULT '', RequesterZipCode VARCHAR(10) NOT NULL DEFAULT '', RequesterPhone VARCHAR(10) NOT NULL DEFAULT '',
	ContactID INT NULL, ContactDivisionID INT NULL, ContactSectionID INT NULL, ContactLocationID INT NULL,
	ContactUserName VARCHAR(50) NOT NULL DEFAULT '', ContactName VARCHAR(50) NOT NULL DEFAULT '', ContactDivision VARCHAR(50) NOT NULL DEFAULT '',
	ContactSection VARCHAR(50) NOT NULL DEFAULT '', ContactLocation VARCHAR(50) NOT NULL DEFAULT '', ContactAddress VARCHAR(50) NOT NULL DEFAULT '',
	ContactCity VARCHAR(50) NOT NULL DEFAULT '', ContactZipCode VARCHAR(10) NOT NULL DEFAULT '', ContactPhone VARCHAR(10) NOT NULL DEFAULT '',
	RecipientID INT NULL, RecipientDivisionID INT NULL, RecipientSectionID INT NULL, RecipientLocationID INT NULL,
	RecipientUserName VARCHAR(50) NOT NULL DEFAULT '', RecipientName VARCHAR(50) NOT NULL DEFAULT '', RecipientDivision VARCHAR(50) NOT NULL DEFAULT '',
	RecipientBureau VARCHAR(50) NOT NULL DEFAULT '', RecipientSection VARCHAR(50) NOT NULL DEFAULT '', RecipientLocation VARCHAR(50) NOT NULL DEFAULT '',
	RecipientAddress VARCHAR(50) NOT NULL DEFAULT '', RecipientCity VARCHAR(50) NOT NULL DEFAULT '', RecipientZipCode VARCHAR(10) NOT NULL DEFAULT '',
	RecipientPhone VARCHAR(10) NOT NULL DEFAULT '',
	LocationCode VARCHAR(15) NOT NULL DEFAULT '', CPUTag VARCHAR(50) NOT NULL DEFAULT '', ProjectProgram VARCHAR(50) NOT NULL DEFAULT '',
	EstimatedCost DECIMAL(19,4) NULL, Organization VARCHAR(50) NOT NULL DEFAULT '', SubProgram VARCHAR(50) NOT NULL DEFAULT '',
	CARSAppropriationCode VARCHAR(30) NOT NULL DEFAULT '', StateFiscalYear VARCHAR(4) NULL, GrantFiscalYear VARCHAR(4) NULL,
	FundingSource VARCHAR(20) NOT NULL DEFAULT '', CostCenterCode VARCHAR(20) NOT NULL DEFAULT '',
	RequestDescription TEXT NOT NULL DEFAULT '', Justification TEXT NOT NULL DEFAULT ''
);
CREATE TABLE MISRequestType (RequestID INT NOT NULL, RequestType VARCHAR(30) NOT NULL, PRIMARY KEY (RequestID, RequestType));
-- A free-text item has a RequestItemName; an equipment item has its type, category and subcategory.
CREATE TABLE MISRequestItem (RequestID INT NOT NULL, RequestItemName VARCHAR(100) NULL, EquipmentType VARCHAR(10) NULL,
	CategoryType VARCHAR(30) NULL, SubCategoryType VARCHAR(30) NULL, Quantity INT NOT NULL DEFAULT 1);

CREATE TABLE SystemRequest (
	SystemRequestID INT AUTO_INCREMENT PRIMARY KEY,
	EntryDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
	SubmitDate DATETIME NULL,
	ApprovedDate DATETIME NULL,
	DirectorApproval VARCHAR(30) NOT NULL DEFAULT '',
	DirectorApprovalDate DATETIME NULL,
	MISConfirmationDate DATETIME NULL,
	MISTaskNumber VARCHAR(30) NOT NULL DEFAULT '',
	MISCompletionDate DATETIME NULL,
	Priority VARCHAR(20) NOT NULL DEFAULT '',
	RequesterID INT NULL,
	ContactID INT NULL,
	RequestTitle VARCHAR(100) NOT NULL DEFAULT '',
	RequestDescription TEXT NOT NULL DEFAULT '',
	Justification TEXT NOT NULL DEFAULT '',
	SystemRequestType VARCHAR(30) NOT NULL DEFAULT '',
	RequestedCompletionDate DATETIME NULL
);

CREATE TABLE CostCenter (Bureau VARCHAR(18) NOT NULL, Office VARCHAR(31) NOT NULL, CostCenterCode VARCHAR(5) NOT NULL, PRIMARY KEY (Bureau, Office));

-- The status of a request as EditRequest shows it, and the group of its recipient's bureau.
CREATE VIEW MISRequestList AS
SELECT r.*, CASE WHEN r.DeletedDate IS NOT NULL THEN 'Deleted' WHEN r.SubmitDate IS NULL THEN 'Unsubmitted' WHEN r.ApprovalDate IS NULL THEN 'Submitted'
		WHEN r.DirectorApprovalDate IS NULL THEN 'Reviewed' WHEN r.MISConfirmationDate IS NULL AND r.MISCompletionDate IS NULL THEN 'Approved'
		WHEN r.MISCompletionDate IS NULL THEN 'Confirmed' ELSE 'Completed' END AS Status,
	CASE WHEN r.RecipientBureau IN ('ISVI', 'ISD', 'ICRE-R') THEN 'Schools' ELSE 'TORVILIO' END AS BureauGroup
FROM MISRequest r;

-- The status of a system request as EditSystemRequest shows it, with the names of its people.
CREATE VIEW SystemRequestList AS
SELECT s.*, CASE WHEN s.SubmitDate IS NULL THEN 'Unsubmitted'
		WHEN s.ApprovedDate IS NULL AND s.DirectorApprovalDate IS NULL AND s.MISCompletionDate IS NULL THEN 'Submitted'
		WHEN s.MISCompletionDate IS NULL THEN 'Approved' ELSE 'Completed' END AS Status,
	COALESCE(CONCAT(r.FirstName, ' ', r.LastName), '') AS RequesterName, COALESCE(CONCAT(c.FirstName, ' ', c.LastName), '') AS ContactName
FROM SystemRequest s LEFT JOIN LanraZo.Users r ON r.UserID = s.RequesterID LEFT JOIN LanraZo.Users c ON c.UserID = s.ContactID;

DELIMITER //

CREATE PROCEDURE GetRequest(IN RequestID INT)
BEGIN
	SELECT r.*, r.LocationCode AS RecipientLocationCode, r.CPUTag AS RecipientCPUTag, r.ProjectProgram AS RecipientProjectProgram
	FROM MISRequest r WHERE r.RequestID = RequestID;
	SELECT COALESCE(i.RequestItemName, CONCAT(i.CategoryType, IF(i.SubCategoryType = '', '', CONCAT(' (', i.SubCategoryType, ')')))) AS RequestItemName,
		i.EquipmentType, i.CategoryType, i.SubCategoryType, i.Quantity
	FROM MISRequestItem i WHERE i.RequestID = RequestID;
	SELECT t.RequestType FROM MISRequestType t WHERE t.RequestID = RequestID;
END //

-- Adds (RequestID NULL) or saves a request; WasRequestSubmitted submits it.  The items come as
-- <root><item equipmenttype categorytype subcategorytype quantity/><item requestitemname quantity/></root>;
-- an equipment item with no category is named by its type.
CREATE PROCEDURE SaveRequest(INOUT RequestID INT,
	IN RequesterID INT, IN RequesterDivisionID INT, IN RequesterSectionID INT, IN RequesterLocationID INT, IN RequesterUserName VARCHAR(50),
	IN RequesterName VARCHAR(50), IN RequesterDivision VARCHAR(50), IN RequesterSection VARCHAR(50), IN RequesterLocation VARCHAR(50),
	IN RequesterAddress VARCHAR(50), IN RequesterCity VARCHAR(50), IN RequesterZipCode VARCHAR(10), IN RequesterPhone VARCHAR(10),
	IN ContactID INT, IN ContactDivisionID INT, IN ContactSectionID INT, IN ContactLocationID INT, IN ContactUserName VARCHAR(50),
	IN ContactName VARCHAR(50), IN ContactDivision VARCHAR(50), IN ContactSection VARCHAR(50), IN ContactLocation VARCHAR(50),
	IN ContactAddress VARCHAR(50), IN ContactCity VARCHAR(50), IN ContactZipCode VARCHAR(10), IN ContactPhone VARCHAR(10),
	IN RecipientID INT, IN RecipientDivisionID INT, IN RecipientSectionID INT, IN RecipientLocationID INT, IN RecipientName VARCHAR(50),
	IN RecipientDivision VARCHAR(50), IN RecipientBureau VARCHAR(50), IN RecipientSection VARCHAR(50), IN RecipientLocation VARCHAR(50),
	IN RecipientAddress VARCHAR(50), IN RecipientCity VARCHAR(50), IN RecipientZipCode VARCHAR(10), IN RecipientPhone VARCHAR(10),
	IN RecipientUserName VARCHAR(50), IN LocationCode VARCHAR(15), IN CPUTag VARCHAR(50), IN ProjectProgram VARCHAR(50), IN EstimatedCost DECIMAL(19,4),
	IN Organization VARCHAR(50), IN SubProgram VARCHAR(50), IN CARSAppropriationCode VARCHAR(30), IN StateFiscalYear VARCHAR(4),
	IN GrantFiscalYear VARCHAR(4), IN FundingSource VARCHAR(20), IN CostCenterCode VARCHAR(20), IN RequestDescription TEXT, IN Justification TEXT,
	IN RequestItemXML TEXT, IN VoiceLine BOOLEAN, IN PhoneJack BOOLEAN, IN PhoneSet BOOLEAN, IN VoiceMail BOOLEAN, IN FaxLine BOOLEAN,
	IN LanJack BOOLEAN, IN TelecomRemoval BOOLEAN, IN TelecomRelocation BOOLEAN, IN Pager BOOLEAN, IN CellPhone BOOLEAN, IN CreditCard BOOLEAN,
	IN TelecomOther BOOLEAN, IN Hardware BOOLEAN, IN Software BOOLEAN, IN Installation BOOLEAN, IN DataProcessingRelocation BOOLEAN,
	IN DataProcessingRemoval BOOLEAN, IN RLN BOOLEAN, IN Internet BOOLEAN, IN DataProcessingOther BOOLEAN, IN WasRequestSubmitted BOOLEAN)
BEGIN
	DECLARE i INT DEFAULT 1;
	DECLARE item VARCHAR(20);
	IF RequestID IS NULL THEN
		INSERT INTO MISRequest () VALUES ();
		SET RequestID = LAST_INSERT_ID();
	END IF;
	UPDATE MISRequest r SET r.RequesterID = RequesterID, r.RequesterDivisionID = RequesterDivisionID, r.RequesterSectionID = RequesterSectionID,
		r.RequesterLocationID = RequesterLocationID, r.RequesterUserName = RequesterUserName, r.RequesterName = RequesterName,
		r.RequesterDivision = RequesterDivision, r.RequesterSection = RequesterSection, r.RequesterLocation = RequesterLocation,
		r.RequesterAddress = RequesterAddress, r.RequesterCity = RequesterCity, r.RequesterZipCode = RequesterZipCode, r.RequesterPhone = RequesterPhone,
		r.ContactID = ContactID, r.ContactDivisionID = ContactDivisionID, r.ContactSectionID = ContactSectionID, r.ContactLocationID = ContactLocationID,
		r.ContactUserName = ContactUserName, r.ContactName = ContactName, r.ContactDivision = ContactDivision, r.ContactSection = ContactSection,
		r.ContactLocation = ContactLocation, r.ContactAddress = ContactAddress, r.ContactCity = ContactCity, r.ContactZipCode = ContactZipCode,
		r.ContactPhone = ContactPhone, r.RecipientID = RecipientID, r.RecipientDivisionID = RecipientDivisionID, r.RecipientSectionID = RecipientSectionID,
		r.RecipientLocationID = RecipientLocationID, r.RecipientName = RecipientName, r.RecipientDivision = RecipientDivision,
		r.RecipientBureau = RecipientBureau, r.RecipientSection = RecipientSection, r.RecipientLocation = RecipientLocation,
		r.RecipientAddress = RecipientAddress, r.RecipientCity = RecipientCity, r.RecipientZipCode = RecipientZipCode, r.RecipientPhone = RecipientPhone,
		r.RecipientUserName = RecipientUserName, r.LocationCode = LocationCode, r.CPUTag = CPUTag, r.ProjectProgram = ProjectProgram,
		r.EstimatedCost = EstimatedCost, r.Organization = Organization, r.SubProgram = SubProgram, r.CARSAppropriationCode = CARSAppropriationCode,
		r.StateFiscalYear = StateFiscalYear, r.GrantFiscalYear = GrantFiscalYear, r.FundingSource = FundingSource, r.CostCenterCode = CostCenterCode,
		r.RequestDescription = RequestDescription, r.Justification = Justification,
		r.SubmitDate = IF(WasRequestSubmitted, COALESCE(r.SubmitDate, NOW()), r.SubmitDate)
	WHERE r.RequestID = RequestID;

	DELETE FROM MISRequestType WHERE MISRequestType.RequestID = RequestID;
	INSERT INTO MISRequestType (RequestID, RequestType) SELECT RequestID, t.RequestType FROM (
		SELECT VoiceLine AS Checked, 'Voice Line' AS RequestType UNION ALL SELECT PhoneJack, 'Phone Jack' UNION ALL SELECT PhoneSet, 'Phone Set'
		UNION ALL SELECT VoiceMail, 'Voice Mail' UNION ALL SELECT FaxLine, 'Fax Line' UNION ALL SELECT LanJack, 'LAN Jack'
		UNION ALL SELECT TelecomRemoval, 'Telecom Removal' UNION ALL SELECT TelecomRelocation, 'Telecom Relocation' UNION ALL SELECT Pager, 'Pager'
		UNION ALL SELECT CellPhone, 'Cell Phone' UNION ALL SELECT CreditCard, 'Credit Card' UNION ALL SELECT TelecomOther, 'Telecom Other'
		UNION ALL SELECT Hardware, 'Hardware' UNION ALL SELECT Software, 'Software' UNION ALL SELECT Installation, 'Installation'
		UNION ALL SELECT DataProcessingRelocation, 'Data Processing Relocation' UNION ALL SELECT DataProcessingRemoval, 'Data Processing Removal'
		UNION ALL SELECT RLN, 'RLN' UNION ALL SELECT Internet, 'Internet' UNION ALL SELECT DataProcessingOther, 'Data Processing Other') t
	WHERE t.Checked;

	DELETE FROM MISRequestItem WHERE MISRequestItem.RequestID = RequestID;
	WHILE i <= ExtractValue(RequestItemXML, 'count(/root/item)') DO
		SET item = CONCAT('/root/item[', i, ']/@');
		INSERT INTO MISRequestItem (RequestID, RequestItemName, EquipmentType, CategoryType, SubCategoryType, Quantity) VALUES (RequestID,
			COALESCE(NULLIF(ExtractValue(RequestItemXML, CONCAT(item, 'requestitemname')), ''),
				IF(ExtractValue(RequestItemXML, CONCAT(item, 'categorytype')) = '', NULLIF(ExtractValue(RequestItemXML, CONCAT(item, 'equipmenttype')), ''), NULL)),
			NULLIF(ExtractValue(RequestItemXML, CONCAT(item, 'equipmenttype')), ''),
			NULLIF(ExtractValue(RequestItemXML, CONCAT(item, 'categorytype')), ''),
			IF(ExtractValue(RequestItemXML, CONCAT('count(/root/item[', i, ']/@subcategorytype)')) > 0, ExtractValue(RequestItemXML, CONCAT(item, 'subcategorytype')), NULL),
			ExtractValue(RequestItemXML, CONCAT(item, 'quantity')));
		SET i = i + 1;
	END WHILE;
END //

CREATE PROCEDURE UnSubmitRequest(IN RequestID INT)
BEGIN
	UPDATE MISRequest r SET r.SubmitDate = NULL WHERE r.RequestID = RequestID;
END //

-- An unsubmitted request is removed; a submitted one is kept, marked deleted.
CREATE PROCEDURE DeleteRequest(IN RequestID INT, IN SubmittedDate DATETIME)
BEGIN
	IF SubmittedDate IS NULL THEN
		DELETE FROM MISRequestType WHERE MISRequestType.RequestID = RequestID;
		DELETE FROM MISRequestItem WHERE MISRequestItem.RequestID = RequestID;
		DELETE FROM MISRequest WHERE MISRequest.RequestID = RequestID;
	ELSE
		UPDATE MISRequest r SET r.DeletedDate = NOW() WHERE r.RequestID = RequestID;
	END IF;
END //

CREATE PROCEDURE UpdateApprovalDateForRequest(IN RequestID INT)
BEGIN
	UPDATE MISRequest r SET r.ApprovalDate = COALESCE(r.ApprovalDate, NOW()) WHERE r.RequestID = RequestID;
END //

CREATE PROCEDURE SaveRequestStatusInformation(IN RequestID INT, IN DirectorApproval VARCHAR(30), IN DirectorApprovalDate DATETIME,
	IN MISConfirmationDate DATETIME, IN MISTaskNumber VARCHAR(30), IN MISEstimatedCompletionDate DATETIME, IN MISCompletionDate DATETIME,
	IN BOANumber VARCHAR(30), IN ActualCost DECIMAL(19,4), IN RequestStatusComments TEXT)
BEGIN
	UPDATE MISRequest r SET r.DirectorApproval = DirectorApproval, r.DirectorApprovalDate = DirectorApprovalDate, r.MISConfirmationDate = MISConfirmationDate,
		r.MISTaskNumber = MISTaskNumber, r.MISEstimatedCompletionDate = MISEstimatedCompletionDate, r.MISCompletionDate = MISCompletionDate,
		r.BOANumber = BOANumber, r.ActualCost = ActualCost, r.RequestStatusComments = RequestStatusComments
	WHERE r.RequestID = RequestID;
END //

-- SearchBy: RequestID, Requester (a user ID or a name), Recipient, Bureau, LocationCode or Status.
CREATE PROCEDURE SearchRequests(IN SearchBy VARCHAR(20), IN SearchFor VARCHAR(50))
BEGIN
	SELECT l.RequestID, l.Status, l.RequesterName, l.RecipientName, l.RecipientBureau, l.SubmitDate, l.RequestDescription FROM MISRequestList l
	WHERE CASE SearchBy WHEN 'RequestID' THEN l.RequestID = SearchFor
		WHEN 'Requester' THEN l.RequesterID = SearchFor OR l.RequesterName LIKE CONCAT('%', SearchFor, '%')
		WHEN 'Recipient' THEN l.RecipientID = SearchFor OR l.RecipientName LIKE CONCAT('%', SearchFor, '%')
		WHEN 'Bureau' THEN l.RecipientBureau = SearchFor WHEN 'LocationCode' THEN l.LocationCode = SearchFor WHEN 'Status' THEN l.Status = SearchFor END
	ORDER BY l.RequestID DESC;
END //

CREATE PROCEDURE GetRequestsOfACertainType(IN RequestType VARCHAR(20), IN BureauGroup VARCHAR(10))
BEGIN
	SELECT l.RequestID, l.Status, l.RequesterName, l.RecipientName, l.RecipientBureau, l.SubmitDate FROM MISRequestList l
	WHERE l.Status = RequestType AND (BureauGroup IS NULL OR l.BureauGroup = BureauGroup) ORDER BY l.RequestID;
END //

CREATE PROCEDURE GetRequestNarrativeAndJustification(IN RequestID INT)
BEGIN
	SELECT r.RequestDescription, r.Justification FROM MISRequest r WHERE r.RequestID = RequestID;
END //

CREATE PROCEDURE GetRequestPDFInformation(IN RequestID INT)
BEGIN
	SELECT r.*, r.ProjectProgram AS RecipientProjectProgram, r.LocationCode AS RecipientLocationCode, r.CPUTag AS RecipientCPUTag
	FROM MISRequest r WHERE r.RequestID = RequestID;
	SELECT t.RequestType FROM MISRequestType t WHERE t.RequestID = RequestID;
	SELECT i.CategoryType, i.SubCategoryType, i.RequestItemName, i.Quantity FROM MISRequestItem i WHERE i.RequestID = RequestID;
END //

-- The requests of a bureau or of a bureau group (both NULL: all), their types and their items, each in the order of the requests.
CREATE PROCEDURE DownloadMISRequests(IN Bureau VARCHAR(50), IN BureauGroup VARCHAR(10))
BEGIN
	CREATE TEMPORARY TABLE DownloadedRequest AS SELECT l.* FROM MISRequestList l
		WHERE (Bureau IS NULL OR l.RecipientBureau = Bureau) AND (BureauGroup IS NULL OR l.BureauGroup = BureauGroup);
	SELECT * FROM DownloadedRequest ORDER BY RequestID;
	SELECT t.RequestID, t.RequestType FROM MISRequestType t WHERE t.RequestID IN (SELECT d.RequestID FROM DownloadedRequest d) ORDER BY t.RequestID;
	SELECT i.RequestID, i.EquipmentType, i.RequestItemName, i.CategoryType, i.SubCategoryType, i.Quantity FROM MISRequestItem i
	WHERE i.RequestID IN (SELECT d.RequestID FROM DownloadedRequest d) ORDER BY i.RequestID;
	DROP TEMPORARY TABLE DownloadedRequest;
END //

CREATE PROCEDURE GetCostCenterCode(OUT CostCenterCode VARCHAR(5), IN Bureau VARCHAR(18), IN Office VARCHAR(31))
BEGIN
	SET CostCenterCode = (SELECT c.CostCenterCode FROM CostCenter c WHERE c.Bureau = Bureau AND c.Office = Office);
END //

CREATE PROCEDURE GetSystemRequest(IN SystemRequestID INT)
BEGIN
	SELECT * FROM SystemRequestList l WHERE l.SystemRequestID = SystemRequestID;
END //

-- Adds (SystemRequestID NULL) or saves a system request.  The approval fields come from the
-- system-request administrators only; without them (Priority NULL) they are kept.
CREATE PROCEDURE SaveSystemRequest(INOUT SystemRequestID INT, IN RequesterID INT, IN ContactID INT, IN RequestTitle VARCHAR(100),
	IN RequestDescription TEXT, IN Justification TEXT, IN SystemRequestType VARCHAR(30), IN RequestedCompletionDate DATETIME,
	IN WasRequestSubmitted BOOLEAN, IN ApprovedDate DATETIME, IN DirectorApproval VARCHAR(30), IN DirectorApprovalDate DATETIME,
	IN MISConfirmationDate DATETIME, IN MISTaskNumber VARCHAR(30), IN MISCompletionDate DATETIME, IN Priority VARCHAR(20))
BEGIN
	IF SystemRequestID IS NULL THEN
		INSERT INTO SystemRequest () VALUES ();
		SET SystemRequestID = LAST_INSERT_ID();
	END IF;
	UPDATE SystemRequest s SET s.RequesterID = RequesterID, s.ContactID = ContactID, s.RequestTitle = RequestTitle, s.RequestDescription = RequestDescription,
		s.Justification = Justification, s.SystemRequestType = SystemRequestType, s.RequestedCompletionDate = RequestedCompletionDate,
		s.SubmitDate = IF(WasRequestSubmitted, COALESCE(s.SubmitDate, NOW()), s.SubmitDate)
	WHERE s.SystemRequestID = SystemRequestID;
	IF Priority IS NOT NULL THEN
		UPDATE SystemRequest s SET s.ApprovedDate = ApprovedDate, s.DirectorApproval = DirectorApproval, s.DirectorApprovalDate = DirectorApprovalDate,
			s.MISConfirmationDate = MISConfirmationDate, s.MISTaskNumber = MISTaskNumber, s.MISCompletionDate = MISCompletionDate, s.Priority = Priority
		WHERE s.SystemRequestID = SystemRequestID;
	END IF;
END //

CREATE PROCEDURE DeleteSystemRequest(IN SystemRequestID INT)
BEGIN
	DELETE FROM SystemRequest WHERE SystemRequest.SystemRequestID = SystemRequestID;
END //

-- SearchBy: SystemRequestID, Requester (a user ID or a name), RequestTitle or Status.
CREATE PROCEDURE SearchSystemRequests(IN SearchBy VARCHAR(20), IN SearchFor VARCHAR(50))
BEGIN
	SELECT l.SystemRequestID, l.Status, l.RequesterName, l.RequestTitle, l.SystemRequestType, l.SubmitDate FROM SystemRequestList l
	WHERE CASE SearchBy WHEN 'SystemRequestID' THEN l.SystemRequestID = SearchFor
		WHEN 'Requester' THEN l.RequesterID = SearchFor OR l.RequesterName LIKE CONCAT('%', SearchFor, '%')
		WHEN 'RequestTitle' THEN l.RequestTitle LIKE CONCAT('%', SearchFor, '%') WHEN 'Status' THEN l.Status = SearchFor END
	ORDER BY l.SystemRequestID DESC;
END //

CREATE PROCEDURE GetSystemRequestsOfACertainType(IN RequestType VARCHAR(20))
BEGIN
	SELECT l.SystemRequestID, l.Status, l.RequesterName, l.RequestTitle, l.SystemRequestType, l.SubmitDate FROM SystemRequestList l
	WHERE l.Status = RequestType ORDER BY l.SystemRequestID;
END //

-- The submitted system requests that are not completed.
CREATE PROCEDURE GetOutstandingSystemRequests()
BEGIN
	SELECT l.SystemRequestID, l.Status, l.RequesterName, l.RequestTitle, l.Priority, l.SubmitDate FROM SystemRequestList l
	WHERE l.Status IN ('Submitted', 'Approved') ORDER BY l.SubmitDate;
END //

CREATE PROCEDURE GetSystemRequestPDFInformation(IN SystemRequestID INT)
BEGIN
	SELECT l.EntryDate, l.SystemRequestID, l.RequesterName, COALESCE(d.Name, '') AS RequesterDivision,
		(SELECT p.Phone FROM LanraZo.PhoneNumber p WHERE p.UserID = l.RequesterID AND p.PhoneType = 'Voice' ORDER BY p.`Rank` LIMIT 1) AS RequesterPhone,
		l.RequestTitle, l.RequestDescription, l.RequestedCompletionDate, l.ContactName,
		(SELECT p.Phone FROM LanraZo.PhoneNumber p WHERE p.UserID = l.ContactID AND p.PhoneType = 'Voice' ORDER BY p.`Rank` LIMIT 1) AS ContactPhone,
		(SELECT p.Phone FROM LanraZo.PhoneNumber p WHERE p.UserID = l.ContactID AND p.PhoneType = 'Fax' ORDER BY p.`Rank` LIMIT 1) AS ContactFax,
		l.SystemRequestType
	FROM SystemRequestList l LEFT JOIN LanraZo.Users u ON u.UserID = l.RequesterID LEFT JOIN LanraZo.Division d ON d.DivisionID = u.DivisionID
	WHERE l.SystemRequestID = SystemRequestID;
END //

DELIMITER ;
