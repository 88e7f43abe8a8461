<%@ Page Language="C#" Inherits="Webdisk.pay2" %>
<html>
<head><title>在线支付</title></head>
<body>
<div>级别：<%= lx %> 数量：<%= paycount %> 订单号：<%= v_oid %> 应付金额：<%= v_amount %> 元</div>
<div><%= v_info %></div>
<asp:Panel ID="Panel1" runat="server">
<form method="post" action="<%= submiturl %>">
<input type="hidden" name="v_mid" value="<%= v_mid %>" />
<input type="hidden" name="v_oid" value="<%= v_oid %>" />
<input type="hidden" name="v_amount" value="<%= v_amount %>" />
<input type="hidden" name="v_moneytype" value="<%= v_moneytype %>" />
<input type="hidden" name="v_url" value="<%= v_url %>" />
<input type="hidden" name="v_md5info" value="<%= v_md5info %>" />
<input type="hidden" name="v_rcvname" value="<%= v_rcvname %>" />
<input type="hidden" name="v_rcvaddr" value="<%= v_rcvaddr %>" />
<input type="hidden" name="v_rcvtel" value="<%= v_rcvtel %>" />
<input type="hidden" name="v_rcvpost" value="<%= v_rcvpost %>" />
<input type="hidden" name="v_orderemail" value="<%= v_orderemail %>" />
<input type="hidden" name="remark1" value="<%= v_info %>" />
<input type="submit" value="网银在线支付" />
</form>
</asp:Panel>
<asp:Panel ID="Panel2" runat="server">
<form method="post" action="<%= submiturl %>">
<input type="hidden" name="merchant_id" value="<%= v_mid %>" />
<input type="hidden" name="orderid" value="<%= v_oid %>" />
<input type="hidden" name="amount" value="<%= v_amount %>" />
<input type="hidden" name="merchant_url" value="<%= v_url %>" />
<input type="hidden" name="mac" value="<%= v_md5info %>" />
<input type="submit" value="在线支付" />
</form>
</asp:Panel>
<form id="Form1" method="post" runat="server">
<asp:Panel ID="Panel3" runat="server">
<input type="submit" id="Submit1" runat="server" value="支付宝支付" />
</asp:Panel>
</form>
</body>
</html>
