<%@ Page Language="C#" Inherits="Webdisk.sms_input" AutoEventWireup="false" %>
<html>
<head><title>写短消息</title></head>
<body>
<form id="Form1" method="post" runat="server">
<div><a href="user_sms.aspx?type=1">收件箱</a> | <a href="user_sms.aspx?type=2">草稿箱</a> | <a href="user_sms.aspx?type=3">已发送</a> | <a href="user_sms.aspx?type=4">垃圾箱</a></div>
<table>
<tr><td>收件人</td><td><input type="text" id="To_User" runat="server" size="40" />
<asp:DropDownList ID="friend" runat="server" AutoPostBack="true" />（多个收件人用逗号分隔）
<asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="To_User" ErrorMessage="请输入收件人" Display="None" /></td></tr>
<tr><td>标题</td><td><input type="text" id="Title" runat="server" size="40" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator5" runat="server" ControlToValidate="Title" ErrorMessage="请输入标题" Display="None" /></td></tr>
<tr><td>内容</td><td><textarea id="Content" runat="server" rows="8" cols="50"></textarea>
<asp:RequiredFieldValidator ID="RequiredFieldValidator6" runat="server" ControlToValidate="Content" ErrorMessage="请输入内容" Display="None" /></td></tr>
<tr><td></td><td><input type="submit" id="Submit2" runat="server" value="发送" /> <input type="submit" id="Submit3" runat="server" value="存草稿" /> <asp:Label ID="Label1" runat="server" /></td></tr>
</table>
<asp:ValidationSummary ID="ValidationSummary2" runat="server" ShowMessageBox="true" ShowSummary="false" />
<div style="display:none">
<input type="text" id="ly_user" runat="server" />
<textarea id="ly_content" runat="server"></textarea>
<input type="text" id="ValidateCode" runat="server" />
<asp:Image ID="Image1" runat="server" AlternateText="" />
<input type="submit" id="Submit1" runat="server" value="" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="ly_user" Enabled="false" Display="None" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="ly_content" Enabled="false" Display="None" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="ValidateCode" Enabled="false" Display="None" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" ShowSummary="false" />
</div>
</form>
</body>
</html>
