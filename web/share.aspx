<%@ Page Language="C#" Inherits="Webdisk.share" %>
<html>
<head><title>共享设置</title>
<script type="text/javascript">
function seluser(t) {
  window.open("share_user.aspx?type=" + t, "share_user", "width=520,height=420,scrollbars=yes,resizable=yes");
}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<input type="hidden" id="Hidden1" runat="server" /><input type="hidden" id="type" runat="server" />
<table>
<tr><td>共享对象</td><td><asp:Label ID="Label1" runat="server" /></td></tr>
<tr><td>共享方式</td><td>
<asp:RadioButtonList ID="RadioButtonList1" runat="server" AutoPostBack="true" RepeatDirection="Horizontal">
<asp:ListItem Value="0" Text="不共享" />
<asp:ListItem Value="1" Text="共享给好友" />
<asp:ListItem Value="2" Text="共享给所有人" />
<asp:ListItem Value="3" Text="共享给指定用户" />
</asp:RadioButtonList></td></tr>
</table>
<asp:Panel ID="Panel1" runat="server">
<table>
<tr><td>访问者权限</td><td><asp:CheckBox ID="CheckBox3" runat="server" Text="添加" />
<asp:CheckBox ID="CheckBox4" runat="server" Text="修改" />
<asp:CheckBox ID="CheckBox5" runat="server" Text="删除" /></td></tr>
</table>
</asp:Panel>
<asp:Panel ID="Panel3" runat="server">
<table>
<tr><td>访问密码</td><td><input type="text" id="TextBox3" runat="server" /></td></tr>
</table>
</asp:Panel>
<asp:Panel ID="Panel2" runat="server">
<table>
<tr><td>可查看</td><td><asp:ListBox ID="ListBox1" runat="server" Rows="5" Width="150" /></td>
<td><input type="button" value="添加" onclick="seluser(1)" /><br /><input type="submit" id="Button6" runat="server" value="删除" /></td></tr>
<tr><td>可添加</td><td><asp:ListBox ID="ListBox2" runat="server" Rows="5" Width="150" /></td>
<td><input type="button" value="添加" onclick="seluser(2)" /><br /><input type="submit" id="Button8" runat="server" value="删除" /></td></tr>
<tr><td>可修改</td><td><asp:ListBox ID="ListBox3" runat="server" Rows="5" Width="150" /></td>
<td><input type="button" value="添加" onclick="seluser(3)" /><br /><input type="submit" id="Button2" runat="server" value="删除" /></td></tr>
<tr><td>可删除</td><td><asp:ListBox ID="ListBox4" runat="server" Rows="5" Width="150" /></td>
<td><input type="button" value="添加" onclick="seluser(4)" /><br /><input type="submit" id="Button4" runat="server" value="删除" /></td></tr>
</table>
</asp:Panel>
<asp:Panel ID="Panel4" runat="server">
<table>
<tr><td>分类</td><td><asp:DropDownList ID="kind1" runat="server" AutoPostBack="true" />
<asp:DropDownList ID="kind2" runat="server" /></td></tr>
<tr><td>上传码</td><td><input type="text" id="uploadcode" runat="server" /></td></tr>
</table>
</asp:Panel>
<div><input type="submit" id="Button3" runat="server" value="确定" /></div>
<div style="display:none">
<asp:TextBox ID="TextBox1" runat="server" Visible="false" /><asp:TextBox ID="TextBox2" runat="server" Visible="false" />
<asp:CheckBox ID="CheckBox1" runat="server" Visible="false" /><asp:CheckBox ID="CheckBox2" runat="server" Visible="false" />
<asp:Button ID="Button1" runat="server" Visible="false" /><asp:Button ID="Button5" runat="server" Visible="false" />
<asp:Button ID="Button7" runat="server" Visible="false" /><asp:Button ID="Button9" runat="server" Visible="false" />
<asp:Button ID="Button10" runat="server" Visible="false" /><asp:Button ID="Button11" runat="server" Visible="false" />
<asp:Button ID="Button12" runat="server" Visible="false" /><asp:Button ID="Button13" runat="server" Visible="false" />
<asp:Button ID="Button14" runat="server" Visible="false" />
</div>
</form>
</body>
</html>
