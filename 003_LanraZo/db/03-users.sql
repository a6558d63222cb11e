-- The stored procedures of the User module: users, groups and item authorities.
USE LanraZo;

DELIMITER //

CREATE PROCEDURE UpdateUserContext(IN UserName VARCHAR(50), IN Context VARCHAR(255))
BEGIN
	UPDATE Users u SET u.Context = Context WHERE u.UserName = UserName AND u.Deleted = 0;
END //

CREATE PROCEDURE GetUserInformation(IN UserID INT, IN GetAuthoritiesAndGroupsForUser BOOLEAN, OUT UserName VARCHAR(50),
	OUT Context VARCHAR(255), OUT FirstName VARCHAR(50), OUT MiddleInitial VARCHAR(1), OUT LastName VARCHAR(50), OUT Phone VARCHAR(10),
	OUT PhoneExtension VARCHAR(20), OUT PhoneType VARCHAR(20), OUT Email VARCHAR(100), OUT Password VARCHAR(50))
BEGIN
	SELECT u.UserName, u.Context, u.FirstName, u.MiddleInitial, u.LastName, u.Phone, u.PhoneExtension, u.PhoneType, u.Email, u.Password
	INTO UserName, Context, FirstName, MiddleInitial, LastName, Phone, PhoneExtension, PhoneType, Email, Password
	FROM Users u WHERE u.UserID = UserID AND u.Deleted = 0;
	IF GetAuthoritiesAndGroupsForUser THEN
		SELECT a.ItemID, a.Authority FROM ItemAuthority a WHERE a.UserID = UserID;
		SELECT g.GroupID, g.Name FROM GroupMember m JOIN LanraZoGroup g ON g.GroupID = m.GroupID WHERE m.UserID = UserID;
	END IF;
END //

-- Whether the user name is free (a blank one where AllowBlankUserNames); when it is and UserID is
-- NULL, adds the user.  SaveUser and SaveStaff then save the user's fields.
CREATE PROCEDURE AddUserIfUserNameIsUnique(INOUT UserID INT, IN UserName VARCHAR(50), IN AllowBlankUserNames BOOLEAN, OUT IsUserNameUnique BOOLEAN)
BEGIN
	SET IsUserNameUnique = (UserName = '' AND AllowBlankUserNames) OR NOT EXISTS (SELECT 1 FROM Users u
		WHERE u.UserName = UserName AND u.Deleted = 0 AND u.UserID <> COALESCE(UserID, 0));
	IF IsUserNameUnique AND UserID IS NULL THEN
		INSERT INTO Users (UserName) VALUES (NULLIF(UserName, ''));
		SET UserID = LAST_INSERT_ID();
	END IF;
END //

-- Adds (UserID NULL) or changes a user; the Should... flags say which fields to save.
CREATE PROCEDURE SaveUser(INOUT UserID INT, IN AllowBlankUserNames BOOLEAN, IN UserName VARCHAR(50), IN Password VARCHAR(50),
	IN ShouldSavePassword BOOLEAN, IN FirstName VARCHAR(50), IN MiddleInitial VARCHAR(1), IN LastName VARCHAR(50), IN Context VARCHAR(255),
	IN ShouldSaveContext BOOLEAN, IN Phone VARCHAR(10), IN PhoneExtension VARCHAR(20), IN PhoneType VARCHAR(20), IN ShouldSavePhone BOOLEAN,
	IN Email VARCHAR(100), IN ShouldSaveEmail BOOLEAN, OUT IsUserNameUnique BOOLEAN)
BEGIN
	CALL AddUserIfUserNameIsUnique(UserID, UserName, AllowBlankUserNames, IsUserNameUnique);
	IF IsUserNameUnique THEN
		UPDATE Users u SET u.UserName = NULLIF(UserName, ''), u.FirstName = FirstName, u.MiddleInitial = MiddleInitial, u.LastName = LastName,
			u.Password = IF(ShouldSavePassword, Password, u.Password), u.Context = IF(ShouldSaveContext, Context, u.Context),
			u.Phone = IF(ShouldSavePhone, COALESCE(Phone, ''), u.Phone), u.PhoneExtension = IF(ShouldSavePhone, PhoneExtension, u.PhoneExtension),
			u.PhoneType = IF(ShouldSavePhone, PhoneType, u.PhoneType), u.Email = IF(ShouldSaveEmail, Email, u.Email)
		WHERE u.UserID = UserID;
	END IF;
END //

CREATE PROCEDURE DeleteUser(IN UserID INT, IN DeletedByUserID INT)
BEGIN
	UPDATE Users u SET u.Deleted = 1 WHERE u.UserID = UserID;
	DELETE FROM GroupMember WHERE GroupMember.UserID = UserID;
	DELETE FROM ItemAuthority WHERE ItemAuthority.UserID = UserID;
END //

CREATE PROCEDURE GetGroupInformation(IN GroupID INT, IN UserID INT, OUT GroupName VARCHAR(255), OUT OnlyOnePersonAllowedInGroup BOOLEAN, OUT IsGroupAdmin BOOLEAN)
BEGIN
	SET GroupName = '', OnlyOnePersonAllowedInGroup = 0; -- a new group
	SELECT g.Name, g.IsSingleMember INTO GroupName, OnlyOnePersonAllowedInGroup FROM LanraZoGroup g WHERE g.GroupID = GroupID;
	SET IsGroupAdmin = EXISTS (SELECT 1 FROM GroupMember m WHERE m.GroupID = GroupID AND m.UserID = UserID AND m.IsGroupAdmin);
	SELECT u.UserID, u.UserName, u.FirstName, u.LastName, m.IsGroupAdmin
	FROM GroupMember m JOIN Users u ON u.UserID = m.UserID WHERE m.GroupID = GroupID ORDER BY u.LastName, u.FirstName;
END //

-- Saves a group (GroupID 0 adds one) and its members from
-- <root><insert><user id admin/></insert><update>...</update><delete><user id/></delete></root>.
CREATE PROCEDURE SaveGroup(INOUT GroupID INT, IN Name VARCHAR(255), IN OnlyOnePersonAllowedInGroup BOOLEAN, IN GroupXML TEXT,
	IN NoncompatibleGroups TEXT, IN AdminOverGroups TEXT)
BEGIN
	DECLARE i INT DEFAULT 1;
	IF GroupID = 0 THEN
		SET GroupID = (SELECT COALESCE(MAX(g.GroupID), 0) + 1 FROM LanraZoGroup g);
		INSERT INTO LanraZoGroup (GroupID, Name, IsSingleMember) VALUES (GroupID, Name, OnlyOnePersonAllowedInGroup);
	ELSE
		UPDATE LanraZoGroup g SET g.Name = Name, g.IsSingleMember = OnlyOnePersonAllowedInGroup WHERE g.GroupID = GroupID;
	END IF;
	WHILE i <= ExtractValue(COALESCE(GroupXML, '<root/>'), 'count(/root/insert/user)') DO
		REPLACE INTO GroupMember (GroupID, UserID, IsGroupAdmin)
		VALUES (GroupID, ExtractValue(GroupXML, CONCAT('/root/insert/user[', i, ']/@id')), ExtractValue(GroupXML, CONCAT('/root/insert/user[', i, ']/@admin')));
		SET i = i + 1;
	END WHILE;
	SET i = 1;
	WHILE i <= ExtractValue(COALESCE(GroupXML, '<root/>'), 'count(/root/update/user)') DO
		UPDATE GroupMember m SET m.IsGroupAdmin = ExtractValue(GroupXML, CONCAT('/root/update/user[', i, ']/@admin'))
		WHERE m.GroupID = GroupID AND m.UserID = ExtractValue(GroupXML, CONCAT('/root/update/user[', i, ']/@id'));
		SET i = i + 1;
	END WHILE;
	SET i = 1;
	WHILE i <= ExtractValue(COALESCE(GroupXML, '<root/>'), 'count(/root/delete/user)') DO
		DELETE FROM GroupMember WHERE GroupMember.GroupID = GroupID AND GroupMember.UserID = ExtractValue(GroupXML, CONCAT('/root/delete/user[', i, ']/@id'));
		SET i = i + 1;
	END WHILE;
	SELECT g.GroupID, g.Name FROM LanraZoGroup g WHERE FALSE;
END //

-- The users' authorities over an item: those given on the item, then those given on its ancestors.
CREATE PROCEDURE GetUserItemAuthorities(IN ItemID INT, IN Lineage VARCHAR(255))
BEGIN
	SELECT u.UserID, u.UserName, u.FirstName, u.LastName, a.Authority AS AuthorityTypeID
	FROM ItemAuthority a JOIN Users u ON u.UserID = a.UserID WHERE a.ItemID = ItemID ORDER BY u.LastName, u.FirstName;
	SELECT u.UserID, u.UserName, u.FirstName, u.LastName, a.Authority AS AuthorityTypeID, i.ItemID, i.Title
	FROM ItemAuthority a JOIN Users u ON u.UserID = a.UserID JOIN Item i ON i.ItemID = a.ItemID
	WHERE FIND_IN_SET(a.ItemID, Lineage) ORDER BY u.LastName, u.FirstName;
END //

-- <root><user userid authority newauthority/></root>; a new authority of 0 removes it.
CREATE PROCEDURE SaveUserItemAuthorities(IN ItemID INT, IN ApprovingUserID INT, IN UserAuthorityXML TEXT)
BEGIN
	DECLARE i INT DEFAULT 1;
	DECLARE targetUserID INT;
	DECLARE authority INT;
	WHILE i <= ExtractValue(UserAuthorityXML, 'count(/root/user)') DO
		SET targetUserID = ExtractValue(UserAuthorityXML, CONCAT('/root/user[', i, ']/@userid'));
		SET authority = ExtractValue(UserAuthorityXML, CONCAT('/root/user[', i, ']/@newauthority'));
		DELETE FROM ItemAuthority WHERE ItemAuthority.ItemID = ItemID AND ItemAuthority.UserID = targetUserID;
		IF authority > 0 THEN
			INSERT INTO ItemAuthority (ItemID, UserID, Authority) VALUES (ItemID, targetUserID, authority);
		END IF;
		SET i = i + 1;
	END WHILE;
END //

-- Only an approving user with Approve authority (3) over the item or an ancestor, given to him or his groups, gives one.
CREATE PROCEDURE InsertUserItemAuthority(IN UserID INT, IN ItemID INT, IN Authority INT, IN ApprovingUserID INT)
BEGIN
	IF (SELECT MAX(a.Authority) FROM ItemSite s JOIN ItemAuthority a ON FIND_IN_SET(a.ItemID, CONCAT(s.Lineage, s.ItemID))
		WHERE s.ItemID = ItemID AND (a.UserID = ApprovingUserID OR a.GroupID IN (SELECT m.GroupID FROM GroupMember m WHERE m.UserID = ApprovingUserID))) >= 3 THEN
		DELETE FROM ItemAuthority WHERE ItemAuthority.ItemID = ItemID AND ItemAuthority.UserID = UserID;
		INSERT INTO ItemAuthority (ItemID, UserID, Authority) VALUES (ItemID, UserID, Authority);
	END IF;
END //

CREATE PROCEDURE GetSingleMemberGroupUserID(IN GroupID INT, OUT UserID INT)
BEGIN
	SELECT MIN(m.UserID) INTO UserID FROM GroupMember m WHERE m.GroupID = GroupID;
END //

DELIMITER ;
