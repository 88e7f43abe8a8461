<%@ Application Inherits="Webdisk.Global" Language="C#" %>
