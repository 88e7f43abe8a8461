<%@ Page Language="C#" Inherits="Webdisk.regedit" AutoEventWireup="false" %>
<html>
<head><title>修改资料</title></head>
<body>
<form id="Form1" method="post" runat="server">
<h3>修改资料</h3>
<asp:Label ID="Label1" runat="server" />
<table>
<tr><td>用户名</td><td><%= vusername %><input type="text" id="username" runat="server" style="display:none" />
<asp:LinkButton ID="check" runat="server" CausesValidation="false" Visible="false" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="username" Enabled="false" Display="None" />
<asp:RegularExpressionValidator ID="Regularexpressionvalidator1" runat="server" ControlToValidate="username" ValidationExpression="[A-Za-z0-9_]+" Enabled="false" Display="None" /></td></tr>
<tr><td>新密码</td><td><input type="password" id="Password1" runat="server" />（不修改请留空）
<asp:CompareValidator ID="CompareValidator2" runat="server" ControlToValidate="Password1" ControlToCompare="username" Operator="NotEqual" Enabled="false" Display="None" /></td></tr>
<tr><td>确认密码</td><td><input type="password" id="Password2" runat="server" />
<asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="Password2" ControlToCompare="Password1" ErrorMessage="两次输入的密码不一致" Display="Dynamic">*</asp:CompareValidator></td></tr>
<tr><td>提示问题</td><td><input type="text" id="uquestion" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator5" runat="server" ControlToValidate="uquestion" ErrorMessage="请输入提示问题" Display="Dynamic">*</asp:RequiredFieldValidator></td></tr>
<tr><td>提示答案</td><td><input type="text" id="uanswer" runat="server" />（不修改请留空）</td></tr>
<tr><td>邮箱</td><td><input type="text" id="email" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="email" ErrorMessage="请输入邮箱" Display="Dynamic">*</asp:RequiredFieldValidator>
<asp:RegularExpressionValidator ID="RegularExpressionValidator3" runat="server" ControlToValidate="email" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="邮箱格式不正确" Display="Dynamic">*</asp:RegularExpressionValidator></td></tr>
<tr><td>性别</td><td><asp:RadioButtonList ID="sex" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="男" Selected="True">男</asp:ListItem><asp:ListItem Value="女">女</asp:ListItem></asp:RadioButtonList></td></tr>
<tr><td>主页</td><td><input type="text" id="url" runat="server" /></td></tr>
<tr><td>QQ</td><td><input type="text" id="qq" runat="server" /></td></tr>
<tr><td>MSN</td><td><input type="text" id="msn" runat="server" /></td></tr>
<tr><td>真实姓名</td><td><input type="text" id="realname" runat="server" /></td></tr>
<tr><td>电话</td><td><input type="text" id="phone" runat="server" /></td></tr>
<tr><td>地址</td><td><input type="text" id="address" runat="server" /></td></tr>
<tr><td>公司</td><td><input type="text" id="company" runat="server" /></td></tr>
<tr><td>部门</td><td><input type="text" id="bm" runat="server" /></td></tr>
<tr><td>推荐码</td><td><textarea id="recommend" runat="server" rows="3" cols="40"></textarea></td></tr>
<tr><td></td><td><input type="submit" id="Submit1" runat="server" value="保存" />
<input type="button" id="Button2" runat="server" value="返回" onclick="history.back()" /></td></tr>
</table>
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
</form>
</body>
</html>
