<%@ Application Codebehind="Global.asax.cs" Inherits="Dalmelix.MvcApplication" Language="C#" %>
