<%@ Page Language="C#" Inherits="Webdisk.mymoney" %>
<html>
<head><title>我的钱包</title></head>
<body>
<form id="Form1" method="post" runat="server">
<table>
<tr><td>余额</td><td><asp:Label ID="ye" runat="server" /> 元</td></tr>
<tr><td>积分</td><td><asp:Label ID="jf" runat="server" /></td></tr>
</table>
<h3>充值卡充值</h3>
<table>
<tr><td>卡号</td><td><input type="text" id="cardcode" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator7" runat="server" ControlToValidate="cardcode" ErrorMessage="请输入卡号" Text="*" /></td></tr>
<tr><td>密码</td><td><input type="password" id="cardpass" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="cardpass" ErrorMessage="请输入密码" Text="*" /></td></tr>
<tr><td></td><td><input type="submit" id="Button1" runat="server" value="充值" /></td></tr>
</table>
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
<asp:Panel ID="Panel1" runat="server">
<h3>积分兑换</h3>
<div><asp:Label ID="yuan" runat="server" /> 积分兑换 1 元，兑换
<input type="text" id="dh" runat="server" size="6" /> 元
<asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="dh" ValidationExpression="\d+" ValidationGroup="jf" ErrorMessage="请输入数字" Text="*" />
<input type="submit" id="Button2" runat="server" value="兑换" validationgroup="jf" /></div>
</asp:Panel>
</form>
</body>
</html>
