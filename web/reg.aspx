<%@ Page Language="C#" Inherits="Webdisk.reg" AutoEventWireup="false" %>
<html>
<head><title><%= Title %> - 用户注册</title></head>
<body>
<form id="Form1" method="post" runat="server">
<h3>用户注册</h3>
<asp:Panel ID="Panel1" runat="server">
<textarea id="agreement" runat="server" rows="15" cols="70" readonly="readonly"></textarea><br />
<input type="submit" id="Submit2" runat="server" value="同意" causesvalidation="false" />
<input type="submit" id="Submit3" runat="server" value="不同意" causesvalidation="false" />
</asp:Panel>
<asp:Panel ID="Panel2" runat="server" Visible="false">
<table>
<tr><td>用户名</td><td><input type="text" id="username" runat="server" />
<asp:LinkButton ID="check" runat="server" CausesValidation="false">检查用户名</asp:LinkButton>
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="username" ErrorMessage="请输入用户名" Display="Dynamic">*</asp:RequiredFieldValidator>
<asp:RegularExpressionValidator ID="Regularexpressionvalidator1" runat="server" ControlToValidate="username" ValidationExpression="[A-Za-z0-9_]+" ErrorMessage="用户名只能由字母、数字和下划线组成" Display="Dynamic">*</asp:RegularExpressionValidator>
<asp:RegularExpressionValidator ID="Regularexpressionvalidator2" runat="server" ControlToValidate="username" ValidationExpression="\S+" ErrorMessage="用户名长度不符" Display="Dynamic">*</asp:RegularExpressionValidator></td></tr>
<tr><td>密码</td><td><input type="password" id="Password1" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="Password1" ErrorMessage="请输入密码" Display="Dynamic">*</asp:RequiredFieldValidator>
<asp:RegularExpressionValidator ID="Regularexpressionvalidator4" runat="server" ControlToValidate="Password1" ValidationExpression="\S+" ErrorMessage="密码长度不符" Display="Dynamic">*</asp:RegularExpressionValidator>
<asp:CompareValidator ID="CompareValidator2" runat="server" ControlToValidate="Password1" ControlToCompare="username" Operator="NotEqual" ErrorMessage="密码不能与用户名相同" Display="Dynamic">*</asp:CompareValidator></td></tr>
<tr><td>确认密码</td><td><input type="password" id="Password2" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="Password2" ErrorMessage="请再次输入密码" Display="Dynamic">*</asp:RequiredFieldValidator>
<asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="Password2" ControlToCompare="Password1" ErrorMessage="两次输入的密码不一致" Display="Dynamic">*</asp:CompareValidator></td></tr>
<tr><td>提示问题</td><td><input type="text" id="uquestion" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator5" runat="server" ControlToValidate="uquestion" ErrorMessage="请输入提示问题" Display="Dynamic">*</asp:RequiredFieldValidator></td></tr>
<tr><td>提示答案</td><td><input type="text" id="uanswer" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator6" runat="server" ControlToValidate="uanswer" ErrorMessage="请输入提示答案" Display="Dynamic">*</asp:RequiredFieldValidator></td></tr>
<tr><td>邮箱</td><td><input type="text" id="email" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="email" ErrorMessage="请输入邮箱" Display="Dynamic">*</asp:RequiredFieldValidator>
<asp:RegularExpressionValidator ID="RegularExpressionValidator3" runat="server" ControlToValidate="email" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="邮箱格式不正确" Display="Dynamic">*</asp:RegularExpressionValidator></td></tr>
<tr><td>性别</td><td><asp:RadioButtonList ID="sex" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="男" Selected="True">男</asp:ListItem><asp:ListItem Value="女">女</asp:ListItem></asp:RadioButtonList></td></tr>
<tr id="mrteam" runat="server" style="display:none"><td>存储组</td><td><asp:RadioButtonList ID="team" runat="server" /></td></tr>
<tr><td>主页</td><td><input type="text" id="url" runat="server" /></td></tr>
<tr><td>QQ</td><td><input type="text" id="qq" runat="server" /></td></tr>
<tr><td>MSN</td><td><input type="text" id="msn" runat="server" /></td></tr>
<tr><td>真实姓名</td><td><input type="text" id="realname" runat="server" /></td></tr>
<tr><td>电话</td><td><input type="text" id="phone" runat="server" /></td></tr>
<tr><td>地址</td><td><input type="text" id="address" runat="server" /></td></tr>
<tr><td>公司</td><td><input type="text" id="company" runat="server" /></td></tr>
<tr><td>部门</td><td><input type="text" id="bm" runat="server" /></td></tr>
<tr><td>推荐码</td><td><textarea id="recommend" runat="server" rows="3" cols="40"></textarea></td></tr>
<tr><td>推荐人</td><td><input type="text" id="tjuser" runat="server" /></td></tr>
<tr id="vcode" runat="server"><td>验证码</td><td><input type="text" id="ValidateCode" runat="server" /><asp:Image ID="Image1" runat="server" ImageUrl="ValidateCode.aspx" AlternateText="验证码" /></td></tr>
<tr><td></td><td><input type="submit" id="Submit1" runat="server" value="注册" /></td></tr>
</table>
<asp:ValidationSummary ID="ValidationSummary1" runat="server" />
</asp:Panel>
<asp:Button ID="Button1" runat="server" Visible="false" />
<asp:Button ID="Button2" runat="server" Visible="false" />
<asp:Button ID="Button3" runat="server" Visible="false" />
</form>
</body>
</html>
