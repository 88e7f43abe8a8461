<%@ Page Language="C#" Inherits="Webdisk.admin_editftp" AutoEventWireup="false" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>FTP账户设置</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>FTP账户设置：<%= Server.HtmlEncode(Convert.ToString(Request["username"])) %></h3>
<input type="hidden" id="username" runat="server" />
<table>
<tr><td>禁用</td><td><asp:RadioButtonList ID="Disable" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1" Text="是" /><asp:ListItem Value="0" Text="否" /></asp:RadioButtonList></td></tr>
<tr><td>主目录</td><td><asp:TextBox ID="HomeDir" runat="server" Columns="50" /></td></tr>
<tr><td>最大连接数</td><td><asp:TextBox ID="MaxUsers" runat="server" /></td></tr>
<tr><td>有效期</td><td><asp:TextBox ID="Expiration" runat="server" /></td></tr>
<tr><td>启用空间限制</td><td><asp:RadioButtonList ID="QuotaEnable" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1" Text="是" /><asp:ListItem Value="0" Text="否" /></asp:RadioButtonList></td></tr>
<tr><td>空间(字节)</td><td><asp:TextBox ID="QuotaMax" runat="server" /></td></tr>
<tr><td>用户组</td><td><asp:DropDownList ID="Groups" runat="server" /></td></tr>
<tr><td>锁定主目录</td><td><asp:RadioButtonList ID="LockHomeDir" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1" Text="是" /><asp:ListItem Value="0" Text="否" /></asp:RadioButtonList></td></tr>
<tr><td>相对路径</td><td><asp:RadioButtonList ID="RelPaths" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1" Text="是" /><asp:ListItem Value="0" Text="否" /></asp:RadioButtonList></td></tr>
<tr><td>上传速度(字节/秒)</td><td><asp:TextBox ID="MaxUp" runat="server" /></td></tr>
<tr><td>下载速度(字节/秒)</td><td><asp:TextBox ID="MaxDown" runat="server" /></td></tr>
<tr><td>权限</td><td><asp:DropDownList ID="Privilege" runat="server">
<asp:ListItem Value="0" Text="普通用户" />
<asp:ListItem Value="1" Text="组管理员" />
<asp:ListItem Value="2" Text="域管理员" />
<asp:ListItem Value="3" Text="只读管理员" />
<asp:ListItem Value="4" Text="系统管理员" />
</asp:DropDownList></td></tr>
<tr><td></td><td><asp:Button ID="Button1" runat="server" Text="保存" /> <a href="admin_ftpuser.aspx">返回</a></td></tr>
</table>
</form>
</body>
</html>
