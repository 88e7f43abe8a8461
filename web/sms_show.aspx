<%@ Page Language="C#" Inherits="Webdisk.sms_show" AutoEventWireup="false" %>
<html>
<head><title>阅读短消息</title></head>
<body>
<form id="Form1" method="post" runat="server">
<div><a href="user_sms.aspx?type=1">收件箱</a> | <a href="user_sms.aspx?type=2">草稿箱</a> | <a href="user_sms.aspx?type=3">已发送</a> | <a href="user_sms.aspx?type=4">垃圾箱</a> | <a href="sms_input.aspx">写短消息</a></div>
<table>
<tr><td>发件人</td><td><asp:Label ID="From_User" runat="server" /></td></tr>
<tr><td>标题</td><td><asp:Label ID="Title" runat="server" /></td></tr>
<tr><td>内容</td><td><asp:Label ID="Content" runat="server" /></td></tr>
<tr id="re1" runat="server"><td>回复标题</td><td><input type="text" id="txt" runat="server" size="40" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator7" runat="server" ControlToValidate="txt" ErrorMessage="请输入标题" Display="None" /></td></tr>
<tr id="re2" runat="server"><td>回复内容</td><td><textarea id="reply" runat="server" rows="6" cols="50"></textarea>
<asp:RequiredFieldValidator ID="RequiredFieldValidator5" runat="server" ControlToValidate="reply" ErrorMessage="请输入回复内容" Display="None" /></td></tr>
<tr><td></td><td><input type="submit" id="Submit2" runat="server" value="回复" /> <input type="submit" id="Submit3" runat="server" value="存草稿" /> <input type="reset" id="Reset1" runat="server" value="重写" /></td></tr>
</table>
<asp:ValidationSummary ID="ValidationSummary2" runat="server" ShowMessageBox="true" ShowSummary="false" />
<div style="display:none">
<input type="text" id="ly_user" runat="server" />
<textarea id="ly_content" runat="server"></textarea>
<input type="text" id="ValidateCode" runat="server" />
<asp:Image ID="Image1" runat="server" AlternateText="" />
<input type="submit" id="Submit1" runat="server" value="" />
<asp:DropDownList ID="friend" runat="server" />
<input type="text" id="To_User" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="ly_user" Enabled="false" Display="None" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="ly_content" Enabled="false" Display="None" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="ValidateCode" Enabled="false" Display="None" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="To_User" Enabled="false" Display="None" />
<asp:ValidationSummary ID="ValidationSummary1" runat="server" ShowSummary="false" />
</div>
</form>
</body>
</html>
