<%@ Page Language="C#" Inherits="Webdisk.payhistory" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>订单记录</title></head>
<body>
<form id="Form1" method="post" runat="server">
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="False" AllowSorting="True">
<Columns>
<asp:BoundColumn DataField="ord" HeaderText="订单号" SortExpression="ord" />
<asp:BoundColumn DataField="username" HeaderText="用户" SortExpression="username" />
<asp:BoundColumn DataField="fromusername" HeaderText="付款人" SortExpression="fromusername" />
<asp:TemplateColumn HeaderText="级别" SortExpression="lx">
<ItemTemplate><%# showtype(Convert.ToString(DataBinder.Eval(Container.DataItem, "lx"))) %></ItemTemplate>
</asp:TemplateColumn>
<asp:BoundColumn DataField="buycount" HeaderText="数量" SortExpression="buycount" />
<asp:BoundColumn DataField="money" HeaderText="金额" SortExpression="money" />
<asp:BoundColumn DataField="datetime" HeaderText="时间" SortExpression="datetime" />
<asp:TemplateColumn HeaderText="已支付" SortExpression="done">
<ItemTemplate><%# showyx(Convert.ToString(DataBinder.Eval(Container.DataItem, "done"))) %></ItemTemplate>
</asp:TemplateColumn>
</Columns>
</asp:DataGrid>
<webdiyer:AspNetPager ID="Pager" runat="server" />
</form>
</body>
</html>
