-- Seed data: one site whose root item has ItemID = SiteID, a few pages, and the users to
-- log in with (admin / admin, editor / editor).
USE LanraZo;

INSERT INTO Site (SiteID, Name) VALUES (1, 'Intranet');
INSERT INTO Section (SectionID, SiteID, Name, ShowInSearch) VALUES
	(1, 1, 'Home', 1), (2, 1, 'About Us', 1), (3, 1, 'Internal', 0);

INSERT INTO Item (ItemID, ItemTypeID, Title, Summary, Content) VALUES
	(1, 7, 'Welcome to the Intranet', 'The home page of the intranet.', '<p>News, events and the staff directory of the department.</p>'),
	(2, 2, 'About Us', 'Who we are.', '<p>The department serves the people of the state.</p>'),
	(3, 1, 'Staff Handbook', 'Rules for staff.', '<p>Working hours are 8:30 to 5:00.</p>'),
	(4, 1, 'Budget Planning', 'Restricted budget notes.', '<p>The budget draft for next year.</p>'),
	(5, 1, 'Old Policies', 'Policies no longer in force.', '<p>The policies of 1999.</p>');

INSERT INTO ItemSite (ItemID, SiteID, ParentID, SectionID, Lineage, Depth, SortOrder, ScopeTypeID, Inactive, Restricted) VALUES
	(1, 1, 0, 1, ',', 0, 0, 3, 0, 0),
	(2, 1, 1, 2, ',1,', 1, 1, 2, 0, 0),
	(3, 1, 2, 2, ',1,2,', 2, 1, 1, 0, 0),
	(4, 1, 2, 2, ',1,2,', 2, 2, 1, 0, 1),
	(5, 1, 2, 2, ',1,2,', 2, 3, 1, 1, 0);

INSERT INTO Users (UserID, UserName, Password, FirstName, LastName, Context, Email) VALUES
	(1, 'admin', 'admin', 'Ada', 'Admin', 'OU=Staff,O=LanraZo', 'admin@lanrazo.test'),
	(2, 'editor', 'editor', 'Eddie', 'Editor', 'OU=Staff,O=LanraZo', 'editor@lanrazo.test');

INSERT INTO LanraZoGroup (GroupID, Name, IsSingleMember) VALUES (1, 'LanraZo Administrators', 0);
INSERT INTO GroupMember (GroupID, UserID, IsGroupAdmin) VALUES (1, 1, 1);

INSERT INTO ItemAuthority (ItemID, UserID, GroupID, Authority) VALUES
	(1, NULL, 1, 5),
	(2, 2, NULL, 2);
