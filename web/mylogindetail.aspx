<%@ Page Language="C#" Inherits="Webdisk.mylogindetail" AutoEventWireup="false" %>
<html>
<head><title>子帐号</title></head>
<body>
<form id="Form1" method="post" runat="server">
<h3><asp:Label ID="showtitle" runat="server" Text="添加子帐号" /></h3>
<table>
<tr><td>密码</td><td><input type="text" id="password" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="password" ErrorMessage="请输入密码" /></td></tr>
<tr><td>权限</td><td>
<asp:CheckBox ID="limit1" runat="server" Text="添加" />
<asp:CheckBox ID="limit2" runat="server" Text="修改" />
<asp:CheckBox ID="limit3" runat="server" Text="删除" />
<asp:CheckBox ID="limit4" runat="server" Text="上传" />
<asp:CheckBox ID="limit5" runat="server" Text="共享" />
<asp:CheckBox ID="limit6" runat="server" Text="下载" />
<asp:CheckBox ID="limit7" runat="server" Text="提取码" />
<asp:CheckBox ID="limit8" runat="server" Text="上传码" />
<asp:CheckBox ID="limit9" runat="server" Text="转发" />
<asp:CheckBox ID="limit10" runat="server" Text="压缩" />
<asp:CheckBox ID="limit11" runat="server" Text="空间设置" />
<asp:CheckBox ID="limit12" runat="server" Text="加好友" />
<asp:CheckBox ID="limit13" runat="server" Text="留言" />
<asp:CheckBox ID="limit14" runat="server" Text="短消息" />
<asp:CheckBox ID="limit15" runat="server" Text="充值升级" />
</td></tr>
<tr><td></td><td><input type="submit" id="Button1" runat="server" value="添加" /> <a href="mylogin.aspx">返回</a></td></tr>
</table>
</form>
</body>
</html>
