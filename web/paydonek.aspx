<%@ Page Language="C#" Inherits="Webdisk.paydonek" %>
<html>
<head><title>支付结果</title></head>
<body>
<form id="Form1" method="post" runat="server">
<table>
<tr><td>订单号</td><td><asp:Label ID="Lab_orderid" runat="server" /></td></tr>
<tr><td>金额</td><td><asp:Label ID="Lab_amount" runat="server" /></td></tr>
<tr><td>结果</td><td><asp:Label ID="Lab_result" runat="server" /> <%= info %></td></tr>
</table>
<div><a href="right.aspx">返回</a></div>
</form>
</body>
</html>
