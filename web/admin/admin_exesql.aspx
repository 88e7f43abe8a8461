<%@ Page Language="C#" Inherits="Webdisk.admin_exesql" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>执行SQL</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>执行SQL</h3>
<div><asp:TextBox ID="sqlstr" runat="server" TextMode="MultiLine" Rows="6" Columns="80" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="sqlstr" ErrorMessage="请输入SQL语句" Display="Dynamic" /></div>
<div><asp:Button ID="Submit1" runat="server" Text="执行" /> （以 select 开头的语句显示查询结果）</div>
<div><asp:Label ID="info" runat="server" /></div>
<asp:DataGrid ID="DataGrid" runat="server" />
</form>
</body>
</html>
