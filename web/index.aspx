<%@ Page Language="C#" Inherits="Webdisk.index" %>
<%@ Register TagPrefix="uc" TagName="login1" Src="login1.ascx" %>
<%@ Register TagPrefix="uc" TagName="template" Src="template/index.ascx" %>
<html>
<head><title><%= Title %></title></head>
<body>
<form id="Form1" method="post" runat="server">
<h1><%= Title %></h1>
<%= adv1 %>
<uc:template ID="template1" runat="server" />
<asp:Panel ID="Panel1" runat="server">
<uc:login1 ID="login1" runat="server" />
</asp:Panel>
<asp:Panel ID="Panel2" runat="server" Visible="false">
<table>
<tr><td><input type="text" id="username" runat="server" /></td></tr>
<tr><td><input type="password" id="Password" runat="server" /></td></tr>
<tr id="vcode" runat="server"><td><input type="text" id="ValidateCode" runat="server" /><asp:Image ID="Image1" runat="server" ImageUrl="ValidateCode.aspx" /></td></tr>
<tr><td><asp:CheckBox ID="save1" runat="server" /><asp:DropDownList ID="save" runat="server"><asp:ListItem Value="0" /><asp:ListItem Value="1" /><asp:ListItem Value="30" /><asp:ListItem Value="365" /></asp:DropDownList>
<asp:Button ID="Button" runat="server" /><asp:Button ID="Button1" runat="server" /><asp:Button ID="Button2" runat="server" /></td></tr>
</table>
</asp:Panel>
<asp:HyperLink ID="copyright" runat="server" />
<div><%= bottom %></div>
</form>
</body>
</html>
