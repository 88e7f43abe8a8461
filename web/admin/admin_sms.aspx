<%@ Page Language="C#" Inherits="Webdisk.admin_sms" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>短消息清理</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>短消息清理</h3>
<table>
<tr><td>用户名</td><td><input type="text" id="username" runat="server" />（发件人或收件人）</td></tr>
<tr><td>发送时间</td><td><input type="text" id="time1" runat="server" /> 至 <input type="text" id="time2" runat="server" /></td></tr>
<tr><td>类型</td><td>
<input type="checkbox" id="type1" runat="server" />收件箱已读
<input type="checkbox" id="type2" runat="server" />收件箱未读
<input type="checkbox" id="type3" runat="server" />草稿箱
<input type="checkbox" id="type4" runat="server" />已发送
<input type="checkbox" id="type5" runat="server" />回收站
</td></tr>
<tr><td></td><td><asp:Button ID="Submit1" runat="server" Text="删除" /></td></tr>
</table>
</form>
</body>
</html>
