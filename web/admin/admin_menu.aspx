<%@ Page Language="C#" Inherits="Webdisk.admin_menu" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>菜单管理</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>菜单管理</h3>
<div><a href="admin_menu_add.aspx">添加菜单</a></div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" Width="100%">
<Columns>
<asp:BoundColumn DataField="Id" HeaderText="编号" />
<asp:TemplateColumn HeaderText="名称"><ItemTemplate><a href='admin_menu_add.aspx?id=<%# DataBinder.Eval(Container.DataItem,"Id") %>'><%# Show(Convert.ToString(DataBinder.Eval(Container.DataItem,"Text")),Convert.ToString(DataBinder.Eval(Container.DataItem,"Depth"))) %></a></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="图标"><ItemTemplate><%# Show1(Convert.ToString(DataBinder.Eval(Container.DataItem,"ImageUrl"))) %></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="Url" HeaderText="链接" />
<asp:BoundColumn DataField="Target" HeaderText="目标" />
<asp:BoundColumn DataField="OrderID" HeaderText="排序" />
<asp:TemplateColumn HeaderText="显示"><ItemTemplate><%# Show3(Convert.ToString(DataBinder.Eval(Container.DataItem,"Show"))) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="展开"><ItemTemplate><%# Show3(Convert.ToString(DataBinder.Eval(Container.DataItem,"Expand"))) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="可删除"><ItemTemplate><%# Show2(Convert.ToString(DataBinder.Eval(Container.DataItem,"Sys"))) %></ItemTemplate></asp:TemplateColumn>
<asp:ButtonColumn CommandName="Delete" Text="删除" HeaderText="删除" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
