<%@ Page Language="C#" Inherits="Webdisk.admin_style_edit" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>修改风格</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>修改风格 <asp:Label ID="tname" runat="server" /></h3>
<table>
<tr><td>名称</td><td><asp:TextBox ID="title" runat="server" /></td></tr>
<tr><td>图片</td><td><asp:TextBox ID="pic" runat="server" Columns="40" /></td></tr>
<tr><td>样式文件</td><td><asp:TextBox ID="path" runat="server" Columns="40" /></td></tr>
<tr><td></td><td><asp:CheckBox ID="show" runat="server" Text="显示" /> <asp:CheckBox ID="mr" runat="server" Text="默认" /></td></tr>
<tr><td></td><td><asp:Button ID="Button1" runat="server" Text="保存设置" /> <a href="admin_style.aspx">返回</a></td></tr>
<tr><td>样式内容</td><td><textarea id="style" runat="server" rows="25" cols="90"></textarea></td></tr>
<tr><td></td><td><asp:Button ID="Button2" runat="server" Text="保存样式文件" /></td></tr>
</table>
</form>
</body>
</html>
