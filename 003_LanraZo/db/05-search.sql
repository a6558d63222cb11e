-- The stored procedures of the search controls.  MariaDB's LIKE stands in for SQL Server's
-- full-text search: a CONTAINS expression is read as its phrase and its words.
USE LanraZo;

DELIMITER //

-- A T-SQL LIKE pattern ([...] classes, % and _) as a regular expression.
CREATE FUNCTION TSqlLikePattern(Pattern TEXT) RETURNS TEXT DETERMINISTIC
	RETURN CONCAT('^', REPLACE(REPLACE(REGEXP_REPLACE(Pattern, '([.()+?*^$|{}\\\\])', '\\\\\\1'), '%', '.*'), '_', '.'), '$') //

-- Does the text hold every word of Words (separated by spaces, "AND" left out)?
CREATE FUNCTION ContainsAllWords(Text MEDIUMTEXT, Words TEXT) RETURNS BOOLEAN DETERMINISTIC
BEGIN
	DECLARE rest TEXT DEFAULT TRIM(REGEXP_REPLACE(Words, '\\bAND\\b|\\s+', ' '));
	DECLARE word TEXT;
	WHILE rest <> '' DO
		SET word = SUBSTRING_INDEX(rest, ' ', 1);
		SET rest = TRIM(SUBSTRING(rest, LENGTH(word) + 1));
		IF word <> '' AND LOCATE(word, COALESCE(Text, '')) = 0 THEN RETURN FALSE; END IF;
	END WHILE;
	RETURN TRUE;
END //

CREATE PROCEDURE GetSectionsToShowInSearch(IN SiteID INT)
BEGIN
	SELECT c.SectionID, c.Name FROM Section c WHERE c.SiteID = SiteID AND c.ShowInSearch ORDER BY c.Name;
END //

-- Best matches have the phrase or all its words in the title; more matches in the title or the content.
CREATE PROCEDURE SearchItems(IN SiteID INT, IN ItemID INT, IN SearchInput VARCHAR(4000), IN GetBestMatches BOOLEAN, IN ViewInactiveItems BOOLEAN,
	IN SearchContent BOOLEAN, IN SearchNews BOOLEAN, IN SearchEvents BOOLEAN, IN SectionID INT, IN SearchCurrentBranch BOOLEAN,
	IN Lineage VARCHAR(255), IN StartDate DATETIME, IN EndDate DATETIME)
BEGIN
	DECLARE phrase VARCHAR(4000) DEFAULT REPLACE(REGEXP_SUBSTR(SearchInput, '"[^"]*"'), '"', '');
	DECLARE words VARCHAR(4000) DEFAULT REGEXP_REPLACE(SUBSTRING(SearchInput, LENGTH(phrase) + 3), 'FORMSOF\\(INFLECTIONAL,|\\bNEAR\\b|\\bAND\\b|\\bOR\\b|["*()]', ' ');
	SELECT s.ItemID, i.Title, i.Summary, i.ItemTypeID, s.PostDate, c.Name AS SectionName
	FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID JOIN Section c ON c.SectionID = s.SectionID
	WHERE s.SiteID = SiteID AND s.Deleted = 0 AND IsVisible(s.Inactive, s.ExpireDate, ViewInactiveItems)
		AND ((SearchContent AND i.ItemTypeID > 0) OR (SearchNews AND i.ItemTypeID = 0) OR (SearchEvents AND i.ItemTypeID = -1))
		AND IF(SectionID IS NULL, c.ShowInSearch, s.SectionID = SectionID)
		AND (NOT SearchCurrentBranch OR s.ItemID = ItemID OR s.Lineage LIKE CONCAT(Lineage, ItemID, ',%'))
		AND (StartDate IS NULL OR s.PostDate >= StartDate) AND (EndDate IS NULL OR s.PostDate < EndDate + INTERVAL 1 DAY)
		AND IF(GetBestMatches, LOCATE(phrase, i.Title) > 0 OR (TRIM(words) <> '' AND ContainsAllWords(i.Title, words)),
			LOCATE(phrase, CONCAT(i.Title, ' ', COALESCE(i.Content, ''))) > 0 OR (TRIM(words) <> '' AND ContainsAllWords(CONCAT(i.Title, ' ', COALESCE(i.Content, '')), words)))
	ORDER BY s.Depth, i.Title, s.PostDate DESC;
END //

-- The library items of a type under the item, with all the library keywords and all the content keywords.
CREATE PROCEDURE SearchLibrary(IN SiteID INT, IN ItemID INT, IN ViewInactiveItems BOOLEAN, IN Lineage VARCHAR(255), IN LibraryKeywords VARCHAR(200),
	IN ContentKeywords VARCHAR(100), IN ItemTypeID INT)
BEGIN
	SELECT s.ItemID, i.Title, i.Summary FROM ItemSite s JOIN Item i ON i.ItemID = s.ItemID
	WHERE s.SiteID = SiteID AND s.Deleted = 0 AND i.ItemTypeID = ItemTypeID AND IsVisible(s.Inactive, s.ExpireDate, ViewInactiveItems)
		AND s.Lineage LIKE CONCAT(Lineage, ItemID, ',%') AND ContainsAllWords(CONCAT(COALESCE(i.Keywords, ''), ' ', i.Title), LibraryKeywords)
		AND ContainsAllWords(CONCAT(i.Title, ' ', i.Summary, ' ', COALESCE(i.Content, '')), ContentKeywords)
	ORDER BY i.Title;
END //

DELIMITER ;
