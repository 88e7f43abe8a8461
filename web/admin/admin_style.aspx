<%@ Page Language="C#" Inherits="Webdisk.admin_style" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>风格管理</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>风格管理</h3>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" Width="100%">
<Columns>
<asp:BoundColumn DataField="id" HeaderText="编号" />
<asp:TemplateColumn HeaderText="图片"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"pic") %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="名称"><ItemTemplate><a href='admin_style_edit.aspx?id=<%# DataBinder.Eval(Container.DataItem,"id") %>'><%# Server.HtmlEncode(Convert.ToString(DataBinder.Eval(Container.DataItem,"title"))) %></a></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="path" HeaderText="样式文件" />
<asp:BoundColumn DataField="show" HeaderText="显示" />
<asp:BoundColumn DataField="mr" HeaderText="默认" />
<asp:ButtonColumn CommandName="Delete" Text="删除" HeaderText="删除" />
</Columns>
</asp:DataGrid>
<h4>添加风格</h4>
<table>
<tr><td>名称</td><td><asp:TextBox ID="title" runat="server" /></td></tr>
<tr><td>图片</td><td><asp:TextBox ID="pic" runat="server" Columns="40" />（如 style/default/style.gif）</td></tr>
<tr><td>样式文件</td><td><asp:TextBox ID="path" runat="server" Columns="40" />（如 style/default/style.css，文件须已存在）</td></tr>
<tr><td></td><td><asp:CheckBox ID="show" runat="server" Text="显示" Checked="true" /> <asp:CheckBox ID="mr" runat="server" Text="默认" /></td></tr>
<tr><td></td><td><asp:Button ID="Button1" runat="server" Text="添加" /> <asp:Button ID="Button2" runat="server" Text="从 style 目录重新导入" /></td></tr>
</table>
</form>
</body>
</html>
