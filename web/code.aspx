<%@ Page Language="C#" Inherits="Webdisk.code" %>
<html>
<head><title>提取码</title></head>
<body>
<form id="Form1" method="post" runat="server">
<table>
<tr><td>文件</td><td><asp:ListBox ID="ListBox1" runat="server" Rows="6" Width="300" /></td></tr>
<tr><td>提取码</td><td><input type="text" id="pickcode" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="pickcode" ErrorMessage="请输入提取码" Text="*" /></td></tr>
<tr><td>有效天数</td><td><asp:Label ID="pickday" runat="server" /></td></tr>
<tr><td>下载次数</td><td><asp:Label ID="pickcount" runat="server" /></td></tr>
<tr><td></td><td><input type="submit" id="Submit2" runat="server" value="确定" />
<input type="button" id="Submit3" runat="server" visible="false" /><asp:Button ID="Button3" runat="server" Visible="false" /></td></tr>
</table>
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
</form>
</body>
</html>
