<%@ Page Language="C#" Inherits="Webdisk.admin_edituser" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>修改用户</title>
<script type="text/javascript">var CalendarWebControl={show:function(){}};</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>修改用户：<%= Server.HtmlEncode(Convert.ToString(Request["username"])) %></h3>
<input type="hidden" id="username" runat="server" />
<input type="hidden" id="oldteam" runat="server" />
<input type="hidden" id="hidteam" runat="server" />
<table>
<tr><td>新密码</td><td><asp:TextBox ID="Password1" runat="server" TextMode="Password" />（不修改请留空）</td></tr>
<tr><td>确认密码</td><td><asp:TextBox ID="Password2" runat="server" TextMode="Password" /><asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="Password2" ControlToCompare="Password1" ErrorMessage="两次密码不一致" /></td></tr>
<tr><td>邮箱</td><td><asp:TextBox ID="email" runat="server" /><asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="email" ValidationExpression="\w+([-+.']\w+)*@\w+([-.]\w+)*\.\w+([-.]\w+)*" ErrorMessage="邮箱格式不正确" /></td></tr>
<tr><td>级别</td><td><asp:DropDownList ID="level" runat="server" /></td></tr>
<tr><td>用户组</td><td><asp:DropDownList ID="team" runat="server" /></td></tr>
<tr><td>有效期</td><td><asp:TextBox ID="enddate" runat="server" />（留空为不限）</td></tr>
<tr><td>点数</td><td><asp:TextBox ID="money" runat="server" /></td></tr>
<tr><td>积分</td><td><asp:TextBox ID="jf" runat="server" /></td></tr>
<tr><td>诚信值</td><td><asp:DropDownList ID="cxnum" runat="server">
<asp:ListItem Value="0" Text="0" />
<asp:ListItem Value="1" Text="1" />
<asp:ListItem Value="2" Text="2" />
<asp:ListItem Value="3" Text="3" />
<asp:ListItem Value="4" Text="4" />
<asp:ListItem Value="5" Text="5" />
<asp:ListItem Value="6" Text="6" />
<asp:ListItem Value="7" Text="7" />
<asp:ListItem Value="8" Text="8" />
<asp:ListItem Value="9" Text="9" />
<asp:ListItem Value="10" Text="10" />
</asp:DropDownList></td></tr>
<tr><td>审核</td><td><asp:RadioButtonList ID="umark" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1" Text="已审核" /><asp:ListItem Value="0" Text="未审核" /></asp:RadioButtonList></td></tr>
<tr><td>锁定</td><td><asp:RadioButtonList ID="ulock" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1" Text="锁定" /><asp:ListItem Value="0" Text="正常" /></asp:RadioButtonList></td></tr>
<tr><td>性别</td><td><asp:RadioButtonList ID="sex" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="男" Text="男" /><asp:ListItem Value="女" Text="女" /></asp:RadioButtonList></td></tr>
<tr><td>真实姓名</td><td><asp:TextBox ID="realname" runat="server" /></td></tr>
<tr><td>网址</td><td><asp:TextBox ID="url" runat="server" /></td></tr>
<tr><td>QQ</td><td><asp:TextBox ID="QQ" runat="server" /></td></tr>
<tr><td>MSN</td><td><asp:TextBox ID="MSN" runat="server" /></td></tr>
<tr><td>电话</td><td><asp:TextBox ID="phone" runat="server" /></td></tr>
<tr><td>地址</td><td><asp:TextBox ID="address" runat="server" /></td></tr>
<tr><td>公司</td><td><asp:TextBox ID="company" runat="server" /></td></tr>
<tr><td>部门</td><td><asp:TextBox ID="bm" runat="server" /></td></tr>
<tr><td>推荐</td><td><asp:TextBox ID="recommend" runat="server" /></td></tr>
<tr><td>空间标题</td><td><asp:TextBox ID="spacetitle" runat="server" /></td></tr>
<tr><td>空间密码</td><td><asp:TextBox ID="spacepass" runat="server" /><asp:LinkButton ID="cpass" runat="server" Text="修改空间密码" Visible="false" CausesValidation="false" /><input type="hidden" id="hidpass" runat="server" /></td></tr>
<tr><td>空间公告</td><td><asp:TextBox ID="gg" runat="server" TextMode="MultiLine" Rows="4" Columns="50" /></td></tr>
<tr><td>加为好友</td><td><asp:RadioButtonList ID="allowadd" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1" Text="允许任何人" /><asp:ListItem Value="2" Text="需要验证" /><asp:ListItem Value="0" Text="不允许" /></asp:RadioButtonList></td></tr>
<tr><td>留言</td><td><asp:RadioButtonList ID="allowly" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1" Text="允许" /><asp:ListItem Value="0" Text="关闭" /></asp:RadioButtonList></td></tr>
<tr id="uploadmode" runat="server"><td>上传方式</td><td><asp:RadioButtonList ID="mode1" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="0" Text="普通上传" Selected="True" /><asp:ListItem Value="1" Text="控件上传" /></asp:RadioButtonList></td></tr>
<tr><td>绑定域名</td><td><asp:TextBox ID="domain" runat="server" /></td></tr>
<tr><td>允许的来路</td><td><asp:TextBox ID="allowurl" runat="server" Columns="50" />（逗号分隔）</td></tr>
<tr><td>注册时间</td><td><asp:Label ID="regtime" runat="server" /></td></tr>
<tr><td>注册IP</td><td><asp:Label ID="ip" runat="server" /></td></tr>
<tr><td>最后登录</td><td><asp:Label ID="uplogin" runat="server" /></td></tr>
<tr><td>登录次数</td><td><asp:Label ID="logincount" runat="server" /></td></tr>
<tr><td></td><td><asp:Button ID="Button1" runat="server" Text="保存" /> <input type="button" id="Button2" runat="server" value="返回" onclick="location.href='admin_user.aspx'" /></td></tr>
</table>
</form>
</body>
</html>
