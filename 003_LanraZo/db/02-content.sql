-- The stored procedures of the content controls: navigation, news, events, links.
USE LanraZo;

DELIMITER //

-- Is the item to be shown to a user who may or may not view inactive items?
CREATE FUNCTION IsVisible(Inactive BOOLEAN, ExpireDate DATETIME, ViewInactiveItems BOOLEAN) RETURNS BOOLEAN DETERMINISTIC
	RETURN ViewInactiveItems OR (NOT Inactive AND ExpireDate > NOW()) //

CREATE PROCEDURE GetBreadCrumb(IN SiteID INT, IN Lineage VARCHAR(255), IN ViewInactiveItems BOOLEAN)
BEGIN
	SELECT s.ItemID, i.Title, s.Inactive, s.Restricted
	FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID
	WHERE s.SiteID = SiteID AND FIND_IN_SET(s.ItemID, Lineage) AND s.Deleted = 0
		AND IsVisible(s.Inactive, s.ExpireDate, ViewInactiveItems)
	ORDER BY s.Depth;
END //

-- The menu of an item: its children, or when it has none, its siblings.
CREATE PROCEDURE GetMenu(IN SiteID INT, IN ViewInactiveItems BOOLEAN, IN ItemID INT, IN ParentID INT, OUT HasChildren BOOLEAN)
BEGIN
	SET HasChildren = EXISTS (SELECT 1 FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID
		WHERE s.SiteID = SiteID AND s.ParentID = ItemID AND s.Deleted = 0 AND i.ItemTypeID > 0
			AND IsVisible(s.Inactive, s.ExpireDate, ViewInactiveItems));
	SELECT s.ScopeTypeID, s.ItemID, i.Title, s.Inactive, s.Restricted
	FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID
	WHERE s.SiteID = SiteID AND s.ParentID = IF(HasChildren, ItemID, ParentID) AND s.Deleted = 0 AND i.ItemTypeID > 0
		AND IsVisible(s.Inactive, s.ExpireDate, ViewInactiveItems)
	ORDER BY s.SortOrder, i.Title;
END //

CREATE PROCEDURE GetBreadcrumbAndMenu(IN SiteID INT, IN Lineage VARCHAR(255), IN ViewInactiveItems BOOLEAN, IN ItemID INT, IN ParentID INT, OUT HasChildren BOOLEAN)
BEGIN
	CALL GetBreadCrumb(SiteID, Lineage, ViewInactiveItems);
	CALL GetMenu(SiteID, ViewInactiveItems, ItemID, ParentID, HasChildren);
END //

CREATE PROCEDURE GetChildMenus(IN SiteID INT, IN ChildMenusToGet VARCHAR(200), IN ChildMenuCount INT, IN ViewInactiveItems BOOLEAN)
BEGIN
	SELECT s.ParentID, s.ItemID, i.Title, s.Inactive, s.Restricted
	FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID
	WHERE s.SiteID = SiteID AND FIND_IN_SET(s.ParentID, ChildMenusToGet) AND s.Deleted = 0 AND i.ItemTypeID > 0
		AND IsVisible(s.Inactive, s.ExpireDate, ViewInactiveItems)
	ORDER BY s.ParentID, s.SortOrder, i.Title;
END //

CREATE PROCEDURE GetNews(IN SiteID INT, IN ItemID INT, IN ViewInactiveItems BOOLEAN)
BEGIN
	SELECT s.ItemID, i.Title, i.Summary, s.PostDate, s.Inactive, s.Restricted
	FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID
	WHERE s.SiteID = SiteID AND s.ParentID = ItemID AND i.ItemTypeID = 0 AND s.Deleted = 0
		AND IsVisible(s.Inactive, s.ExpireDate, ViewInactiveItems)
	ORDER BY s.PostDate DESC, s.ItemID DESC;
END //

-- A date to the minute, rounded as SQL Server's smalldatetime rounds it.
CREATE FUNCTION SmallDateTime(Value DATETIME) RETURNS DATETIME DETERMINISTIC
	RETURN DATE_FORMAT(Value + INTERVAL 30 SECOND, '%Y-%m-%d %H:%i:00') //

-- The news of an item (Scope 1; a news item's are its parent's), a section (2) or the site (3),
-- newest first; with GetPreviousNews the news before the given one, without it the news after it.
-- The post dates are compared and ordered to the minute, as the smalldatetime the control sends.
CREATE PROCEDURE GetSideBarNews(IN SiteID INT, IN ItemID INT, IN SectionID INT, IN Scope INT, IN LastPostDate DATETIME,
	IN LastApprovalTypeID INT, IN LastItemID INT, IN ViewInactiveItems BOOLEAN, IN GetPreviousNews BOOLEAN)
BEGIN
	SELECT IF(i.ItemTypeID = 0, s.ParentID, s.ItemID) INTO ItemID
	FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID WHERE s.ItemID = ItemID AND s.SiteID = SiteID;
	SELECT s.ItemID, i.Title, i.Summary, s.PostDate, s.ApprovalLevel AS ApprovalTypeID, s.Inactive, s.Restricted
	FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID
	WHERE s.SiteID = SiteID AND i.ItemTypeID = 0 AND s.Deleted = 0 AND s.ExpireDate > NOW()
		AND (Scope = 3 OR (Scope = 2 AND s.SectionID = SectionID) OR (Scope = 1 AND s.ParentID = ItemID))
		AND (GetPreviousNews IS NULL OR LastItemID IS NULL
			OR (GetPreviousNews AND (SmallDateTime(s.PostDate) < LastPostDate OR (SmallDateTime(s.PostDate) = LastPostDate AND s.ItemID < LastItemID)))
			OR (NOT GetPreviousNews AND (SmallDateTime(s.PostDate) > LastPostDate OR (SmallDateTime(s.PostDate) = LastPostDate AND s.ItemID > LastItemID))))
	ORDER BY SmallDateTime(s.PostDate) DESC, s.ItemID DESC;
END //

-- This week's news (up to the given date) of an item, a section or the site.
CREATE PROCEDURE GetWeeklyNews(IN SiteID INT, IN ItemID INT, IN SectionID INT, IN ScopeTypeID INT, IN CurrentDate DATETIME, IN ViewInactiveItems BOOLEAN)
BEGIN
	SELECT s.PostDate, s.ItemID, i.Title, i.Summary, s.Inactive, s.Restricted
	FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID
	WHERE s.SiteID = SiteID AND i.ItemTypeID = 0 AND s.Deleted = 0
		AND IsVisible(s.Inactive, s.ExpireDate, ViewInactiveItems)
		AND s.PostDate > CurrentDate - INTERVAL 6 DAY AND s.PostDate < CurrentDate + INTERVAL 1 DAY
		AND (ScopeTypeID = 3 OR (ScopeTypeID = 2 AND s.SectionID = SectionID) OR (ScopeTypeID = 1 AND s.ParentID = ItemID))
	ORDER BY s.PostDate DESC;
END //

-- The events of the week from the given date, of a section or the whole site.
CREATE PROCEDURE GetWeeklyEvents(IN SiteID INT, IN SectionID INT, IN ScopeTypeID INT, IN CurrentDate DATETIME, IN ViewInactiveItems BOOLEAN)
BEGIN
	SELECT s.ItemID, i.Title, i.Summary, s.Inactive, s.Restricted, i.EventStartDate AS StartDate, i.EventEndDate AS EndDate,
		COALESCE(i.EventLocation, '') AS Location, COALESCE(i.EventContactName, '') AS ContactName,
		COALESCE(i.EventContactPhone, '') AS ContactPhone, COALESCE(i.EventContactPhoneType, '') AS ContactPhoneType,
		COALESCE(i.EventContactEmail, '') AS ContactEmail, c.Name AS SectionName
	FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID JOIN Section c ON c.SectionID = s.SectionID
	WHERE s.SiteID = SiteID AND i.ItemTypeID = -1 AND s.Deleted = 0
		AND IsVisible(s.Inactive, s.ExpireDate, ViewInactiveItems)
		AND i.EventEndDate >= DATE(CurrentDate) AND i.EventStartDate < DATE(CurrentDate) + INTERVAL 7 DAY
		AND (ScopeTypeID = 3 OR s.SectionID = SectionID)
	ORDER BY i.EventStartDate;
END //

CREATE PROCEDURE GetSideBarEvents(IN ItemID INT, IN SiteID INT, IN SectionID INT, IN Scope INT, IN FirstOfMonth DATETIME, IN FirstOfNextMonth DATETIME)
BEGIN
	SELECT s.ItemID, i.Title, i.EventStartDate AS StartDate, i.EventEndDate AS EndDate, s.Inactive, s.Restricted
	FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID
	WHERE s.SiteID = SiteID AND i.ItemTypeID = -1 AND s.Deleted = 0 AND s.ExpireDate > NOW()
		AND i.EventEndDate >= FirstOfMonth AND i.EventStartDate < FirstOfNextMonth
		AND (Scope = 3 OR (Scope = 2 AND s.SectionID = SectionID) OR (Scope = 1 AND s.ParentID = ItemID))
	ORDER BY i.EventStartDate;
END //

CREATE PROCEDURE GetQuickLinks(IN SiteID INT, IN SectionID INT, IN ViewInactiveItems BOOLEAN)
BEGIN
	SELECT s.ItemID, i.Title, COALESCE(i.ExternalContentURL, CONCAT('page.aspx?item=', s.ItemID)) AS Url, s.Inactive, s.Restricted
	FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID
	WHERE s.SiteID = SiteID AND s.SectionID = SectionID AND i.ItemTypeID = -2 AND s.Deleted = 0
		AND IsVisible(s.Inactive, s.ExpireDate, ViewInactiveItems)
	ORDER BY s.SortOrder, i.Title;
END //

-- The featurettes of the item's section.
CREATE PROCEDURE GetFeaturettes(IN SiteID INT, IN ItemID INT, IN ViewInactiveItems BOOLEAN)
BEGIN
	SELECT s.ItemID, i.Title, i.Summary, i.Content, s.Inactive, s.Restricted
	FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID
	WHERE s.SiteID = SiteID AND s.SectionID = (SELECT p.SectionID FROM ItemSite p WHERE p.ItemID = ItemID AND p.SiteID = SiteID) AND i.ItemTypeID = -3 AND s.Deleted = 0
		AND IsVisible(s.Inactive, s.ExpireDate, ViewInactiveItems)
	ORDER BY s.SortOrder, i.Title;
END //

-- The child pages of an item, in their order or by post date (SortPostDate ASC or DESC).
CREATE PROCEDURE GetLinks(IN SiteID INT, IN ItemID INT, IN ViewInactiveItems BOOLEAN, IN SortPostDate VARCHAR(4))
BEGIN
	SELECT s.ItemID, i.Title, i.Summary, s.Inactive, s.Restricted, s.PostDate
	FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID
	WHERE s.SiteID = SiteID AND s.ParentID = ItemID AND i.ItemTypeID > 0 AND s.Deleted = 0
		AND IsVisible(s.Inactive, s.ExpireDate, ViewInactiveItems)
	ORDER BY IF(SortPostDate = 'ASC', s.PostDate, NULL), IF(SortPostDate = 'DESC', s.PostDate, NULL) DESC, s.SortOrder, i.Title;
END //

CREATE PROCEDURE GetExternalContent(IN ItemID INT)
BEGIN
	SELECT i.Content, i.ExternalContentType, i.ExternalContentURL AS Url FROM Item i WHERE i.ItemID = ItemID;
END //

-- The branch below an item, depth first.
CREATE PROCEDURE GetTableOfContents(IN ItemID INT, IN Lineage VARCHAR(255), IN ViewInactiveItems BOOLEAN)
BEGIN
	WITH RECURSIVE Branch AS (
		SELECT s.ItemID, s.SiteID, s.SortOrder, s.Depth, CAST(LPAD(s.SortOrder, 6, '0') AS CHAR(1000)) AS Path
		FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID
		WHERE s.ParentID = ItemID AND i.ItemTypeID > 0 AND s.Deleted = 0 AND IsVisible(s.Inactive, s.ExpireDate, ViewInactiveItems)
			AND s.SiteID = (SELECT p.SiteID FROM ItemSite p WHERE p.ItemID = ItemID LIMIT 1)
		UNION ALL
		SELECT s.ItemID, s.SiteID, s.SortOrder, s.Depth, CONCAT(b.Path, ',', LPAD(s.SortOrder, 6, '0'))
		FROM Branch b JOIN ItemSite s ON s.ParentID = b.ItemID AND s.SiteID = b.SiteID JOIN Item i ON i.ItemID = s.ItemID
		WHERE i.ItemTypeID > 0 AND s.Deleted = 0 AND IsVisible(s.Inactive, s.ExpireDate, ViewInactiveItems)
	)
	SELECT b.ItemID, i.Title, i.Summary, b.SortOrder AS `Order`, b.Depth
	FROM Branch b JOIN Item i ON i.ItemID = b.ItemID
	ORDER BY b.Path;
END //

DELIMITER ;
