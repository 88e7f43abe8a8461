<%@ Page Language="C#" Inherits="Webdisk.admin_downcount" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>下载统计</title>
<script type="text/javascript">var CalendarWebControl={show:function(){}};</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>下载统计</h3>
<div>用户名：<input type="text" id="username" runat="server" />
时间：<asp:TextBox ID="date1" runat="server" /> 至 <asp:TextBox ID="date2" runat="server" />
来源：<input type="text" id="url" runat="server" />
<asp:Button ID="Button2" runat="server" Text="查找" />
统计方式：<asp:DropDownList ID="typesel" runat="server" AutoPostBack="true"><asp:ListItem Value="0" Text="明细" /><asp:ListItem Value="1" Text="按用户" /><asp:ListItem Value="2" Text="按日期" /><asp:ListItem Value="3" Text="按来源" /></asp:DropDownList></div>
<div>下载总量：<asp:Label ID="sum" runat="server" /></div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" AllowSorting="true" Width="100%">
<Columns>
<asp:BoundColumn DataField="UserName" HeaderText="用户" SortExpression="UserName" />
<asp:BoundColumn DataField="FileURL" HeaderText="文件" SortExpression="FileURL" />
<asp:BoundColumn DataField="DownUser" HeaderText="下载者" SortExpression="DownUser" />
<asp:TemplateColumn HeaderText="大小" SortExpression="DownSize"><ItemTemplate><%# ShowSize(Convert.ToString(DataBinder.Eval(Container.DataItem,"DownSize"))) %></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="FromUrl" HeaderText="来源" SortExpression="FromUrl" />
<asp:BoundColumn DataField="DownTime" HeaderText="时间" SortExpression="DownTime" />
</Columns>
</asp:DataGrid>
<asp:DataGrid ID="Datagrid1" runat="server" AutoGenerateColumns="false" AllowSorting="true" Width="100%" Visible="false">
<Columns>
<asp:BoundColumn DataField="UserName" HeaderText="用户" SortExpression="UserName" />
<asp:TemplateColumn HeaderText="下载量" SortExpression="SUM(DownSize)"><ItemTemplate><%# ShowSize(Convert.ToString(DataBinder.Eval(Container.DataItem,"DownSize"))) %></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="UserCount" HeaderText="次数" SortExpression="COUNT(id)" />
</Columns>
</asp:DataGrid>
<asp:DataGrid ID="Datagrid2" runat="server" AutoGenerateColumns="false" AllowSorting="true" Width="100%" Visible="false">
<Columns>
<asp:BoundColumn DataField="DownTime" HeaderText="日期" />
<asp:TemplateColumn HeaderText="下载量" SortExpression="SUM(DownSize)"><ItemTemplate><%# ShowSize(Convert.ToString(DataBinder.Eval(Container.DataItem,"DownSize"))) %></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="UserCount" HeaderText="次数" SortExpression="COUNT(id)" />
</Columns>
</asp:DataGrid>
<asp:DataGrid ID="Datagrid3" runat="server" AutoGenerateColumns="false" AllowSorting="true" Width="100%" Visible="false">
<Columns>
<asp:BoundColumn DataField="FromUrl" HeaderText="来源" SortExpression="fromurl" />
<asp:TemplateColumn HeaderText="下载量" SortExpression="SUM(DownSize)"><ItemTemplate><%# ShowSize(Convert.ToString(DataBinder.Eval(Container.DataItem,"DownSize"))) %></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="UserCount" HeaderText="次数" SortExpression="COUNT(id)" />
</Columns>
</asp:DataGrid>
<webdiyer:AspNetPager ID="Pager" runat="server" />
</form>
</body>
</html>
