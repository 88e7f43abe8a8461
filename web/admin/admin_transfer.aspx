<%@ Page Language="C#" Inherits="Webdisk.admin_transfer" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>调用管理</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>调用管理</h3>
<div><a href="admin_transfer_add.aspx">添加调用</a></div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" Width="100%">
<Columns>
<asp:BoundColumn DataField="id" HeaderText="编号" />
<asp:TemplateColumn HeaderText="名称"><ItemTemplate><a href='admin_transfer_add.aspx?id=<%# DataBinder.Eval(Container.DataItem,"id") %>'><%# Server.HtmlEncode(Convert.ToString(DataBinder.Eval(Container.DataItem,"T_name"))) %></a></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="类型"><ItemTemplate><%# show(Convert.ToString(DataBinder.Eval(Container.DataItem,"T_type"))) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="说明"><ItemTemplate><%# Server.HtmlEncode(Convert.ToString(DataBinder.Eval(Container.DataItem,"T_sm"))) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="调用代码"><ItemTemplate><%# Server.HtmlEncode("<script type=\"text/javascript\" src=\"" + Request.Url.GetLeftPart(UriPartial.Authority) + ResolveUrl("~/homeapply.aspx") + "?GetName=" + Server.UrlEncode(Convert.ToString(DataBinder.Eval(Container.DataItem,"T_name"))) + "\"></script>") %></ItemTemplate></asp:TemplateColumn>
<asp:ButtonColumn CommandName="Delete" Text="删除" HeaderText="删除" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
