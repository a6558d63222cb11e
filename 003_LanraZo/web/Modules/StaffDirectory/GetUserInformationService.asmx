<%@ WebService Language="C#" Class="LanraZo.WebServices.GetUserInformation.GetUserInformation" %>
