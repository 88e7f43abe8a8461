<%@ Page Language="C#" Inherits="Webdisk.mylogin" AutoEventWireup="false" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>子帐号管理</title><script type="text/javascript">function over(o){}</script></head>
<body>
<form id="Form1" method="post" runat="server">
<div><a href="mylogindetail.aspx">添加子帐号</a></div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" Width="100%">
<Columns>
<asp:BoundColumn DataField="id" HeaderText="ID" />
<asp:BoundColumn DataField="password" HeaderText="密码" />
<asp:TemplateColumn HeaderText="权限"><ItemTemplate><%# Show(Convert.ToString(DataBinder.Eval(Container.DataItem,"limit1")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit2")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit3")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit4")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit5")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit6")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit7")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit8")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit9")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit10")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit11")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit12")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit13")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit14")),Convert.ToString(DataBinder.Eval(Container.DataItem,"limit15"))) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="修改"><ItemTemplate><a href='mylogindetail.aspx?id=<%# DataBinder.Eval(Container.DataItem,"id") %>'>修改</a></ItemTemplate></asp:TemplateColumn>
<asp:ButtonColumn CommandName="Delete" Text="删除" HeaderText="删除" />
</Columns>
</asp:DataGrid>
<webdiyer:AspNetPager ID="Pager" runat="server" />
</form>
</body>
</html>
