<%@ Page Language="C#" Inherits="Webdisk.admin_ord" EnableEventValidation="false" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>订单管理</title>
<script type="text/javascript">
var CalendarWebControl={show:function(){}};
function sel(){var v='';var c=document.getElementsByName('chk');for(var i=0;i<c.length;i++){if(c[i].checked)v+=','+c[i].value;}document.getElementById('HdnSelectedValues').value=v;}
function selall(b){var c=document.getElementsByName('chk');for(var i=0;i<c.length;i++){c[i].checked=b;}sel();}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>订单管理</h3>
<div>用户名/订单号：<input type="text" id="key" runat="server" />
时间：<asp:TextBox ID="date1" runat="server" /> 至 <asp:TextBox ID="date2" runat="server" />
状态：<asp:DropDownList ID="state" runat="server"><asp:ListItem Value="0" Text="全部" /><asp:ListItem Value="1" Text="已付款" /><asp:ListItem Value="2" Text="未付款" /></asp:DropDownList>
<asp:Button ID="Button2" runat="server" Text="查找" /></div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" AllowSorting="true" Width="100%">
<Columns>
<asp:TemplateColumn><HeaderTemplate><input type="checkbox" onclick="selall(this.checked)" /></HeaderTemplate><ItemTemplate><input type="checkbox" name="chk" value='<%# DataBinder.Eval(Container.DataItem,"id") %>' onclick="sel()" /></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="ord" HeaderText="订单号" SortExpression="ord" />
<asp:BoundColumn DataField="username" HeaderText="用户" SortExpression="username" />
<asp:BoundColumn DataField="fromusername" HeaderText="付款人" SortExpression="fromusername" />
<asp:TemplateColumn HeaderText="级别" SortExpression="lx"><ItemTemplate><%# showtype(Convert.ToString(DataBinder.Eval(Container.DataItem,"lx"))) %></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="buycount" HeaderText="数量" SortExpression="buycount" />
<asp:BoundColumn DataField="money" HeaderText="金额" SortExpression="money" />
<asp:TemplateColumn HeaderText="已付款" SortExpression="done"><ItemTemplate><%# showyx(Convert.ToString(DataBinder.Eval(Container.DataItem,"done"))) %></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="datetime" HeaderText="时间" SortExpression="[datetime]" />
</Columns>
</asp:DataGrid>
<webdiyer:AspNetPager ID="Pager" runat="server" />
<div>合计金额：<asp:Label ID="sum" runat="server" /></div>
<input type="hidden" id="HdnSelectedValues" runat="server" />
<div>
<asp:Button ID="btnunlock" runat="server" Text="设为已付款" />
<asp:Button ID="btnmark" runat="server" Text="设为未付款" />
<asp:Button ID="btnlock" runat="server" Text="删除所选" />
<asp:Button ID="clear" runat="server" Text="删除全部未付款订单" />
</div>
</form>
</body>
</html>
