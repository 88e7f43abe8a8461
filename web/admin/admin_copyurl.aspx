<%@ Page Language="C#" Inherits="Webdisk.admin_copyurl" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>复制链接设置</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>复制链接设置</h3>
<div><a href="admin_copyurl_add.aspx">添加</a>（代码中 {fileurl} 代表文件地址）</div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" Width="100%">
<Columns>
<asp:BoundColumn DataField="id" HeaderText="编号" />
<asp:TemplateColumn HeaderText="名称"><ItemTemplate><a href='admin_copyurl_add.aspx?id=<%# DataBinder.Eval(Container.DataItem,"id") %>'><%# Server.HtmlEncode(Convert.ToString(DataBinder.Eval(Container.DataItem,"title"))) %></a></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="代码"><ItemTemplate><%# show1(Convert.ToString(DataBinder.Eval(Container.DataItem,"code"))) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="文件类型"><ItemTemplate><%# show2(Convert.ToString(DataBinder.Eval(Container.DataItem,"type"))) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="显示"><ItemTemplate><%# show(Convert.ToString(DataBinder.Eval(Container.DataItem,"sht"))) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="默认"><ItemTemplate><%# show(Convert.ToString(DataBinder.Eval(Container.DataItem,"mr"))) %></ItemTemplate></asp:TemplateColumn>
<asp:ButtonColumn CommandName="Delete" Text="删除" HeaderText="删除" />
</Columns>
</asp:DataGrid>
</form>
</body>
</html>
