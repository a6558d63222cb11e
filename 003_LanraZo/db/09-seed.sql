-- Seed data: one site whose root item has ItemID = SiteID (and each section's ID is its
-- section page's ItemID), pages, news, events, and the users to log in with.
USE LanraZo;

INSERT INTO Site (SiteID, Name) VALUES (1, 'Intranet');
INSERT INTO Section (SectionID, SiteID, Name, ShowInSearch) VALUES
	(1, 1, 'Home', 1), (2, 1, 'About Us', 1), (7, 1, 'Events', 1), (8, 1, 'Newsroom', 1), (14, 1, 'Internal', 0);

INSERT INTO Item (ItemID, ItemTypeID, Title, Summary, Content) VALUES
	(1, 7, 'Welcome to the Intranet', 'The home page of the intranet.', '<p>News, events and the staff directory of the department.</p>'),
	(2, 2, 'About Us', 'Who we are.', '<p>The department serves the people of the state.</p>'),
	(3, 1, 'Staff Handbook', 'Rules for staff.', '<p>Working hours are 8:30 to 5:00.</p>'),
	(4, 1, 'Budget Planning', 'Restricted budget notes.', '<p>The budget draft for next year.</p>'),
	(5, 1, 'Old Policies', 'Policies no longer in force.', '<p>The policies of 1999.</p>'),
	(6, 8, 'News', 'All the news.', '<p>The news of the department.</p>'),
	(7, 4, 'Events', 'The calendar.', '<p>Meetings, trainings and celebrations.</p>'),
	(8, 3, 'Newsroom', 'Press releases.', '<p>Releases for the press.</p>'),
	(11, 1, 'Expired Notice', 'A notice that has expired.', '<p>The parking lot closes on Friday.</p>'),
	(12, 1, 'Our History', 'Since 1917.', '<p>The department was founded in 1917.</p>'),
	(13, 1, 'Leave Policy', 'Vacation and sick leave.', '<p>Staff earn ten days of leave a year.</p>'),
	(20, 0, 'New Director Named', 'A new director starts Monday.', '<p>The board named a new director.</p>'),
	(21, 0, 'Budget Approved', 'The budget passed.', '<p>The legislature approved the budget.</p>'),
	(22, 0, 'Office Moves', 'Two offices move.', '<p>Two field offices move next month.</p>'),
	(23, 0, 'Training Schedule', 'Spring trainings.', '<p>The spring training schedule is out.</p>'),
	(24, 0, 'Picnic Photos', 'Photos of the picnic.', '<p>See the photos of the staff picnic.</p>'),
	(25, 0, 'Draft Announcement', 'Not yet public.', '<p>An announcement that is not active.</p>'),
	(27, 0, 'Press Release: Grants', 'Grants awarded.', '<p>The department awarded ten grants.</p>'),
	(30, 1, 'Features', 'The features of the home page.', ''),
	(31, 1, 'New Building Opens', 'The new building opens.', '<p>The new building on Main Street opens today.</p>'),
	(32, 1, 'Last Month''s Feature', 'An old feature.', '<p>An old feature.</p>'),
	(50, -3, 'Accessible Forms', 'Our forms work with screen readers.', '<p>All forms now work with screen readers.</p>'),
	(60, -2, 'Staff Handbook Link', '', ''),
	(61, -2, 'Our History Link', '', '');

INSERT INTO Item (ItemID, ItemTypeID, Title, Summary, Content, EventStartDate, EventEndDate, EventLocation, EventContactName, EventContactPhone, EventContactPhoneType, EventContactEmail) VALUES
	(40, -1, 'Board Meeting', 'The monthly board meeting.', '<p>The board meets.</p>', CURDATE() + INTERVAL 10 HOUR, CURDATE() + INTERVAL 12 HOUR, 'Room 101', 'Ada Admin', '2175550100', 'Voice', 'admin@lanrazo.test'),
	(41, -1, 'Safety Training', 'Training for all staff.', '<p>Fire safety.</p>', CURDATE() + INTERVAL 2 DAY + INTERVAL 9 HOUR, CURDATE() + INTERVAL 2 DAY + INTERVAL 11 HOUR, 'Auditorium', '', '', '', ''),
	(42, -1, 'Annual Conference', 'The conference of next month.', '<p>The annual conference.</p>', CURDATE() + INTERVAL 20 DAY, CURDATE() + INTERVAL 21 DAY, 'Convention Center', '', '', '', '');

INSERT INTO Item (ItemID, ItemTypeID, Title, Summary, Content, ExternalContentURL, ExternalContentType) VALUES
	(9, 9, 'Benefits Portal', 'Benefits information.', '<p>Benefits are explained on the portal.</p>', 'page.aspx?item=3', 'Embed'),
	(10, 9, 'Handbook Shortcut', 'Goes to the handbook.', '', 'page.aspx?item=3', 'Redirect');
UPDATE Item SET ExternalContentURL = 'page.aspx?item=3' WHERE ItemID = 60;
UPDATE Item SET ExternalContentURL = 'page.aspx?item=12' WHERE ItemID = 61;

INSERT INTO ItemSite (ItemID, SiteID, ParentID, SectionID, Lineage, Depth, SortOrder, ScopeTypeID, Inactive, Restricted) VALUES
	(1, 1, 0, 1, ',', 0, 0, 3, 0, 0),
	(2, 1, 1, 2, ',1,', 1, 1, 2, 0, 0),
	(3, 1, 2, 2, ',1,2,', 2, 1, 1, 0, 0),
	(4, 1, 2, 2, ',1,2,', 2, 2, 1, 0, 1),
	(5, 1, 2, 2, ',1,2,', 2, 3, 1, 1, 0),
	(6, 1, 1, 1, ',1,', 1, 2, 1, 0, 0),
	(7, 1, 1, 7, ',1,', 1, 3, 2, 0, 0),
	(8, 1, 1, 8, ',1,', 1, 4, 2, 0, 0),
	(9, 1, 1, 1, ',1,', 1, 5, 1, 0, 0),
	(10, 1, 1, 1, ',1,', 1, 6, 1, 0, 0),
	(12, 1, 2, 2, ',1,2,', 2, 4, 1, 0, 0),
	(13, 1, 3, 2, ',1,2,3,', 3, 1, 1, 0, 0),
	(30, 1, 1, 1, ',1,', 1, 9, 1, 0, 0),
	(31, 1, 30, 1, ',1,30,', 2, 1, 1, 0, 0),
	(32, 1, 30, 1, ',1,30,', 2, 2, 1, 0, 0),
	(40, 1, 7, 7, ',1,7,', 2, 1, 1, 0, 0),
	(41, 1, 7, 7, ',1,7,', 2, 2, 1, 0, 0),
	(42, 1, 7, 7, ',1,7,', 2, 3, 1, 0, 0),
	(50, 1, 2, 2, ',1,2,', 2, 5, 1, 0, 0),
	(60, 1, 1, 1, ',1,', 1, 10, 1, 0, 0),
	(61, 1, 1, 1, ',1,', 1, 11, 1, 0, 0);

INSERT INTO ItemSite (ItemID, SiteID, ParentID, SectionID, Lineage, Depth, SortOrder, PostDate, ExpireDate, Inactive) VALUES
	(11, 1, 2, 2, ',1,2,', 2, 6, NOW() - INTERVAL 30 DAY, NOW() - INTERVAL 1 DAY, 0),
	(20, 1, 6, 1, ',1,6,', 2, 0, NOW() - INTERVAL 10 MINUTE, '9999-12-31', 0),
	(21, 1, 6, 1, ',1,6,', 2, 0, NOW() - INTERVAL 1 DAY, '9999-12-31', 0),
	(22, 1, 6, 1, ',1,6,', 2, 0, NOW() - INTERVAL 2 DAY, '9999-12-31', 0),
	(23, 1, 6, 1, ',1,6,', 2, 0, NOW() - INTERVAL 8 DAY, '9999-12-31', 0),
	(24, 1, 6, 1, ',1,6,', 2, 0, NOW() - INTERVAL 9 DAY, '9999-12-31', 0),
	(25, 1, 6, 1, ',1,6,', 2, 0, NOW() - INTERVAL 3 DAY, '9999-12-31', 1),
	(27, 1, 8, 8, ',1,8,', 2, 0, NOW() - INTERVAL 1 DAY, '9999-12-31', 0);
UPDATE ItemSite SET PostDate = NOW() - INTERVAL 10 DAY WHERE ItemID = 32;

INSERT INTO Users (UserID, UserName, Password, FirstName, LastName, Context, Email) VALUES
	(1, 'admin', 'admin', 'Ada', 'Admin', 'OU=Staff,O=LanraZo', 'admin@lanrazo.test'),
	(2, 'editor', 'editor', 'Eddie', 'Editor', 'OU=Staff,O=LanraZo', 'editor@lanrazo.test'),
	(3, 'lena', '', 'Lena', 'Directory', 'OU=Former,O=LanraZo', 'lena@lanrazo.test'),
	(4, 'grace', 'grace', 'Grace', 'Groupadmin', 'OU=Staff,O=LanraZo', 'grace@lanrazo.test');

INSERT INTO LanraZoGroup (GroupID, Name, IsSingleMember) VALUES
	(1, 'LanraZo Administrators', 0), (2, 'User Maintenance', 0), (3, 'Web Team', 0);
INSERT INTO GroupMember (GroupID, UserID, IsGroupAdmin) VALUES (1, 1, 1), (2, 1, 1), (3, 4, 1), (3, 2, 0);

INSERT INTO ItemAuthority (ItemID, UserID, GroupID, Authority) VALUES
	(1, NULL, 1, 5),
	(2, 2, NULL, 2);

-- The editor and the tools: versions, a deleted, an orphaned and an unapproved page, a lock,
-- a draft, and a second site.
INSERT INTO Site (SiteID, Name) VALUES (100, 'Extranet');
INSERT INTO Section (SectionID, SiteID, Name, ShowInSearch) VALUES (100, 100, 'Partners', 1);
INSERT INTO Item (ItemID, ItemTypeID, Title, Summary, Content) VALUES
	(15, 1, 'Retired Page', 'A page that was deleted.', '<p>Gone.</p>'),
	(16, 1, 'Lost Page', 'A page whose parent is gone.', '<p>Where is my parent?</p>'),
	(17, 1, 'Pending Policy', 'A policy waiting for approval.', '<p>A new dress code.</p>'),
	(100, 7, 'Partner Home', 'The extranet.', '<p>Welcome, partners.</p>'),
	(101, 1, 'Partner Guide', 'How to work with us.', '<p>The guide for partners.</p>'),
	(102, 1, 'Partner FAQ', 'Questions of partners.', '<p>Frequently asked questions.</p>');
INSERT INTO ItemSite (ItemID, SiteID, ParentID, SectionID, Lineage, Depth, SortOrder, Deleted, ApprovalLevel, RequiredApprovalLevel) VALUES
	(15, 1, 2, 2, ',1,2,', 2, 7, 1, 0, 0),
	(16, 1, 99, 2, ',1,99,', 2, 1, 0, 0, 0),
	(17, 1, 2, 2, ',1,2,', 2, 8, 0, 0, 1),
	(100, 100, 0, 100, ',', 0, 0, 0, 0, 0),
	(101, 100, 100, 100, ',100,', 1, 1, 0, 0, 0),
	(102, 100, 101, 100, ',100,101,', 2, 1, 0, 0, 0);
INSERT INTO ItemHistory (ItemID, Title, Summary, Content, UserID, SaveDate) VALUES
	(3, 'Staff Handbook', 'Rules for staff.', '<p>Working hours are 8:00 to 4:30.</p>', 1, NOW() - INTERVAL 20 DAY),
	(3, 'Staff Handbook', 'Rules for staff.', '<p>Working hours are 8:15 to 4:45.</p>', 2, NOW() - INTERVAL 10 DAY),
	(15, 'Retired Page', 'A page that was deleted.', '<p>The retired content.</p>', 2, NOW() - INTERVAL 5 DAY),
	(17, 'Pending Policy', 'A policy waiting for approval.', '<p>A new dress code.</p>', 2, NOW() - INTERVAL 1 DAY);
INSERT INTO ItemLock (ItemID, UserID, ExpirationDate) VALUES (12, 4, NOW() + INTERVAL 1 DAY);
INSERT INTO ItemDraft (ItemID, ItemTypeID, Title, Summary, Keywords, Content, DraftApprovalTypeID, UserID, CreatedDate) VALUES
	(13, 1, 'Leave Policy (draft)', 'Vacation and sick leave.', '', '<p>Staff earn twelve days of leave a year.</p>', 1, 2, NOW());
INSERT INTO ItemAuthority (ItemID, UserID, GroupID, Authority) VALUES (100, NULL, 1, 5);

-- Search: a section that doesn't show in search, and the grant library.
INSERT INTO Item (ItemID, ItemTypeID, Title, Summary, Content, Keywords) VALUES
	(14, 2, 'Internal', 'Pages for the staff only.', '<p>Internal pages.</p>', ''),
	(19, 1, 'Internal Budget Memo', 'A memo about the budget.', '<p>The budget memo for managers.</p>', ''),
	(18, 1, 'Grant Library', 'The grants we offer.', '<p>Search the grants below.</p>', ''),
	(51, 50, 'Rural Health Grant', 'Grants for rural clinics.', '<p>Clinics in rural counties may apply.</p>', 'Health Rural'),
	(52, 50, 'School Reading Grant', 'Grants for reading programs.', '<p>Schools with reading programs may apply.</p>', 'Education Urban');
INSERT INTO ItemSite (ItemID, SiteID, ParentID, SectionID, Lineage, Depth, SortOrder) VALUES
	(14, 1, 1, 14, ',1,', 1, 12),
	(19, 1, 14, 14, ',1,14,', 2, 1),
	(18, 1, 1, 1, ',1,', 1, 13),
	(51, 1, 18, 1, ',1,18,', 2, 1),
	(52, 1, 18, 1, ',1,18,', 2, 2);

-- The staff directory: divisions, job titles, locations with codes, org units, people and phones.
INSERT INTO Division (DivisionID, Name, DefaultStaffDirectoryAuthorityID) VALUES (10, 'Field Services', 1), (20, 'Administration', 2);
INSERT INTO JobTitle (JobTitleID, Name, DivisionID) VALUES (1, 'Case Manager', 10), (2, 'Director', 20), (3, 'Clerk', 10);
INSERT INTO Location (LocationID, Name, StreetAddress, SuiteNumber, City, ZipCode, Phone, County, Region, DivisionID) VALUES
	(1, 'Springfield Office', '100 Main Street', '2A', 'Springfield', '62701', '2175550100', 'Sangamon', 1, 10),
	(2, 'Chicago Office', '200 Lake Street', '', 'Chicago', '60601', '3125550200', 'Cook', 2, 20);
INSERT INTO LocationCode (Code, LocationID, Description, UserID) VALUES
	('123-AB-456-CD-E', 1, 'Springfield front office', 2), ('789-CH-012-LK-S', 2, 'Chicago warehouse', 1);
INSERT INTO OrgUnit (OrgUnitID, Name, ParentID, SupervisorID, DivisionID) VALUES (1, 'Intake', NULL, 2, 10), (2, 'Records', 1, NULL, 10), (3, 'Budget Office', NULL, 1, 20);
UPDATE Users SET DivisionID = 20, AuthorityID = 5 WHERE UserID = 1;
UPDATE Users SET DivisionID = 10, AuthorityID = 4 WHERE UserID = 2;
UPDATE Users SET DivisionID = 10, AuthorityID = 1 WHERE UserID = 4;
INSERT INTO Users (UserID, UserName, Password, FirstName, LastName, DivisionID, AuthorityID, Comments) VALUES
	(5, NULL, '', 'Sam', 'Staffer', 10, 1, 'Works the front desk.'),
	(6, 'pat', 'pat', 'Pat', 'Phoneless', 20, 1, '');
INSERT INTO UserJobTitle (UserID, JobTitleID) VALUES (1, 2), (2, 1), (5, 3);
INSERT INTO UserLocation (UserID, LocationID) VALUES (1, 2), (2, 1), (5, 1), (6, 2);
INSERT INTO UserOrgUnit (UserID, OrgUnitID) VALUES (2, 1), (5, 2), (1, 3);
INSERT INTO PhoneNumber (UserID, Phone, Extension, PhoneType, PrivateNumber, `Rank`) VALUES
	(1, '3125550201', '', 'Voice', 0, 1), (2, '2175550111', '12', 'Voice', 0, 1), (2, '2175550999', '', 'Cell', 1, 2), (5, '2175550112', '', 'Voice', 0, 1);

-- Equipment: categories, four pieces with their first locations, and a loan past its due date.
USE TORVILIOEquipment;
INSERT INTO Category VALUES ('MIS', 'Computer'), ('MIS', 'Printer'), ('BS', 'Furniture');
INSERT INTO SubCategory VALUES ('MIS', 'Computer', 'Desktop'), ('MIS', 'Computer', 'Laptop'), ('BS', 'Furniture', 'Desk');
INSERT INTO Equipment (EquipmentID, EquipmentType, CategoryType, SubCategoryType, TagNumber, SerialNumber, Manufacturer, Model, BOANumber, ConditionType) VALUES
	(1, 'MIS', 'Computer', 'Desktop', 'a10001', 'sn-d1', 'Dell', 'OptiPlex 760', 'boa-1', 'Good'),
	(2, 'MIS', 'Printer', '', 'a10002', 'sn-p2', 'HP', 'LaserJet 4250', 'boa-2', 'Fair'),
	(3, 'BS', 'Furniture', 'Desk', 'b20001', 'sn-k3', 'Steelcase', 'Series 9000', '', 'Good'),
	(4, 'MIS', 'Computer', 'Laptop', 'a10004', 'sn-l4', 'Lenovo', 'ThinkPad T400', 'boa-4', 'Good');
INSERT INTO EquipmentTransaction (TransactionID, TransactionType, TransactionUserID, TransactionDate, AssigneeLocationCode, AssigneeLocationName,
	AssigneeLocationStreetAddress, AssigneeLocationCity, DueDate) VALUES
	(1, 'Add', 1, NOW() - INTERVAL 60 DAY, '123-AB-456-CD-E', 'Springfield Office', '100 Main Street', 'Springfield', NULL),
	(2, 'Add', 1, NOW() - INTERVAL 60 DAY, '789-CH-012-LK-S', 'Chicago Office', '200 Lake Street', 'Chicago', NULL),
	(3, 'Loan', 1, NOW() - INTERVAL 20 DAY, '123-AB-456-CD-E', 'Springfield Office', '100 Main Street', 'Springfield', CURDATE() - INTERVAL 1 DAY);
INSERT INTO TransactionItem (TransactionID, EquipmentID, AssigneeUserID, AssigneeUserName, AssigneeName, RoomNumber) VALUES
	(1, 1, 2, 'editor', 'Eddie Editor', '101'), (1, 2, NULL, '', '', '101'), (2, 3, 1, 'admin', 'Ada Admin', '5'), (3, 4, 4, 'grace', 'Grace Groupadmin', NULL);
USE LanraZo;

-- DRS MIS requests: a clerk, the module's groups (the contacts' groups have one member each),
-- requests in several states, system requests and cost centres.
INSERT INTO Users (UserID, UserName, Password, FirstName, LastName, DivisionID, AuthorityID) VALUES (7, 'clara', 'clara', 'Clara', 'Clerk', 20, 1);
INSERT INTO LanraZoGroup (GroupID, Name, IsSingleMember) VALUES
	(10, 'MIS Request Users', 0), (11, 'MIS Request School Users', 0), (12, 'MIS Request Contact', 1), (13, 'MIS Request School Contact', 1),
	(14, 'MIS Request Administrators', 0), (15, 'MIS Request School Administrators', 0), (16, 'MIS Request Clerical', 0),
	(17, 'MIS System Request Administrators', 0), (18, 'MIS System Request Contact', 1);
INSERT INTO GroupMember (GroupID, UserID, IsGroupAdmin) VALUES
	(10, 6, 0), (11, 3, 0), (12, 2, 0), (13, 4, 0), (14, 1, 0), (15, 4, 0), (16, 7, 0), (17, 1, 0), (18, 2, 0);
USE TORVILIOEquipment;
INSERT INTO MISRequest (RequestID, EntryDate, SubmitDate, ApprovalDate, DirectorApproval, DirectorApprovalDate, MISConfirmationDate, MISCompletionDate,
	RequesterID, RequesterUserName, RequesterName, RequesterDivisionID, RequesterDivision, ContactID, ContactUserName, ContactName,
	RecipientID, RecipientUserName, RecipientName, RecipientBureau, RecipientDivision, RecipientSection, RecipientAddress, RecipientCity, RecipientZipCode, RecipientPhone,
	LocationCode, EstimatedCost, CARSAppropriationCode, StateFiscalYear, GrantFiscalYear, FundingSource, CostCenterCode, RequestDescription, Justification) VALUES
	(1, NOW() - INTERVAL 3 DAY, NULL, NULL, '', NULL, NULL, NULL, 6, 'pat', 'Pat Phoneless', 20, 'Administration', 2, 'editor', 'Eddie Editor',
		6, 'pat', 'Pat Phoneless', 'BFS', 'Administration', 'Budget Office', '200 Lake Street', 'Chicago', '60601', '3125550200',
		'789-CH-012-LK-S', 45, '', '2027', '2027', 'State', '12345', 'A headset for the phone at the front desk', 'The old one broke.'),
	(2, NOW() - INTERVAL 10 DAY, NOW() - INTERVAL 9 DAY, NULL, '', NULL, NULL, NULL, 6, 'pat', 'Pat Phoneless', 20, 'Administration', 2, 'editor', 'Eddie Editor',
		2, 'editor', 'Eddie Editor', 'HSP', 'Field Services', 'Intake', '100 Main Street', 'Springfield', '62701', '2175550111',
		'123-AB-456-CD-E', 1200, '500011500', '2027', '2027', 'Federal', '23456', 'A laptop and its software for the new caseworker in intake', 'Needed for field visits.'),
	(3, NOW() - INTERVAL 30 DAY, NOW() - INTERVAL 28 DAY, NOW() - INTERVAL 27 DAY, '', NULL, NULL, NULL, 6, 'pat', 'Pat Phoneless', 20, 'Administration', 2, 'editor', 'Eddie Editor',
		6, 'pat', 'Pat Phoneless', 'BBS', 'Administration', '', '200 Lake Street', 'Chicago', '60601', '', '', NULL, '', '2027', '2027', '', '', 'Voice mail box', ''),
	(4, NOW() - INTERVAL 90 DAY, NOW() - INTERVAL 88 DAY, NOW() - INTERVAL 87 DAY, 'Approved', NOW() - INTERVAL 80 DAY, NOW() - INTERVAL 70 DAY, NOW() - INTERVAL 60 DAY,
		3, 'lena', 'Lena Directory', 10, 'Field Services', 4, 'grace', 'Grace Groupadmin',
		3, 'lena', 'Lena Directory', 'ISD', 'Field Services', '', '', 'Jacksonville', '', '', '', 300, '', '2026', '2026', '', '34567', 'Internet access for the school lab', '');
INSERT INTO MISRequestType (RequestID, RequestType) VALUES (1, 'Phone Set'), (2, 'Hardware'), (2, 'Software'), (3, 'Voice Mail'), (4, 'Internet');
INSERT INTO MISRequestItem (RequestID, RequestItemName, EquipmentType, CategoryType, SubCategoryType, Quantity) VALUES
	(1, 'Headset', NULL, NULL, NULL, 1), (2, NULL, 'MIS', 'Computer', 'Laptop', 1), (2, 'Case management software', NULL, NULL, NULL, 1), (4, 'Router', NULL, NULL, NULL, 2);
INSERT INTO SystemRequest (SystemRequestID, EntryDate, SubmitDate, ApprovedDate, MISCompletionDate, Priority, RequesterID, ContactID, RequestTitle,
	RequestDescription, Justification, SystemRequestType, RequestedCompletionDate) VALUES
	(1, NOW() - INTERVAL 2 DAY, NULL, NULL, NULL, '', 6, 2, 'Caseload report by office', 'A monthly count of open cases by office.', 'For the budget.', 'One-time Request', NULL),
	(2, NOW() - INTERVAL 12 DAY, NOW() - INTERVAL 11 DAY, NULL, NULL, 'High', 6, 2, 'Nightly caseload extract', 'Extract the caseload every night.', 'Replaces a manual job.',
		'Regularly Scheduled Production', CURDATE() + INTERVAL 30 DAY),
	(3, NOW() - INTERVAL 60 DAY, NOW() - INTERVAL 59 DAY, NOW() - INTERVAL 55 DAY, NOW() - INTERVAL 40 DAY, 'Low', 4, 2, 'Fix the intake screen', 'The intake screen loses the date.', '',
		'Problem Resolution', NULL);
INSERT INTO CostCenter (Bureau, Office, CostCenterCode) VALUES ('BFS', 'Budget Office', '12345'), ('HSP', 'Field Services', '23456'), ('ISD', 'Main Campus', '34567');
USE LanraZo;

-- Surveys: the staff survey (type 10 of the Survey module), its administrators, its confirmation
-- and cancellation pages, and two responses.
INSERT INTO Item (ItemID, ItemTypeID, Title, Summary, Content) VALUES
	(70, 1, 'Thank You', 'Your survey was received.', '<p>Thank you for answering the survey.</p>'),
	(71, 1, 'Survey Cancelled', 'Your survey was not sent.', '<p>The survey was cancelled; nothing was saved.</p>');
INSERT INTO ItemSite (ItemID, SiteID, ParentID, SectionID, Lineage, Depth, SortOrder, ScopeTypeID, Inactive, Restricted) VALUES
	(70, 1, 1, 1, ',1,', 1, 11, 1, 0, 0), (71, 1, 1, 1, ',1,', 1, 12, 1, 0, 0);
INSERT INTO LanraZoGroup (GroupID, Name, IsSingleMember) VALUES (20, 'Survey Administrators', 0);
INSERT INTO GroupMember (GroupID, UserID, IsGroupAdmin) VALUES (20, 4, 1);
USE LanraZoSurvey;
INSERT INTO Survey (SurveyID, Name, AdminGroupID) VALUES (10, 'Staff Survey', 20);
INSERT INTO Question (QuestionID, SurveyID, QuestionName, SortOrder, IsSummaryQuestion) VALUES
	(1, 10, 'Office', 1, 1), (2, 10, 'Satisfaction', 2, 1), (3, 10, 'Suggestions', 3, 0);
INSERT INTO Response (ResponseID, SurveyID, UserID, ResponseDate) VALUES (1, 10, 2, NOW() - INTERVAL 5 DAY), (2, 10, NULL, NOW() - INTERVAL 1 DAY);
INSERT INTO Answer (ResponseID, QuestionID, AnswerText) VALUES
	(1, 1, 'Springfield Office'), (1, 2, 'Satisfied'), (1, 3, 'More news, please.'), (2, 1, 'Chicago Office'), (2, 2, 'Very satisfied');
USE LanraZo;
