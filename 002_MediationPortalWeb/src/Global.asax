<%@ Application Codebehind="Global.asax.cs" Inherits="MediationPortal.Web.MvcApplication" Language="C#" %>
