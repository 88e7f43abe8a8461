<%@ Page Language="C#" Inherits="Webdisk.note" AutoEventWireup="false" %>
<html>
<head><title>备注</title></head>
<body>
<form id="Form1" method="post" runat="server">
<asp:Label ID="lblnote" runat="server" /> 的备注（最多255字）<br />
<textarea id="content" runat="server" rows="6" cols="50"></textarea><br />
<input type="submit" id="Submit1" runat="server" value="保存" />
<input type="button" value="关闭" onclick="window.close()" />
</form>
</body>
</html>
