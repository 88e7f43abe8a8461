<%@ WebService Language="C#" Class="Webdisk.Service" %>
