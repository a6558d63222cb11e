-- The survey database (AppSettings LanraZoSurveyConnectionString): each survey is a type of the
-- Survey module, with its questions and the responses people gave.
CREATE DATABASE IF NOT EXISTS LanraZoSurvey CHARACTER SET utf8mb4;
GRANT SELECT, EXECUTE ON LanraZoSurvey.* TO 'lanrazo_editor'@'%';
USE LanraZoSurvey;

CREATE TABLE Survey (SurveyID INT PRIMARY KEY, Name VARCHAR(100) NOT NULL, AdminGroupID INT NULL);
CREATE TABLE Question (
	QuestionID INT AUTO_INCREMENT PRIMARY KEY,
	SurveyID INT NOT NULL,
	QuestionName VARCHAR(100) NOT NULL,
	SortOrder INT NOT NULL DEFAULT 0,
	IsSummaryQuestion BOOLEAN NOT NULL DEFAULT 0,
	UNIQUE (SurveyID, QuestionName)
);
CREATE TABLE Response (ResponseID INT AUTO_INCREMENT PRIMARY KEY, SurveyID INT NOT NULL, UserID INT NULL, ResponseDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP);
CREATE TABLE Answer (ResponseID INT NOT NULL, QuestionID INT NOT NULL, AnswerText TEXT NOT NULL, PRIMARY KEY (ResponseID, QuestionID));

DELIMITER //

-- The answers come HTML-encoded in the response XML.
CREATE FUNCTION HtmlDecode(Text TEXT) RETURNS TEXT DETERMINISTIC
	RETURN REPLACE(REPLACE(REPLACE(REPLACE(REPLACE(Text, '&lt;', '<'), '&gt;', '>'), '&quot;', '"'), '&#39;', ''''), '&amp;', '&') //

-- Adds a response (ResponseID NULL) or replaces the answers of one: <root><answer question answer/></root>.
CREATE PROCEDURE SaveSurveyResponse(IN SurveyID INT, IN UserID INT, IN ResponseID INT, IN ResponseXML TEXT)
BEGIN
	DECLARE i INT DEFAULT 1;
	IF ResponseID IS NULL THEN
		INSERT INTO Response (SurveyID, UserID) VALUES (SurveyID, UserID);
		SET ResponseID = LAST_INSERT_ID();
	END IF;
	DELETE FROM Answer WHERE Answer.ResponseID = ResponseID;
	WHILE i <= ExtractValue(ResponseXML, 'count(/root/answer)') DO
		INSERT INTO Answer (ResponseID, QuestionID, AnswerText)
		SELECT ResponseID, q.QuestionID, HtmlDecode(ExtractValue(ResponseXML, CONCAT('/root/answer[', i, ']/@answer'))) FROM Question q
		WHERE q.SurveyID = SurveyID AND q.QuestionName = HtmlDecode(ExtractValue(ResponseXML, CONCAT('/root/answer[', i, ']/@question')));
		SET i = i + 1;
	END WHILE;
END //

CREATE PROCEDURE DeleteSurveyResponse(IN ResponseID INT, IN SurveyID INT)
BEGIN
	DELETE a FROM Answer a JOIN Response r ON r.ResponseID = a.ResponseID WHERE r.ResponseID = ResponseID AND r.SurveyID = SurveyID;
	DELETE FROM Response WHERE Response.ResponseID = ResponseID AND Response.SurveyID = SurveyID;
END //

CREATE PROCEDURE GetSurveyResponse(IN ResponseID INT, IN SurveyID INT)
BEGIN
	SELECT q.QuestionName, a.AnswerText FROM Answer a JOIN Question q ON q.QuestionID = a.QuestionID JOIN Response r ON r.ResponseID = a.ResponseID
	WHERE r.ResponseID = ResponseID AND r.SurveyID = SurveyID ORDER BY q.SortOrder;
END //

-- The questions, then each response's answers in the questions' order, one row for every question.
CREATE PROCEDURE GetSurveyData(IN SurveyID INT, IN ShowSummaryQuestionsOnly BOOLEAN, OUT SurveyName VARCHAR(100))
BEGIN
	SET SurveyName = (SELECT s.Name FROM Survey s WHERE s.SurveyID = SurveyID);
	SELECT q.QuestionName FROM Question q WHERE q.SurveyID = SurveyID AND (q.IsSummaryQuestion OR NOT ShowSummaryQuestionsOnly) ORDER BY q.SortOrder;
	SELECT r.ResponseID, COALESCE(a.AnswerText, '') AS AnswerText FROM Response r
		JOIN Question q ON q.SurveyID = r.SurveyID AND (q.IsSummaryQuestion OR NOT ShowSummaryQuestionsOnly)
		LEFT JOIN Answer a ON a.ResponseID = r.ResponseID AND a.QuestionID = q.QuestionID
	WHERE r.SurveyID = SurveyID ORDER BY r.ResponseID, q.SortOrder;
END //

-- The surveys whose administrators' group has the user.
CREATE PROCEDURE GetSurveysForAdmin(IN UserID INT)
BEGIN
	SELECT s.SurveyID, s.Name, (SELECT COUNT(*) FROM Response r WHERE r.SurveyID = s.SurveyID) AS ResponseCount FROM Survey s
	WHERE s.AdminGroupID IN (SELECT m.GroupID FROM LanraZo.GroupMember m WHERE m.UserID = UserID) ORDER BY s.Name;
END //

DELIMITER ;
