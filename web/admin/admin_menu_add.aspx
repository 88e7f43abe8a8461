<%@ Page Language="C#" Inherits="Webdisk.admin_menu_add" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>菜单</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3><asp:Label ID="add" runat="server" Text="添加菜单" /></h3>
<table>
<tr><td>上级菜单</td><td><asp:DropDownList ID="ParentNodeId" runat="server" /></td></tr>
<tr><td>名称</td><td><asp:TextBox ID="Text" runat="server" /><asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="Text" ErrorMessage="请输入名称">*</asp:RequiredFieldValidator></td></tr>
<tr><td>图标</td><td><asp:TextBox ID="ImageUrl" runat="server" Text="pics/folder2.gif" /></td></tr>
<tr><td>链接</td><td><asp:TextBox ID="Url" runat="server" Columns="40" /></td></tr>
<tr><td>打开位置</td><td><asp:RadioButtonList ID="Target" runat="server" RepeatDirection="Horizontal">
<asp:ListItem Value="main" Text="主窗口" Selected="True" />
<asp:ListItem Value="_blank" Text="新窗口" />
<asp:ListItem Value="_top" Text="整个页面" />
</asp:RadioButtonList></td></tr>
<tr><td>排序</td><td><asp:TextBox ID="OrderID" runat="server" Text="0" /><asp:RequiredFieldValidator ID="Requiredfieldvalidator2" runat="server" ControlToValidate="OrderID" ErrorMessage="请输入排序">*</asp:RequiredFieldValidator></td></tr>
<tr><td></td><td><asp:CheckBox ID="Show" runat="server" Text="显示" /> <asp:CheckBox ID="Expand" runat="server" Text="展开" /></td></tr>
<tr><td></td><td><asp:Button ID="Submit1" runat="server" Text="添加" /> <a href="admin_menu.aspx">返回</a></td></tr>
</table>
</form>
</body>
</html>
