<%@ Page Language="C#" Inherits="Webdisk.paydone" %>
<html>
<head><title>支付结果</title></head>
<body>
<form id="Form1" method="post" runat="server">
<table>
<tr><td>订单号</td><td><%= Server.HtmlEncode(v_oid) %></td></tr>
<tr><td>金额</td><td><%= Server.HtmlEncode(v_amount) %></td></tr>
<tr><td>结果</td><td><%= info %></td></tr>
</table>
<div><a href="right.aspx">返回</a></div>
</form>
</body>
</html>
