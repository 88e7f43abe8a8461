<%@ Page Language="C#" Inherits="Webdisk.webfile" AutoEventWireup="false" %>
<html>
<head><link rel="stylesheet" type="text/css" href="<%= Webdisk.xml.GetStyle() %>" /><title><%= Title %></title></head>
<body>
<table width="100%">
<tr><td colspan="2"><b><%= Title %></b> <%= adv3 %></td></tr>
<tr>
<td width="200" valign="top"><iframe name="left" id="left" src="LeftTree.aspx" width="200" height="600" frameborder="0"></iframe></td>
<td valign="top"><iframe name="content" id="content" src="right.aspx" width="100%" height="600" frameborder="0"></iframe></td>
</tr>
<tr><td colspan="2"><%= bottom %></td></tr>
</table>
</body>
</html>
