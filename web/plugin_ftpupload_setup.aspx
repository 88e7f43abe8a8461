<%@ Page Language="C#" Inherits="Webdisk.plugin_ftpupload_setup" AutoEventWireup="true" %>
