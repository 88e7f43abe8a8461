<%@ Page Language="C#" Inherits="Webdisk.jb" AutoEventWireup="false" %>
<html>
<head><title>举报</title></head>
<body>
<form id="Form1" method="post" runat="server">
<table>
<tr><td>您的Email</td><td><input type="text" id="mail" runat="server" size="40" /></td></tr>
<tr><td>举报地址</td><td><input type="text" id="url" runat="server" size="60" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="url" ErrorMessage="请输入举报地址" /></td></tr>
<tr><td>类型</td><td><select id="type" runat="server">
<option value="色情">色情</option>
<option value="反动">反动</option>
<option value="侵权">侵权</option>
<option value="病毒">病毒</option>
<option value="其他">其他</option>
</select></td></tr>
<tr><td>说明</td><td><textarea id="memo" runat="server" rows="5" cols="50"></textarea></td></tr>
<tr><td></td><td><input type="submit" id="Button1" runat="server" value="提交" /> <input type="reset" id="Submit2" runat="server" value="重写" /></td></tr>
</table>
</form>
</body>
</html>
