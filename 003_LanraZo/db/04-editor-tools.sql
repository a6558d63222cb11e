-- The stored procedures of the editor and the item tools: drafts, locks, history,
-- sections, ordering, moving, copying, sharing and approval.
USE LanraZo;

DELIMITER //

-- Is the item locked by someone (other than the user) whose lock has not expired?
CREATE FUNCTION LockingUserID(ItemID INT, UserID INT) RETURNS INT READS SQL DATA
	RETURN (SELECT l.UserID FROM ItemLock l WHERE l.ItemID = ItemID AND l.ExpirationDate > NOW() AND l.UserID <> COALESCE(UserID, 0)) //

CREATE PROCEDURE CanDraftBeCreated(IN ItemID INT, OUT UserID INT, OUT FirstName VARCHAR(50), OUT LastName VARCHAR(50),
	OUT ExpirationDate DATETIME, OUT IsItemApproved BOOLEAN, OUT DoesItemHaveDraft BOOLEAN)
BEGIN
	SET DoesItemHaveDraft = EXISTS (SELECT 1 FROM ItemDraft d WHERE d.ItemID = ItemID);
	SELECT l.UserID, u.FirstName, u.LastName, l.ExpirationDate INTO UserID, FirstName, LastName, ExpirationDate
	FROM ItemLock l JOIN Users u ON u.UserID = l.UserID WHERE l.ItemID = ItemID AND l.ExpirationDate > NOW();
	SET IsItemApproved = NOT EXISTS (SELECT 1 FROM ItemSite s WHERE s.ItemID = ItemID AND s.ApprovalLevel < s.RequiredApprovalLevel);
END //

-- The item (or its draft) to edit; with LockItem the user locks it for an hour unless another user holds the lock.
CREATE PROCEDURE GetItemToEdit(IN SiteID INT, IN ItemID INT, IN UserID INT, IN ItemTypeID INT, IN LockItem BOOLEAN)
BEGIN
	DECLARE IsItemLocked BOOLEAN DEFAULT LockingUserID(ItemID, UserID) IS NOT NULL;
	IF LockItem AND NOT IsItemLocked THEN
		REPLACE INTO ItemLock (ItemID, UserID, ExpirationDate) VALUES (ItemID, UserID, NOW() + INTERVAL 1 HOUR);
	END IF;
	SELECT COALESCE(d.Title, i.Title) AS Title, COALESCE(d.Summary, i.Summary) AS Summary, COALESCE(d.Keywords, i.Keywords, '') AS Keywords,
		COALESCE(d.Content, i.Content, '') AS Content, s.Inactive AS Hidden, s.Restricted, IsItemLocked,
		i.EventStartDate, i.EventEndDate, i.EventLocation, i.EventContactName, i.EventContactPhone, i.EventContactPhoneType,
		i.EventContactEmail, i.ExternalContentURL, i.ExternalContentType
	FROM Item i JOIN ItemSite s ON s.ItemID = i.ItemID AND s.SiteID = SiteID LEFT JOIN ItemDraft d ON d.ItemID = i.ItemID
	WHERE i.ItemID = ItemID;
END //

CREATE PROCEDURE InsertItemDraft(OUT WasDraftCreated BOOLEAN, IN CheckForDraft BOOLEAN, IN ItemID INT, IN IsEvent BOOLEAN, IN IsExternalContent BOOLEAN,
	IN ItemTypeID INT, IN Title VARCHAR(100), IN Summary VARCHAR(500), IN Keywords TEXT, IN Content MEDIUMTEXT, IN DraftApprovalTypeID INT, IN UserID INT,
	IN CurrentDateTime DATETIME, IN EventStartDate DATETIME, IN EventEndDate DATETIME, IN EventLocation VARCHAR(255), IN EventContactName VARCHAR(100),
	IN EventContactPhone VARCHAR(10), IN EventContactPhoneType VARCHAR(20), IN EventContactEmail VARCHAR(100), IN ExternalContentUrl VARCHAR(255),
	IN ExternalContentType VARCHAR(20))
BEGIN
	SET WasDraftCreated = NOT (CheckForDraft AND EXISTS (SELECT 1 FROM ItemDraft d WHERE d.ItemID = ItemID));
	IF WasDraftCreated THEN
		REPLACE INTO ItemDraft (ItemID, ItemTypeID, Title, Summary, Keywords, Content, DraftApprovalTypeID, UserID, CreatedDate)
		VALUES (ItemID, ItemTypeID, Title, Summary, Keywords, Content, DraftApprovalTypeID, UserID, CurrentDateTime);
	END IF;
END //

CREATE PROCEDURE GetItemDraftContent(IN ItemID INT)
BEGIN
	SELECT d.Title, d.Content FROM ItemDraft d WHERE d.ItemID = ItemID;
END //

CREATE PROCEDURE GetItemLock(IN ItemID INT, OUT UserID INT, OUT FirstName VARCHAR(50), OUT LastName VARCHAR(50), OUT ExpirationDate DATETIME)
BEGIN
	SELECT l.UserID, u.FirstName, u.LastName, l.ExpirationDate INTO UserID, FirstName, LastName, ExpirationDate
	FROM ItemLock l JOIN Users u ON u.UserID = l.UserID WHERE l.ItemID = ItemID AND l.ExpirationDate > NOW();
END //

CREATE PROCEDURE GetItemsCurrentlyLocked()
BEGIN
	SELECT l.ItemID, i.Title, l.UserID, u.FirstName, u.LastName, l.ExpirationDate
	FROM ItemLock l JOIN Item i ON i.ItemID = l.ItemID JOIN Users u ON u.UserID = l.UserID
	WHERE l.ExpirationDate > NOW() ORDER BY i.Title;
END //

-- Saves a new version of an item; the version it replaces goes to its history.
CREATE PROCEDURE SaveItem(IN ItemID INT, IN SiteID INT, IN ParentID INT, IN ItemTypeID INT, IN UserID INT, IN UserAuthority INT,
	IN Title VARCHAR(100), IN Summary VARCHAR(500), IN Keywords TEXT, IN Content MEDIUMTEXT, IN PostDate DATETIME, IN ExpireDate DATETIME,
	IN ScopeTypeID INT, IN ApprovalLevel INT, IN DraftApprovalLevel INT, IN RequiredApprovalLevel INT, IN Hidden BOOLEAN, IN Restricted BOOLEAN,
	IN EventStartDate DATETIME, IN EventEndDate DATETIME, IN EventLocation VARCHAR(255), IN EventContactName VARCHAR(100), IN EventContactPhone VARCHAR(10),
	IN EventContactPhoneType VARCHAR(20), IN EventContactEmail VARCHAR(100), IN ExternalContentUrl VARCHAR(255), IN ExternalContentType VARCHAR(20))
BEGIN
	INSERT INTO ItemHistory (ItemID, Title, Summary, Keywords, Content, UserID, SaveDate)
	SELECT i.ItemID, i.Title, i.Summary, i.Keywords, i.Content, UserID, NOW() FROM Item i WHERE i.ItemID = ItemID;
	UPDATE Item i SET i.ItemTypeID = ItemTypeID, i.Title = Title, i.Summary = Summary, i.Keywords = Keywords, i.Content = Content,
		i.EventStartDate = EventStartDate, i.EventEndDate = EventEndDate, i.EventLocation = EventLocation, i.EventContactName = EventContactName,
		i.EventContactPhone = EventContactPhone, i.EventContactPhoneType = EventContactPhoneType, i.EventContactEmail = EventContactEmail,
		i.ExternalContentURL = ExternalContentUrl, i.ExternalContentType = ExternalContentType
	WHERE i.ItemID = ItemID;
	UPDATE ItemSite s SET s.PostDate = PostDate, s.ExpireDate = ExpireDate, s.ScopeTypeID = ScopeTypeID, s.ApprovalLevel = ApprovalLevel,
		s.RequiredApprovalLevel = RequiredApprovalLevel, s.Inactive = Hidden, s.Restricted = Restricted, s.LastSavedDate = NOW()
	WHERE s.ItemID = ItemID AND s.SiteID = SiteID;
END //

CREATE PROCEDURE GetItemHistory(IN ItemHistoryID BIGINT)
BEGIN
	SELECT h.ItemID, h.Title, h.Summary, h.Keywords, COALESCE(h.Content, '') AS Content, h.SaveDate FROM ItemHistory h WHERE h.ItemHistoryID = ItemHistoryID;
END //

CREATE PROCEDURE GetItemHistoryList(IN ItemID INT, OUT LastSavedUserID INT, OUT LastSavedFirstName VARCHAR(50), OUT LastSavedLastName VARCHAR(50))
BEGIN
	SELECT h.UserID, u.FirstName, u.LastName INTO LastSavedUserID, LastSavedFirstName, LastSavedLastName
	FROM ItemHistory h JOIN Users u ON u.UserID = h.UserID WHERE h.ItemID = ItemID ORDER BY h.SaveDate DESC, h.ItemHistoryID DESC LIMIT 1;
	SET LastSavedUserID = COALESCE(LastSavedUserID, 0);
	SELECT h.ItemHistoryID, h.UserID, u.FirstName, u.LastName, h.SaveDate
	FROM ItemHistory h LEFT JOIN Users u ON u.UserID = h.UserID WHERE h.ItemID = ItemID ORDER BY h.SaveDate DESC, h.ItemHistoryID DESC;
END //

CREATE PROCEDURE GetItemExpirationInformation(IN SiteID INT, IN UserID INT, IN CanUserEditEntireSite BOOLEAN, IN StartDate DATETIME, IN EndDate DATETIME)
BEGIN
	SELECT s.ItemID, i.Title, s.ExpireDate FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID
	WHERE s.SiteID = SiteID AND s.Deleted = 0 AND s.ExpireDate BETWEEN StartDate AND EndDate
		AND (CanUserEditEntireSite OR EXISTS (SELECT 1 FROM ItemAuthority a WHERE a.UserID = UserID AND a.Authority > 1
			AND FIND_IN_SET(a.ItemID, CONCAT(s.Lineage, s.ItemID))))
	ORDER BY s.ExpireDate;
END //

-- Items whose parent is not (or no longer) an item of the site.
CREATE PROCEDURE GetOrphanedItems(IN SiteID INT, IN UserID INT, IN CanUserEditEntireSite BOOLEAN)
BEGIN
	SELECT s.ItemID, i.Title, s.ParentID FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID
	WHERE s.SiteID = SiteID AND s.Deleted = 0 AND s.ItemID <> SiteID AND (CanUserEditEntireSite OR FALSE)
		AND NOT EXISTS (SELECT 1 FROM ItemSite p WHERE p.ItemID = s.ParentID AND p.SiteID = SiteID AND p.Deleted = 0)
	ORDER BY i.Title;
END //

CREATE PROCEDURE GetChildPageOrder(IN ItemID INT, IN SiteID INT)
BEGIN
	SELECT s.ItemID, i.Title, s.SortOrder FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID
	WHERE s.ParentID = ItemID AND s.SiteID = SiteID AND s.Deleted = 0 AND i.ItemTypeID > 0 ORDER BY s.SortOrder, i.Title;
END //

-- <root><item id order/></root>
CREATE PROCEDURE SaveChildItemOrder(IN SiteID INT, IN ItemID INT, IN OrderXML TEXT)
BEGIN
	DECLARE i INT DEFAULT 1;
	WHILE i <= ExtractValue(OrderXML, 'count(/root/item)') DO
		UPDATE ItemSite s SET s.SortOrder = ExtractValue(OrderXML, CONCAT('/root/item[', i, ']/@order'))
		WHERE s.SiteID = SiteID AND s.ParentID = ItemID AND s.ItemID = ExtractValue(OrderXML, CONCAT('/root/item[', i, ']/@id'));
		SET i = i + 1;
	END WHILE;
END //

CREATE PROCEDURE GetSections(IN SiteID INT)
BEGIN
	SELECT c.SectionID, c.Name, c.ParentID, c.ShowInSearch FROM Section c WHERE c.SiteID = SiteID ORDER BY c.SectionID;
END //

CREATE PROCEDURE SaveSection(IN SectionID INT, IN ParentID INT, IN SiteID INT, IN Name VARCHAR(100), IN ShowInSearch BOOLEAN)
BEGIN
	UPDATE Section c SET c.ParentID = ParentID, c.Name = Name, c.ShowInSearch = ShowInSearch WHERE c.SectionID = SectionID AND c.SiteID = SiteID;
END //

-- A section that items still belong to is not deleted.
CREATE PROCEDURE DeleteSection(IN SiteID INT, IN SectionID INT, OUT WasSectionDeleted BOOLEAN)
BEGIN
	SET WasSectionDeleted = NOT EXISTS (SELECT 1 FROM ItemSite s WHERE s.SiteID = SiteID AND s.SectionID = SectionID AND s.Deleted = 0);
	IF WasSectionDeleted THEN
		DELETE FROM Section WHERE Section.SectionID = SectionID AND Section.SiteID = SiteID;
	END IF;
END //

CREATE PROCEDURE InsertSection(IN SiteID INT, IN ParentID INT, IN SectionID INT, IN Name VARCHAR(100), IN ShowInSearch INT, OUT IsSectionIDBeingUsed BOOLEAN)
BEGIN
	SET IsSectionIDBeingUsed = EXISTS (SELECT 1 FROM Section c WHERE c.SectionID = SectionID);
	IF NOT IsSectionIDBeingUsed THEN
		INSERT INTO Section (SectionID, SiteID, ParentID, Name, ShowInSearch) VALUES (SectionID, SiteID, ParentID, Name, ShowInSearch);
	END IF;
END //

CREATE PROCEDURE GetDeletedItems(IN Title VARCHAR(100), IN SiteID INT)
BEGIN
	SELECT s.ItemID, h.ItemHistoryID, h.Title, h.SaveDate FROM ItemSite s JOIN ItemHistory h ON h.ItemID = s.ItemID
	WHERE s.SiteID = SiteID AND s.Deleted = 1 AND h.Title LIKE CONCAT('%', Title, '%')
		AND h.ItemHistoryID = (SELECT MAX(l.ItemHistoryID) FROM ItemHistory l WHERE l.ItemID = s.ItemID)
	ORDER BY h.Title;
END //

CREATE PROCEDURE RestoreDeletedItem(IN ItemID INT, IN ItemHistoryID BIGINT)
BEGIN
	UPDATE Item i JOIN ItemHistory h ON h.ItemID = i.ItemID SET i.Title = h.Title, i.Summary = h.Summary, i.Keywords = h.Keywords, i.Content = h.Content
	WHERE i.ItemID = ItemID AND h.ItemHistoryID = ItemHistoryID;
	UPDATE ItemSite s SET s.Deleted = 0 WHERE s.ItemID = ItemID;
END //

-- The depth of an item with this lineage (",1,5," is 2).
CREATE FUNCTION LineageDepth(Lineage VARCHAR(255)) RETURNS INT DETERMINISTIC
	RETURN LENGTH(Lineage) - LENGTH(REPLACE(Lineage, ',', '')) - 1 //

-- Gives the branch below an item (whose own lineage becomes NewLineage) its lineage and depth again
-- (the depth first: MariaDB's SET sees the lineage it has already changed).
CREATE PROCEDURE SetBranchLineage(IN SiteID INT, IN ItemID INT, IN OldLineage VARCHAR(255), IN NewLineage VARCHAR(255))
BEGIN
	UPDATE ItemSite s SET s.Depth = LineageDepth(CONCAT(NewLineage, SUBSTRING(s.Lineage, LENGTH(OldLineage) + 1))),
		s.Lineage = CONCAT(NewLineage, SUBSTRING(s.Lineage, LENGTH(OldLineage) + 1))
	WHERE s.SiteID = SiteID AND s.Lineage LIKE CONCAT(OldLineage, ItemID, ',%');
	UPDATE ItemSite s SET s.Lineage = NewLineage, s.Depth = LineageDepth(NewLineage)
	WHERE s.SiteID = SiteID AND s.ItemID = ItemID;
END //

-- Moves an item and its branch under a new parent; with MergeItemAndParent only the item's
-- children move, and the item itself is merged away (deleted).
CREATE PROCEDURE MoveItem(IN SiteID INT, IN ItemID INT, IN NewParentID INT, IN MergeItemAndParent BOOLEAN, IN UseNewParentSectionID BOOLEAN,
	OUT DoesItemExist BOOLEAN, OUT DoesParentExist BOOLEAN, OUT IsItemToMoveAParentOfNewParent BOOLEAN)
BEGIN
	DECLARE oldLineage VARCHAR(255);
	DECLARE parentLineage VARCHAR(255);
	DECLARE parentSection INT;
	DECLARE child INT;
	DECLARE done BOOLEAN DEFAULT FALSE;
	DECLARE children CURSOR FOR SELECT c.ItemID FROM ItemSite c WHERE c.SiteID = SiteID AND c.ParentID = ItemID AND c.Deleted = 0;
	DECLARE CONTINUE HANDLER FOR NOT FOUND SET done = TRUE;
	SELECT s.Lineage INTO oldLineage FROM ItemSite s WHERE s.SiteID = SiteID AND s.ItemID = ItemID AND s.Deleted = 0;
	SET DoesItemExist = oldLineage IS NOT NULL;
	SELECT CONCAT(p.Lineage, p.ItemID, ','), p.SectionID INTO parentLineage, parentSection FROM ItemSite p WHERE p.SiteID = SiteID AND p.ItemID = NewParentID AND p.Deleted = 0;
	SET done = FALSE;
	SET DoesParentExist = parentLineage IS NOT NULL;
	SET IsItemToMoveAParentOfNewParent = FIND_IN_SET(ItemID, parentLineage) > 0;
	IF DoesItemExist AND DoesParentExist AND NOT IsItemToMoveAParentOfNewParent THEN
		IF MergeItemAndParent THEN
			OPEN children;
			move_children: LOOP
				FETCH children INTO child;
				IF done THEN LEAVE move_children; END IF;
				UPDATE ItemSite s SET s.ParentID = NewParentID WHERE s.SiteID = SiteID AND s.ItemID = child;
				CALL SetBranchLineage(SiteID, child, CONCAT(oldLineage, ItemID, ','), parentLineage);
			END LOOP;
			CLOSE children;
			UPDATE ItemSite s SET s.Deleted = 1 WHERE s.SiteID = SiteID AND s.ItemID = ItemID;
		ELSE
			UPDATE ItemSite s SET s.ParentID = NewParentID WHERE s.SiteID = SiteID AND s.ItemID = ItemID;
			CALL SetBranchLineage(SiteID, ItemID, oldLineage, parentLineage);
			IF UseNewParentSectionID THEN
				UPDATE ItemSite s SET s.SectionID = parentSection WHERE s.SiteID = SiteID AND (s.ItemID = ItemID OR s.Lineage LIKE CONCAT(parentLineage, ItemID, ',%'));
			END IF;
		END IF;
	END IF;
END //

CREATE PROCEDURE GetSitesForItem(IN ItemID INT)
BEGIN
	SELECT t.SiteID, t.Name AS SiteName FROM ItemSite s JOIN Site t ON t.SiteID = s.SiteID WHERE s.ItemID = ItemID AND s.Deleted = 0 ORDER BY t.Name;
END //

-- Copies an item, or its whole branch, under a new parent (in this site or NewSiteID).
CREATE PROCEDURE CopyBranch(IN SiteID INT, IN ItemID INT, IN NewParentID INT, IN NewSiteID INT, IN LastSavedUserID INT, IN CopyItemOnly BOOLEAN,
	OUT DoesItemExist BOOLEAN, OUT DoesParentExist BOOLEAN, OUT DoesItemContainOrphans BOOLEAN, OUT NewParentIDOnMultipleSites BOOLEAN)
BEGIN
	DECLARE itemLineage VARCHAR(255);
	DECLARE targetSite INT DEFAULT NewSiteID;
	DECLARE oldID, oldParent, newID, newParent, newSection INT;
	DECLARE newLineage VARCHAR(255);
	DECLARE done BOOLEAN DEFAULT FALSE;
	DECLARE branch CURSOR FOR SELECT s.ItemID, s.ParentID FROM ItemSite s WHERE s.SiteID = SiteID AND s.Deleted = 0
		AND (s.ItemID = ItemID OR (NOT CopyItemOnly AND s.Lineage LIKE CONCAT(itemLineage, ItemID, ',%'))) ORDER BY s.Depth, s.SortOrder;
	DECLARE CONTINUE HANDLER FOR NOT FOUND SET done = TRUE;
	SELECT s.Lineage INTO itemLineage FROM ItemSite s WHERE s.SiteID = SiteID AND s.ItemID = ItemID AND s.Deleted = 0;
	SET NewParentIDOnMultipleSites = NewSiteID IS NULL AND (SELECT COUNT(*) FROM ItemSite p WHERE p.ItemID = NewParentID AND p.Deleted = 0) > 1;
	IF targetSite IS NULL THEN
		SELECT MIN(p.SiteID) INTO targetSite FROM ItemSite p WHERE p.ItemID = NewParentID AND p.Deleted = 0;
	END IF;
	SELECT p.SectionID INTO newSection FROM ItemSite p WHERE p.ItemID = NewParentID AND p.SiteID = targetSite AND p.Deleted = 0;
	SET done = FALSE;
	SET DoesItemExist = itemLineage IS NOT NULL;
	SET DoesParentExist = newSection IS NOT NULL;
	SET DoesItemContainOrphans = NOT CopyItemOnly AND EXISTS (SELECT 1 FROM ItemSite s WHERE s.SiteID = SiteID AND s.Deleted = 0
		AND s.Lineage LIKE CONCAT(itemLineage, ItemID, ',%')
		AND NOT EXISTS (SELECT 1 FROM ItemSite p WHERE p.SiteID = SiteID AND p.ItemID = s.ParentID AND p.Deleted = 0));
	IF DoesItemExist AND DoesParentExist AND NOT DoesItemContainOrphans AND NOT NewParentIDOnMultipleSites THEN
		CREATE TEMPORARY TABLE CopyMap (OldID INT PRIMARY KEY, NewID INT, Lineage VARCHAR(255));
		OPEN branch;
		copy_items: LOOP
			FETCH branch INTO oldID, oldParent;
			IF done THEN LEAVE copy_items; END IF;
			INSERT INTO Item (ItemTypeID, Title, Summary, Keywords, Content, EventStartDate, EventEndDate, EventLocation, EventContactName,
				EventContactPhone, EventContactPhoneType, EventContactEmail, ExternalContentURL, ExternalContentType)
			SELECT i.ItemTypeID, i.Title, i.Summary, i.Keywords, i.Content, i.EventStartDate, i.EventEndDate, i.EventLocation, i.EventContactName,
				i.EventContactPhone, i.EventContactPhoneType, i.EventContactEmail, i.ExternalContentURL, i.ExternalContentType FROM Item i WHERE i.ItemID = oldID;
			SET newID = LAST_INSERT_ID();
			IF oldID = ItemID THEN
				SET newParent = NewParentID;
				SELECT CONCAT(p.Lineage, p.ItemID, ',') INTO newLineage FROM ItemSite p WHERE p.ItemID = NewParentID AND p.SiteID = targetSite;
			ELSE
				SELECT m.NewID, CONCAT(m.Lineage, m.NewID, ',') INTO newParent, newLineage FROM CopyMap m WHERE m.OldID = oldParent;
			END IF;
			INSERT INTO ItemSite (ItemID, SiteID, ParentID, SectionID, Lineage, Depth, SortOrder, ScopeTypeID, PostDate, ExpireDate, Inactive, Restricted,
				ApprovalLevel, RequiredApprovalLevel)
			SELECT newID, targetSite, newParent, newSection, newLineage, LineageDepth(newLineage), s.SortOrder,
				s.ScopeTypeID, s.PostDate, s.ExpireDate, s.Inactive, s.Restricted, s.ApprovalLevel, s.RequiredApprovalLevel
			FROM ItemSite s WHERE s.ItemID = oldID AND s.SiteID = SiteID;
			INSERT INTO CopyMap VALUES (oldID, newID, newLineage);
		END LOOP;
		CLOSE branch;
		DROP TEMPORARY TABLE CopyMap;
	END IF;
END //

-- Puts an item of another site (and perhaps its children) under an item of this site.
CREATE PROCEDURE ShareItem(IN ItemID INT, IN OriginalSiteID INT, IN NewSiteID INT, IN NewParentID INT, IN ShareChildPages BOOLEAN, IN UserID INT,
	OUT DoesItemExist BOOLEAN, OUT IsItemInSite BOOLEAN, OUT IsItemShared BOOLEAN, OUT IsChildShared BOOLEAN)
BEGIN
	DECLARE itemLineage VARCHAR(255);
	DECLARE parentLineage VARCHAR(255);
	SET DoesItemExist = EXISTS (SELECT 1 FROM Item i WHERE i.ItemID = ItemID);
	SELECT s.Lineage INTO itemLineage FROM ItemSite s WHERE s.ItemID = ItemID AND s.SiteID = OriginalSiteID AND s.Deleted = 0;
	SET IsItemInSite = itemLineage IS NOT NULL;
	SET IsItemShared = EXISTS (SELECT 1 FROM ItemSite s WHERE s.ItemID = ItemID AND s.SiteID = NewSiteID);
	SET IsChildShared = ShareChildPages AND EXISTS (SELECT 1 FROM ItemSite c JOIN ItemSite n ON n.ItemID = c.ItemID AND n.SiteID = NewSiteID
		WHERE c.SiteID = OriginalSiteID AND c.Lineage LIKE CONCAT(itemLineage, ItemID, ',%'));
	SELECT CONCAT(p.Lineage, p.ItemID, ',') INTO parentLineage FROM ItemSite p WHERE p.ItemID = NewParentID AND p.SiteID = NewSiteID;
	IF DoesItemExist AND IsItemInSite AND NOT IsItemShared AND NOT IsChildShared THEN
		INSERT INTO ItemSite (ItemID, SiteID, ParentID, SectionID, Lineage, Depth, SortOrder, ScopeTypeID, PostDate, ExpireDate, Inactive, Restricted)
		SELECT s.ItemID, NewSiteID, IF(s.ItemID = ItemID, NewParentID, s.ParentID), p.SectionID,
			CONCAT(parentLineage, SUBSTRING(s.Lineage, LENGTH(itemLineage) + 1)), LineageDepth(CONCAT(parentLineage, SUBSTRING(s.Lineage, LENGTH(itemLineage) + 1))), s.SortOrder, 1, s.PostDate, s.ExpireDate, s.Inactive, s.Restricted
		FROM ItemSite s JOIN ItemSite p ON p.ItemID = NewParentID AND p.SiteID = NewSiteID
		WHERE s.SiteID = OriginalSiteID AND s.Deleted = 0 AND (s.ItemID = ItemID OR (ShareChildPages AND s.Lineage LIKE CONCAT(itemLineage, ItemID, ',%')));
	END IF;
END //

CREATE PROCEDURE GetContentForBranch(IN SiteID INT, IN ItemID INT, IN Lineage VARCHAR(255), IN ViewInactiveItems BOOLEAN)
BEGIN
	SELECT i.Title, COALESCE(i.Content, '') AS Content FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID
	WHERE s.SiteID = SiteID AND s.Deleted = 0 AND i.ItemTypeID > 0 AND IsVisible(s.Inactive, s.ExpireDate, ViewInactiveItems)
		AND (s.ItemID = ItemID OR s.Lineage LIKE CONCAT(Lineage, ',', ItemID, ',%') OR s.Lineage LIKE CONCAT(Lineage, ItemID, ',%'))
	ORDER BY s.Depth, s.SortOrder, i.Title;
END //

-- Sets the approval level and/or the restricted flag ("" leaves it) of an item and its branch.
CREATE PROCEDURE PerformBranchOption(IN ItemID INT, IN Lineage VARCHAR(255), IN SiteID INT, IN ApprovalLevelForBranch VARCHAR(20), IN RestrictedForBranch VARCHAR(20))
BEGIN
	UPDATE ItemSite s SET s.ApprovalLevel = IF(ApprovalLevelForBranch = '', s.ApprovalLevel, ApprovalLevelForBranch),
		s.Restricted = IF(RestrictedForBranch = '', s.Restricted, RestrictedForBranch)
	WHERE s.SiteID = SiteID AND (s.ItemID = ItemID OR s.Lineage LIKE CONCAT(Lineage, ItemID, ',%'));
END //

-- The items over which the user has approval authority (3 or more).
CREATE PROCEDURE GetItemsWithApprovalAuthorityForUser(IN SiteID INT, IN UserID INT)
BEGIN
	SELECT DISTINCT s.ItemID, s.Lineage, i.Title, c.Name AS SectionName
	FROM ItemAuthority a JOIN ItemSite s ON s.ItemID = a.ItemID AND s.SiteID = SiteID JOIN Item i ON i.ItemID = s.ItemID JOIN Section c ON c.SectionID = s.SectionID
	WHERE a.Authority >= 3 AND (a.UserID = UserID OR a.GroupID IN (SELECT m.GroupID FROM GroupMember m WHERE m.UserID = UserID))
	ORDER BY s.Lineage;
END //

-- The items of a branch whose approval level is below the one they require.
CREATE PROCEDURE GetItemsThatNeedApproval(IN SiteID INT, IN ItemID INT, IN Lineage VARCHAR(255), IN UserAuthority INT)
BEGIN
	SELECT s.ItemID, i.Title, s.PostDate, CONCAT('Level ', s.RequiredApprovalLevel) AS ApprovalType,
		IF(s.ApprovalLevel = 0, 'Not approved', CONCAT('Approved to level ', s.ApprovalLevel)) AS Status, h.UserID, u.FirstName, u.LastName
	FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID
		LEFT JOIN ItemHistory h ON h.ItemHistoryID = (SELECT MAX(l.ItemHistoryID) FROM ItemHistory l WHERE l.ItemID = s.ItemID)
		LEFT JOIN Users u ON u.UserID = h.UserID
	WHERE s.SiteID = SiteID AND s.Deleted = 0 AND s.ApprovalLevel < s.RequiredApprovalLevel AND s.RequiredApprovalLevel <= UserAuthority
		AND (s.ItemID = ItemID OR CONCAT(s.Lineage, s.ItemID) LIKE CONCAT(Lineage, '%'))
	ORDER BY i.Title;
END //

DELIMITER ;
