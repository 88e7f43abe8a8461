<%@ Page Language="C#" Inherits="Webdisk.admin_template_edit" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>编辑模板</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>编辑模板：<asp:Label ID="tname" runat="server" /></h3>
<div><textarea id="template" runat="server" rows="30" cols="100"></textarea></div>
<div><asp:Button ID="Button2" runat="server" Text="保存" /> <a href="admin_template.aspx">返回</a></div>
<div style="display:none"><textarea id="adv" runat="server" visible="false"></textarea><asp:Button ID="Button1" runat="server" Visible="false" /></div>
</form>
</body>
</html>
