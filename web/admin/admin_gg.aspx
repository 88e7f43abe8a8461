<%@ Page Language="C#" Inherits="Webdisk.admin_gg" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>公告管理</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>公告管理</h3>
<div><a href="admin_gg_add.aspx">添加公告</a></div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" Width="100%">
<Columns>
<asp:BoundColumn DataField="id" HeaderText="编号" />
<asp:TemplateColumn HeaderText="标题"><ItemTemplate><a href='admin_gg_add.aspx?id=<%# DataBinder.Eval(Container.DataItem,"id") %>'><%# Server.HtmlEncode(Convert.ToString(DataBinder.Eval(Container.DataItem,"title"))) %></a></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="level" HeaderText="级别" />
<asp:BoundColumn DataField="team" HeaderText="用户组" />
<asp:BoundColumn DataField="guest" HeaderText="游客" />
<asp:BoundColumn DataField="adduser" HeaderText="发布人" />
<asp:BoundColumn DataField="datetime" HeaderText="时间" />
<asp:ButtonColumn CommandName="Delete" Text="删除" HeaderText="删除" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
