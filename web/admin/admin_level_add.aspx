<%@ Page Language="C#" Inherits="Webdisk.admin_level_add" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>用户等级</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3><asp:Label ID="add" runat="server" Text="添加" />用户等级</h3>
<input type="hidden" id="hidlevel" runat="server" />
<table>
<tr><td>等级名称</td><td><asp:TextBox ID="level" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="level" ErrorMessage="必填" Display="Dynamic" /></td></tr>
<tr><td>说明</td><td><asp:TextBox ID="sm" runat="server" /></td></tr>
<tr><td>空间大小(M，0为不限)</td><td><asp:TextBox ID="spacesize" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="spacesize" ErrorMessage="必填" Display="Dynamic" />
<asp:RegularExpressionValidator ID="RegularExpressionValidator1" runat="server" ControlToValidate="spacesize" ValidationExpression="^\d+$" ErrorMessage="请填数字" Display="Dynamic" /></td></tr>
<tr><td>单文件上传大小(M，0为不限)</td><td><asp:TextBox ID="uploadsize" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator4" runat="server" ControlToValidate="uploadsize" ErrorMessage="必填" Display="Dynamic" />
<asp:RegularExpressionValidator ID="RegularExpressionValidator2" runat="server" ControlToValidate="uploadsize" ValidationExpression="^\d+$" ErrorMessage="请填数字" Display="Dynamic" /></td></tr>
<tr><td>有效期(天，0为不限)</td><td><asp:TextBox ID="enddate" runat="server" Text="0" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator5" runat="server" ControlToValidate="enddate" ErrorMessage="必填" Display="Dynamic" />
<asp:RegularExpressionValidator ID="RegularExpressionValidator3" runat="server" ControlToValidate="enddate" ValidationExpression="^\d+$" ErrorMessage="请填数字" Display="Dynamic" /></td></tr>
<tr><td>价格(元)</td><td><asp:TextBox ID="money" runat="server" Text="0" />
<asp:RequiredFieldValidator ID="Requiredfieldvalidator9" runat="server" ControlToValidate="money" ErrorMessage="必填" Display="Dynamic" />
<asp:RegularExpressionValidator ID="RegularExpressionValidator8" runat="server" ControlToValidate="money" ValidationExpression="^\d+$" ErrorMessage="请填数字" Display="Dynamic" /></td></tr>
<tr><td>计费周期</td><td><select id="jd" runat="server"><option value="月">月</option><option value="半年">半年</option><option value="年">年</option></select></td></tr>
<tr><td>好友数</td><td><asp:TextBox ID="FriendCount" runat="server" Text="0" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator3" runat="server" ControlToValidate="FriendCount" ErrorMessage="必填" Display="Dynamic" />
<asp:RegularExpressionValidator ID="RegularExpressionValidator4" runat="server" ControlToValidate="FriendCount" ValidationExpression="^\d+$" ErrorMessage="请填数字" Display="Dynamic" /></td></tr>
<tr><td>留言数</td><td><asp:TextBox ID="LyCount" runat="server" Text="0" />
<asp:RequiredFieldValidator ID="Requiredfieldvalidator6" runat="server" ControlToValidate="LyCount" ErrorMessage="必填" Display="Dynamic" />
<asp:RegularExpressionValidator ID="RegularExpressionValidator5" runat="server" ControlToValidate="LyCount" ValidationExpression="^\d+$" ErrorMessage="请填数字" Display="Dynamic" /></td></tr>
<tr><td>短消息数</td><td><asp:TextBox ID="SmsCount" runat="server" Text="0" />
<asp:RequiredFieldValidator ID="Requiredfieldvalidator7" runat="server" ControlToValidate="SmsCount" ErrorMessage="必填" Display="Dynamic" />
<asp:RegularExpressionValidator ID="RegularExpressionValidator6" runat="server" ControlToValidate="SmsCount" ValidationExpression="^\d+$" ErrorMessage="请填数字" Display="Dynamic" /></td></tr>
<tr><td>下载速度(K/秒，0为不限)</td><td><asp:TextBox ID="rate" runat="server" Text="0" />
<asp:RequiredFieldValidator ID="Requiredfieldvalidator8" runat="server" ControlToValidate="rate" ErrorMessage="必填" Display="Dynamic" />
<asp:RegularExpressionValidator ID="RegularExpressionValidator7" runat="server" ControlToValidate="rate" ValidationExpression="^\d+$" ErrorMessage="请填数字" Display="Dynamic" /></td></tr>
<tr><td>下载流量(M，0为不限)</td><td><asp:TextBox ID="maxdown" runat="server" Text="0" />
<asp:RequiredFieldValidator ID="Requiredfieldvalidator11" runat="server" ControlToValidate="maxdown" ErrorMessage="必填" Display="Dynamic" />
<asp:RegularExpressionValidator ID="RegularExpressionValidator9" runat="server" ControlToValidate="maxdown" ValidationExpression="^\d+$" ErrorMessage="请填数字" Display="Dynamic" /></td></tr>
<tr><td>排序</td><td><asp:TextBox ID="order" runat="server" Text="0" />
<asp:RequiredFieldValidator ID="Requiredfieldvalidator10" runat="server" ControlToValidate="order" ErrorMessage="必填" Display="Dynamic" />
<asp:RegularExpressionValidator ID="RegularExpressionValidator10" runat="server" ControlToValidate="order" ValidationExpression="^\d+$" ErrorMessage="请填数字" Display="Dynamic" /></td></tr>
<tr><td>外链下载</td><td><asp:RadioButtonList ID="outlink" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1" Text="允许（禁止来源除外）" Selected="True" /><asp:ListItem Value="0" Text="禁止（允许来源除外）" /></asp:RadioButtonList></td></tr>
<tr><td>允许的来源网址(逗号分隔)</td><td><asp:TextBox ID="fromurl1" runat="server" Columns="50" /></td></tr>
<tr><td>禁止的来源网址(逗号分隔)</td><td><asp:TextBox ID="fromurl2" runat="server" Columns="50" /></td></tr>
<tr><td>权限</td><td>
<asp:CheckBox ID="limit1" runat="server" Text="新建和添加文件" />
<asp:CheckBox ID="limit2" runat="server" Text="在线编辑" />
<asp:CheckBox ID="limit3" runat="server" Text="删除" />
<asp:CheckBox ID="limit4" runat="server" Text="上传" />
<asp:CheckBox ID="limit5" runat="server" Text="共享" />
<asp:CheckBox ID="limit6" runat="server" Text="他人下载" />
<asp:CheckBox ID="limit7" runat="server" Text="个人空间" />
<asp:CheckBox ID="limit8" runat="server" Text="提取码" />
<asp:CheckBox ID="limit9" runat="server" Text="转发" />
<asp:CheckBox ID="limit10" runat="server" Text="压缩" />
<asp:CheckBox ID="limit11" runat="server" Text="上传码" />
<asp:CheckBox ID="limit12" runat="server" Text="好友和子帐号" />
<asp:CheckBox ID="limit13" runat="server" Text="绑定域名" />
<asp:CheckBox ID="TwoUrl" runat="server" Text="二级域名" />
<asp:CheckBox ID="ftp" runat="server" Text="FTP" />
<asp:CheckBox ID="tools" runat="server" Text="允许下载工具" />
<asp:CheckBox ID="hide" runat="server" Text="隐藏（不可购买）" />
</td></tr>
<tr><td></td><td><asp:Button ID="Submit1" runat="server" Text="添加" /> <a href="admin_level.aspx">返回</a></td></tr>
</table>
</form>
</body>
</html>
