<%@ Page Language="C#" Inherits="Webdisk.userinfo" AutoEventWireup="false" %>
<html>
<head><title>用户资料</title></head>
<body>
<form id="Form1" method="post" runat="server">
<table>
<tr><td>用户名</td><td><asp:Label ID="uusername" runat="server" /></td></tr>
<tr><td>性别</td><td><asp:Label ID="sex" runat="server" /></td></tr>
<tr><td>真实姓名</td><td><asp:Label ID="realname" runat="server" /></td></tr>
<tr><td>Email</td><td><asp:Label ID="email" runat="server" /></td></tr>
<tr><td>主页</td><td><asp:Label ID="url" runat="server" /></td></tr>
<tr><td>QQ</td><td><asp:Label ID="QQ" runat="server" /></td></tr>
<tr><td>MSN</td><td><asp:Label ID="MSN" runat="server" /></td></tr>
<tr><td>电话</td><td><asp:Label ID="phone" runat="server" /></td></tr>
<tr><td>地址</td><td><asp:Label ID="address" runat="server" /></td></tr>
<tr><td>单位</td><td><asp:Label ID="company" runat="server" /></td></tr>
<tr><td>部门</td><td><asp:Label ID="bm" runat="server" /></td></tr>
<tr><td>推荐人</td><td><asp:Label ID="recommend" runat="server" /></td></tr>
<tr><td></td><td><input type="submit" id="Button1" runat="server" value="加为好友" /> <input type="button" value="关闭" onclick="window.close();" /></td></tr>
</table>
<asp:Panel ID="Panel1" runat="server" Visible="false">
<div>对方需要验证，请填写附言：<input type="text" id="msg" runat="server" size="40" /></div>
<div><asp:Button ID="Button2" runat="server" Text="发送请求" /> <input type="button" id="Button3" runat="server" value="取消" onclick="window.close();" /></div>
</asp:Panel>
<asp:Label ID="info" runat="server" Visible="false" Text="好友请求已发送，等待对方验证。" />
</form>
</body>
</html>
