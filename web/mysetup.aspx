<%@ Page Language="C#" Inherits="Webdisk.mysetup" AutoEventWireup="false" %>
<html>
<head><title>空间设置</title></head>
<body>
<form id="Form1" method="post" runat="server">
<table>
<tr><td>空间标题</td><td><input type="text" id="spacetitle" runat="server" size="40" /></td></tr>
<tr><td>空间公告</td><td><textarea id="gg" runat="server" rows="5" cols="50"></textarea></td></tr>
<tr><td>空间密码</td><td><input type="text" id="spacepass" runat="server" /><asp:LinkButton ID="cpass" runat="server" Text="修改密码" Visible="false" /><input type="hidden" id="hidpass" runat="server" /></td></tr>
<tr><td>加为好友</td><td><asp:RadioButtonList ID="allowadd" runat="server" RepeatDirection="Horizontal">
<asp:ListItem Value="1" Text="允许任何人" Selected="True" />
<asp:ListItem Value="2" Text="需要验证" />
<asp:ListItem Value="0" Text="不允许" />
</asp:RadioButtonList></td></tr>
<tr><td>留言</td><td><asp:RadioButtonList ID="allowly" runat="server" RepeatDirection="Horizontal">
<asp:ListItem Value="1" Text="允许" Selected="True" />
<asp:ListItem Value="0" Text="关闭" />
</asp:RadioButtonList></td></tr>
<tr id="uploadmode" runat="server"><td>上传方式</td><td><asp:RadioButtonList ID="mode1" runat="server" RepeatDirection="Horizontal">
<asp:ListItem Value="0" Text="普通上传" Selected="True" />
<asp:ListItem Value="1" Text="控件上传" />
</asp:RadioButtonList></td></tr>
<tr id="domainshow" runat="server"><td>绑定域名</td><td><input type="text" id="domain" runat="server" size="40" /></td></tr>
<tr><td>友情链接1</td><td>名称<input type="text" id="l1" runat="server" /> 地址<input type="text" id="l2" runat="server" /></td></tr>
<tr><td>友情链接2</td><td>名称<input type="text" id="l3" runat="server" /> 地址<input type="text" id="l4" runat="server" /></td></tr>
<tr><td>友情链接3</td><td>名称<input type="text" id="l5" runat="server" /> 地址<input type="text" id="l6" runat="server" /></td></tr>
<tr><td>友情链接4</td><td>名称<input type="text" id="l7" runat="server" /> 地址<input type="text" id="l8" runat="server" /></td></tr>
<tr id="ftpshow" runat="server"><td>FTP</td><td><asp:Label ID="ftpinfo" runat="server" Visible="false" /><asp:LinkButton ID="setftp" runat="server" Text="开通FTP帐号" /></td></tr>
<tr><td></td><td><input type="submit" id="Button1" runat="server" value="保存" /></td></tr>
</table>
</form>
</body>
</html>
