<%@ Page Language="C#" Inherits="Webdisk.send" %>
<html>
<head><title>转发文件</title></head>
<body>
<form id="Form1" method="post" runat="server">
<table>
<tr><td>文件</td><td><asp:ListBox ID="ListBox1" runat="server" Rows="6" Width="300" /></td></tr>
<tr><td>标题</td><td><input type="text" id="title" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="title" ErrorMessage="请输入标题" Text="*" /></td></tr>
<tr><td>邮件地址</td><td><input type="text" id="mailurl" runat="server" /> (多个用,分隔)</td></tr>
<tr><td>网站用户</td><td><input type="text" id="To_User" runat="server" />
<asp:DropDownList ID="friend" runat="server" AutoPostBack="true" /></td></tr>
<tr><td>内容</td><td><textarea id="memo" runat="server" rows="6" cols="50"></textarea>
<asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="memo" ErrorMessage="请输入内容" Text="*" /></td></tr>
<tr><td>有效天数</td><td><asp:Label ID="maildowntime" runat="server" /></td></tr>
<tr><td>下载次数</td><td><asp:Label ID="maildowncount" runat="server" /></td></tr>
<tr><td></td><td><input type="submit" id="Button3" runat="server" value="发送" /></td></tr>
</table>
</form>
</body>
</html>
