<%@ Control Language="C#" Inherits="Webdisk.login1" %>
<table>
<tr><td>用户名</td><td><input type="text" id="username" runat="server" /></td></tr>
<tr><td>密码</td><td><input type="password" id="Password" runat="server" /></td></tr>
<tr id="vcode" runat="server"><td>验证码</td><td><input type="text" id="ValidateCode" runat="server" /><asp:Image ID="Image1" runat="server" ImageUrl="ValidateCode.aspx" /></td></tr>
<tr><td>保存</td><td><asp:DropDownList ID="save" runat="server"><asp:ListItem Value="0" Text="不保存" /><asp:ListItem Value="1" Text="一天" /><asp:ListItem Value="30" Text="一个月" /><asp:ListItem Value="365" Text="一年" /></asp:DropDownList></td></tr>
<tr style="display:none"><td><input type="text" id="username2" runat="server" /><input type="password" id="Password2" runat="server" /><input type="text" id="ValidateCode2" runat="server" /></td></tr>
<tr><td></td><td><asp:ImageButton ID="ImageButton1" runat="server" ImageUrl="images/login.gif" AlternateText="登录" />
<a href="reg.aspx"><img id="IMG1" runat="server" src="images/reg.gif" alt="注册" /></a>
<a href="forgetpass.aspx">忘记密码</a></td></tr>
</table>
