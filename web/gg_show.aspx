<%@ Page Language="C#" Inherits="Webdisk.gg_show" AutoEventWireup="false" %>
<html>
<head><title>公告</title></head>
<body>
<form id="Form1" method="post" runat="server">
<h3><asp:Label ID="title" runat="server" /></h3>
<div><asp:Label ID="content" runat="server" /></div>
</form>
</body>
</html>
