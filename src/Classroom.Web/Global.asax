<%@ Application Codebehind="Global.asax.cs" Inherits="Classroom.MvcApplication" Language="C#" %>
