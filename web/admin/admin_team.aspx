<%@ Page Language="C#" Inherits="Webdisk.admin_team" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>分组管理</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>分组管理</h3>
<div><a href="admin_team_add.aspx">添加分组</a></div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" DataKeyField="id">
<Columns>
<asp:BoundColumn DataField="Team" HeaderText="分组名称" />
<asp:BoundColumn DataField="TeamMemo" HeaderText="说明" />
<asp:BoundColumn DataField="TeamPath" HeaderText="存储路径" />
<asp:BoundColumn DataField="TeamURL" HeaderText="服务器地址" />
<asp:BoundColumn DataField="TeamHide" HeaderText="隐藏" />
<asp:HyperLinkColumn Text="修改" DataNavigateUrlField="id" DataNavigateUrlFormatString="admin_team_add.aspx?id={0}" />
<asp:ButtonColumn Text="删除" CommandName="Delete" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
