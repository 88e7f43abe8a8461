<%@ Page Language="C#" Inherits="Webdisk.admin_team_add" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>分组</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3><asp:Label ID="add" runat="server" Text="添加" />分组</h3>
<input type="hidden" id="Hidden1" runat="server" />
<input type="hidden" id="Hidpath" runat="server" />
<table>
<tr><td>分组名称</td><td><asp:TextBox ID="Team" runat="server" />
<asp:RequiredFieldValidator ID="Requiredfieldvalidator1" runat="server" ControlToValidate="Team" ErrorMessage="必填" Display="Dynamic" /></td></tr>
<tr><td>说明</td><td><asp:TextBox ID="TeamMemo" runat="server" Columns="50" /></td></tr>
<tr><td>存储路径(服务器上的目录)</td><td><asp:TextBox ID="TeamPath" runat="server" Columns="50" />
<asp:RequiredFieldValidator ID="Requiredfieldvalidator3" runat="server" ControlToValidate="TeamPath" ErrorMessage="必填" Display="Dynamic" /></td></tr>
<tr><td>服务器地址(域名[:端口]，空为本机)</td><td><asp:TextBox ID="TeamURL" runat="server" Columns="50" /></td></tr>
<tr><td>隐藏</td><td><asp:CheckBox ID="TeamHide" runat="server" Text="注册时不可选" /></td></tr>
<asp:PlaceHolder ID="PlaceHolder1" runat="server" Visible="false">
<tr><td></td><td><asp:TextBox ID="spacesize" runat="server" /><asp:TextBox ID="uploadsize" runat="server" /><asp:DropDownList ID="TeamList" runat="server" /></td></tr>
</asp:PlaceHolder>
<tr><td></td><td><asp:Button ID="Submit1" runat="server" Text="添加" /> <a href="admin_team.aspx">返回</a></td></tr>
</table>
</form>
</body>
</html>
