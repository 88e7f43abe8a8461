<%@ Page Language="C#" Inherits="Webdisk.pay" %>
<html>
<head><title>升级续费</title></head>
<body>
<form id="Form1" method="post" runat="server">
<asp:DataList ID="payall" runat="server">
<ItemTemplate>
<input type="radio" name="rad" value='<%# DataBinder.Eval(Container.DataItem, "id") %>' />
<b><%# Convert.ToString(DataBinder.Eval(Container.DataItem, "sm")) != "" ? Convert.ToString(DataBinder.Eval(Container.DataItem, "sm")) : Convert.ToString(DataBinder.Eval(Container.DataItem, "level")) %></b>
价格：<%# Show(Convert.ToString(DataBinder.Eval(Container.DataItem, "money")), Convert.ToString(DataBinder.Eval(Container.DataItem, "jd"))) %>
空间：<%# Show1(Convert.ToString(DataBinder.Eval(Container.DataItem, "spacesize"))) %>
单文件：<%# Show1(Convert.ToString(DataBinder.Eval(Container.DataItem, "uploadsize"))) %>
期限(天)：<%# Show11(Convert.ToString(DataBinder.Eval(Container.DataItem, "enddate"))) %>
速度：<%# Show3(Convert.ToString(DataBinder.Eval(Container.DataItem, "rate"))) %>
每日下载：<%# Show1(Convert.ToString(DataBinder.Eval(Container.DataItem, "maxdown"))) %>
好友：<%# Show11(Convert.ToString(DataBinder.Eval(Container.DataItem, "FriendCount"))) %>
留言：<%# Show11(Convert.ToString(DataBinder.Eval(Container.DataItem, "LyCount"))) %>
二级域名：<%# Show4(Convert.ToString(DataBinder.Eval(Container.DataItem, "TwoUrl"))) %>
FTP：<%# Show4(Convert.ToString(DataBinder.Eval(Container.DataItem, "ftp"))) %>
权限：<%# Show2(Convert.ToString(DataBinder.Eval(Container.DataItem, "limit1")), Convert.ToString(DataBinder.Eval(Container.DataItem, "limit2")), Convert.ToString(DataBinder.Eval(Container.DataItem, "limit3")), Convert.ToString(DataBinder.Eval(Container.DataItem, "limit4")), Convert.ToString(DataBinder.Eval(Container.DataItem, "limit5")), Convert.ToString(DataBinder.Eval(Container.DataItem, "limit6")), Convert.ToString(DataBinder.Eval(Container.DataItem, "limit7")), Convert.ToString(DataBinder.Eval(Container.DataItem, "limit8")), Convert.ToString(DataBinder.Eval(Container.DataItem, "limit9")), Convert.ToString(DataBinder.Eval(Container.DataItem, "limit10")), Convert.ToString(DataBinder.Eval(Container.DataItem, "limit11")), Convert.ToString(DataBinder.Eval(Container.DataItem, "limit12"))) %>
</ItemTemplate>
</asp:DataList>
<table>
<tr><td>用户名</td><td><input type="text" id="payuser" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="payuser" ErrorMessage="请输入用户名" Text="*" /></td></tr>
<tr><td>数量</td><td><input type="text" id="paycount" runat="server" value="1" size="4" />
<asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="paycount" ValidationExpression="\d+" ErrorMessage="请输入数字" Text="*" /></td></tr>
<tr><td></td><td><input type="submit" id="Submit1" runat="server" value="下一步" /></td></tr>
</table>
<div style="display:none"><input type="text" id="cardcode" runat="server" visible="false" /><input type="text" id="cardpass" runat="server" visible="false" />
<asp:DataGrid ID="DataGrid" runat="server" Visible="false" /><asp:DataList ID="DataList1" runat="server" Visible="false" /></div>
</form>
</body>
</html>
