<%@ Control Language="C#" Inherits="Webdisk.admin_check" %>
