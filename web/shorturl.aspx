<%@ Page Language="C#" Inherits="Webdisk.shorturl" %>
<html>
<head><title>短网址</title></head>
<body>
<form id="Form1" method="post" runat="server">
<input type="hidden" id="Hidden1" runat="server" />
<div><textarea rows="4" cols="60" readonly="readonly" onfocus="this.select()"><%= Server.HtmlEncode(Hidden1.Value) %></textarea></div>
</form>
</body>
</html>
