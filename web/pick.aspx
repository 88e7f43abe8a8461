<%@ Page Language="C#" Inherits="Webdisk.pick" %>
<html>
<head><title>提取文件</title></head>
<body>
<form id="Form1" method="post" runat="server">
<table>
<tr><td>提取码</td><td><input type="text" id="code" runat="server" /> <input type="submit" id="Button1" runat="server" value="提取" /></td></tr>
<tr id="tdfile" runat="server" style="display:none"><td>文件</td><td><asp:Label ID="filelist" runat="server" /></td></tr>
</table>
</form>
</body>
</html>
