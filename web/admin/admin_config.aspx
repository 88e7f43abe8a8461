<%@ Page Language="C#" Inherits="Webdisk.admin_config" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>网站设置</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>网站设置</h3>
<table>
<tr><th colspan="2">基本设置</th></tr>
<tr><td>网站名称</td><td><asp:TextBox ID="title" runat="server" Columns="50" /></td></tr>
<tr><td>网站Logo地址</td><td><asp:TextBox ID="logo" runat="server" Columns="50" /></td></tr>
<tr><td>页脚信息</td><td><asp:TextBox ID="bottom" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
<tr><td>用户目录(相对路径)</td><td><asp:TextBox ID="userpath" runat="server" Columns="50" /></td></tr>
<tr><td>临时目录</td><td><asp:TextBox ID="temppath" runat="server" Columns="50" /></td></tr>
<tr><td>每页显示行数</td><td><asp:TextBox ID="linecount" runat="server" /></td></tr>
<tr><td>验证码</td><td><asp:CheckBox ID="ValidateCode" runat="server" Text="登录" /> <asp:CheckBox ID="ValidateCode1" runat="server" Text="注册" /> <asp:CheckBox ID="ValidateCode2" runat="server" Text="留言" /></td></tr>
<tr><td>过滤字符(逗号分隔)</td><td><asp:TextBox ID="filter" runat="server" Columns="50" /></td></tr>
<tr id="Tr1" runat="server"><td>允许访问的IP(每行一个，空为不限)</td><td><textarea id="allowip" runat="server" rows="3" cols="40"></textarea></td></tr>
<tr id="Tr2" runat="server"><td>密码加密方式</td><td><asp:RadioButtonList ID="passtype" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="0" Text="MD5 32位" /><asp:ListItem Value="1" Text="MD5 16位" /></asp:RadioButtonList></td></tr>
<tr><td>分布式存储(外部分组)</td><td><input type="radio" id="outteam" name="outteamgroup" value="0" runat="server" checked="true" />不启用 <input type="radio" id="outteam1" name="outteamgroup" value="1" runat="server" />启用</td></tr>
<tr><td>FTP服务器地址</td><td><asp:TextBox ID="ftphost" runat="server" /></td></tr>

<tr><th colspan="2">上传下载</th></tr>
<tr><td>上传类型限制</td><td><asp:RadioButtonList ID="uploadmode" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1" Text="禁止下列类型" /><asp:ListItem Value="2" Text="只允许下列类型" /></asp:RadioButtonList></td></tr>
<tr><td>禁止上传的类型</td><td><asp:TextBox ID="NoType" runat="server" Columns="60" /></td></tr>
<tr><td>允许上传的类型</td><td><asp:TextBox ID="allowType" runat="server" Columns="60" /></td></tr>
<tr><td>下载方式</td><td><asp:RadioButtonList ID="downmode" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1" Text="程序下载(隐藏地址)" /><asp:ListItem Value="0" Text="直接链接" /></asp:RadioButtonList></td></tr>
<tr><td>可直接浏览的文件类型</td><td><asp:TextBox ID="filetype" runat="server" Columns="60" /></td></tr>
<tr><td>可在线编辑的文件类型</td><td><asp:TextBox ID="editfiletype" runat="server" Columns="60" /></td></tr>
<tr><td>图片文件类型</td><td><asp:TextBox ID="picfiletype" runat="server" Columns="60" /></td></tr>
<tr><td>可在线编辑的图片类型</td><td><asp:TextBox ID="editpictype" runat="server" Columns="60" /></td></tr>
<tr><td>可在线播放的文件类型</td><td><asp:TextBox ID="playfiletype" runat="server" Columns="60" /></td></tr>
<tr><td>在线压缩</td><td><asp:RadioButtonList ID="usezip" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1" Text="启用" /><asp:ListItem Value="0" Text="关闭" /></asp:RadioButtonList></td></tr>
<tr><td>下载记录保存天数</td><td><asp:TextBox ID="downcount" runat="server" /></td></tr>
<tr><td>提取码有效天数(0为不限)</td><td><asp:TextBox ID="pickday" runat="server" /></td></tr>
<tr><td>提取码下载次数(0为不限)</td><td><asp:TextBox ID="pickcount" runat="server" /></td></tr>

<tr><th colspan="2">注册</th></tr>
<tr><td>用户注册</td><td><asp:RadioButtonList ID="allowreg" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1" Text="开放" /><asp:ListItem Value="0" Text="关闭" /></asp:RadioButtonList></td></tr>
<tr><td>注册审核</td><td><asp:RadioButtonList ID="regSH" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="0" Text="不需审核" /><asp:ListItem Value="1" Text="需要审核" /></asp:RadioButtonList></td></tr>
<tr><td>注册需邮件激活</td><td><asp:RadioButtonList ID="mailval" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1" Text="是" /><asp:ListItem Value="0" Text="否" /></asp:RadioButtonList></td></tr>
<tr><td>同一IP重复注册</td><td><asp:RadioButtonList ID="dupip" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1" Text="允许" /><asp:ListItem Value="0" Text="不允许" /></asp:RadioButtonList></td></tr>
<tr><td>两次注册间隔(分钟，0为不限)</td><td><asp:TextBox ID="dupregtime" runat="server" /></td></tr>
<tr><td>每天注册人数(0为不限)</td><td><asp:TextBox ID="regcount" runat="server" /></td></tr>
<tr><td>中文用户名</td><td><asp:RadioButtonList ID="usechinese" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1" Text="允许" /><asp:ListItem Value="0" Text="不允许" /></asp:RadioButtonList></td></tr>
<tr><td>用户名长度</td><td><asp:TextBox ID="len1" runat="server" Columns="4" /> - <asp:TextBox ID="len2" runat="server" Columns="4" /></td></tr>
<tr><td>密码长度</td><td><asp:TextBox ID="len3" runat="server" Columns="4" /> - <asp:TextBox ID="len4" runat="server" Columns="4" /></td></tr>
<tr><td>默认用户等级</td><td><asp:DropDownList ID="level" runat="server" /></td></tr>
<tr><td>默认分组</td><td><asp:DropDownList ID="team" runat="server" /></td></tr>
<tr><td>禁止注册的二级域名</td><td><asp:TextBox ID="NoTwoUrl" runat="server" Columns="60" /></td></tr>
<tr><td>允许注册的IP(每行一个，空为不限)</td><td><textarea id="allowregip" runat="server" rows="3" cols="40"></textarea></td></tr>
<tr><td>用户列表</td><td><asp:RadioButtonList ID="userlist" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1" Text="开放" /><asp:ListItem Value="0" Text="关闭" /></asp:RadioButtonList></td></tr>
<tr><td>注册协议</td><td><asp:TextBox ID="agreement" runat="server" TextMode="MultiLine" Rows="5" Columns="60" /></td></tr>

<tr><th colspan="2">邮件</th></tr>
<tr><td>SMTP服务器</td><td><asp:TextBox ID="mailip" runat="server" /></td></tr>
<tr><td>发件人邮箱</td><td><asp:TextBox ID="mailname" runat="server" /></td></tr>
<tr><td>SMTP用户名</td><td><asp:TextBox ID="Mailusername" runat="server" /></td></tr>
<tr><td>SMTP密码</td><td><asp:TextBox ID="Mailpassword" runat="server" /></td></tr>
<tr><td>邮件发送文件内容</td><td><asp:TextBox ID="mailcontent" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
<tr><td>邮件下载有效天数(0为不限)</td><td><asp:TextBox ID="maildowntime" runat="server" /></td></tr>
<tr><td>邮件下载次数(0为不限)</td><td><asp:TextBox ID="maildowncount" runat="server" /></td></tr>
<tr><td>找回密码邮件标题</td><td><asp:TextBox ID="passmailt" runat="server" Columns="50" /></td></tr>
<tr><td>找回密码邮件内容</td><td><asp:TextBox ID="passmail" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
<tr><td>激活邮件标题</td><td><asp:TextBox ID="markmailt" runat="server" Columns="50" /></td></tr>
<tr><td>激活邮件内容</td><td><asp:TextBox ID="markmail" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
<tr id="Tr3" runat="server"><td>到期提醒邮件标题</td><td><asp:TextBox ID="expirymailt" runat="server" Columns="50" /></td></tr>
<tr><td>到期提醒邮件内容</td><td><asp:TextBox ID="expirymail" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>
<tr><td>注册成功发送邮件</td><td><asp:RadioButtonList ID="sendregsucc" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="1" Text="发送" /><asp:ListItem Value="0" Text="不发送" /></asp:RadioButtonList></td></tr>
<tr><td>注册成功邮件标题</td><td><asp:TextBox ID="regsuccmailt" runat="server" Columns="50" /></td></tr>
<tr><td>注册成功邮件内容</td><td><asp:TextBox ID="regsuccmail" runat="server" TextMode="MultiLine" Rows="3" Columns="60" /></td></tr>

<tr><th colspan="2">积分</th></tr>
<tr><td>积分</td><td><input type="radio" id="jf_use" name="jfgroup" value="1" runat="server" checked="true" />启用 <input type="radio" id="jf_use1" name="jfgroup" value="0" runat="server" />不启用</td></tr>
<tr><td>注册赠送积分</td><td><asp:TextBox ID="jf_reg" runat="server" /></td></tr>
<tr><td>推荐注册赠送积分</td><td><asp:TextBox ID="jf_tj" runat="server" /></td></tr>
<tr><td>充值卡每元兑换积分</td><td><asp:TextBox ID="jf1" runat="server" /></td></tr>
<tr><td>多少积分兑换1元</td><td><asp:TextBox ID="jf2" runat="server" /></td></tr>

<tr><th colspan="2">在线支付</th></tr>
<tr><td>支付接口</td><td><input type="radio" id="usepay" name="paygroup" value="1" runat="server" checked="true" />网银在线 <input type="radio" id="usepay1" name="paygroup" value="2" runat="server" />其它网关(merchant_id) <input type="radio" id="usepay2" name="paygroup" value="3" runat="server" />支付宝</td></tr>
<tr><td>商户编号</td><td><asp:TextBox ID="bankcode" runat="server" /></td></tr>
<tr><td>商户MD5密钥</td><td><asp:TextBox ID="bankmd5" runat="server" /></td></tr>
<tr><td>网银提交方式</td><td><asp:RadioButtonList ID="banksubmit" runat="server" RepeatDirection="Horizontal"><asp:ListItem Value="0" Text="选择银行页面" /><asp:ListItem Value="1" Text="直接支付网关" /></asp:RadioButtonList></td></tr>
<tr><td>支付宝合作伙伴ID</td><td><asp:TextBox ID="alipaypartner" runat="server" /></td></tr>
<tr><td>支付宝帐号</td><td><asp:TextBox ID="alipayemail" runat="server" /></td></tr>
<tr><td>支付宝密钥</td><td><asp:TextBox ID="alipaykey" runat="server" /></td></tr>

<tr><th colspan="2">定时任务(0为不执行)</th></tr>
<tr><td>到期前几天发提醒邮件</td><td><asp:TextBox ID="time1" runat="server" /></td></tr>
<tr><td>删除多少天未登录的用户</td><td><asp:TextBox ID="time2" runat="server" /></td></tr>
<tr><td>删除过期多少天的用户</td><td><asp:TextBox ID="time3" runat="server" /></td></tr>
<tr><td>每隔几小时清理临时目录</td><td><asp:TextBox ID="time4" runat="server" /></td></tr>

<tr id="show" runat="server" visible="false"><td><asp:TextBox ID="email" runat="server" /><asp:TextBox ID="TextBox1" runat="server" /></td><td><asp:DropDownList ID="md5" runat="server" /><asp:Button ID="Button2" runat="server" /></td></tr>
<tr><td></td><td><asp:Button ID="Button1" runat="server" Text="保存设置" /></td></tr>
</table>
</form>
</body>
</html>
