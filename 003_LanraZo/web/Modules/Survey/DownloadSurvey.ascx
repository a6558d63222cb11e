<%@ Control Language="C#" Inherits="LanraZo.Modules.Survey.DownloadSurvey" %>
