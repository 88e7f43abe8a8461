<%@ WebService Language="C#" Class="Webdisk.ServiceOut" %>
