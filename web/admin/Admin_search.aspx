<%@ Page Language="C#" Inherits="Webdisk.admin_search" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>用户高级搜索</title>
<script type="text/javascript">var CalendarWebControl={show:function(){}};</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>用户高级搜索</h3>
<table>
<tr><td>用户名</td><td><asp:TextBox ID="username" runat="server" /> <asp:CheckBox ID="mo" runat="server" Text="模糊查询（用户名、推荐人）" /></td></tr>
<tr><td>推荐人</td><td><asp:TextBox ID="tjuser" runat="server" /></td></tr>
<tr><td>真实姓名</td><td><asp:TextBox ID="realname" runat="server" /></td></tr>
<tr><td>邮箱</td><td><asp:TextBox ID="email" runat="server" /></td></tr>
<tr><td>网址</td><td><asp:TextBox ID="url" runat="server" /></td></tr>
<tr><td>QQ</td><td><asp:TextBox ID="QQ" runat="server" /></td></tr>
<tr><td>MSN</td><td><asp:TextBox ID="MSN" runat="server" /></td></tr>
<tr><td>电话</td><td><asp:TextBox ID="phone" runat="server" /></td></tr>
<tr><td>地址</td><td><asp:TextBox ID="address" runat="server" /></td></tr>
<tr><td>公司</td><td><asp:TextBox ID="company" runat="server" /></td></tr>
<tr><td>部门</td><td><asp:TextBox ID="bm" runat="server" /></td></tr>
<tr><td>有效期</td><td><asp:TextBox ID="enddate" runat="server" /> 至 <asp:TextBox ID="enddate1" runat="server" /> <asp:CheckBox ID="nolimit" runat="server" Text="包括不限期的用户" /></td></tr>
<tr><td>注册时间</td><td><asp:TextBox ID="regdate" runat="server" /> 至 <asp:TextBox ID="regdate1" runat="server" /></td></tr>
<tr><td>最后登录</td><td><asp:TextBox ID="uplogin" runat="server" /> 至 <asp:TextBox ID="uplogin1" runat="server" /></td></tr>
<tr><td>登录次数</td><td><asp:TextBox ID="logincount" runat="server" /> 至 <asp:TextBox ID="logincount1" runat="server" /></td></tr>
<tr><td>审核</td><td><asp:RadioButtonList ID="umark" runat="server" RepeatDirection="Horizontal">
<asp:ListItem Value="2" Text="全部" Selected="True" />
<asp:ListItem Value="1" Text="已审核" />
<asp:ListItem Value="0" Text="未审核" />
</asp:RadioButtonList></td></tr>
<tr><td>锁定</td><td><asp:RadioButtonList ID="ulock" runat="server" RepeatDirection="Horizontal">
<asp:ListItem Value="0" Text="全部" Selected="True" />
<asp:ListItem Value="1" Text="已锁定" />
</asp:RadioButtonList></td></tr>
<tr><td>点数</td><td><asp:TextBox ID="money" runat="server" /> 至 <asp:TextBox ID="money1" runat="server" /></td></tr>
<tr><td>积分</td><td><asp:TextBox ID="jf" runat="server" /> 至 <asp:TextBox ID="jf1" runat="server" /></td></tr>
<tr><td>已用空间(M)</td><td><asp:TextBox ID="spacetotal" runat="server" /> 至 <asp:TextBox ID="spacetotal1" runat="server" /></td></tr>
<tr><td>诚信值</td><td><asp:DropDownList ID="cxnum" runat="server">
<asp:ListItem Value="全部" Text="全部" />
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
</asp:DropDownList> 至 <asp:DropDownList ID="cxnum1" runat="server">
<asp:ListItem Value="全部" Text="全部" />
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
<tr><td>级别</td><td><asp:CheckBoxList ID="level" runat="server" RepeatDirection="Horizontal" /></td></tr>
<tr><td>用户组</td><td><asp:CheckBoxList ID="team" runat="server" RepeatDirection="Horizontal" /></td></tr>
<tr style="display:none"><td></td><td><asp:RadioButtonList ID="sex" runat="server" Visible="false"><asp:ListItem Value="男" /><asp:ListItem Value="女" /></asp:RadioButtonList><asp:TextBox ID="usize" runat="server" Visible="false" /><asp:CheckBox ID="mo1" runat="server" Visible="false" /></td></tr>
<tr><td></td><td><input type="submit" id="Submit1" runat="server" value="搜索" /> <a href="admin_user.aspx">返回用户管理</a></td></tr>
</table>
</form>
</body>
</html>
