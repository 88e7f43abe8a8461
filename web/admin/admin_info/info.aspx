<%@ Page Language="C#" Inherits="Webdisk.admin_info.admin_info" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="../admin_check.ascx" %>
<html>
<head><title>服务器信息</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>服务器信息</h3>
<table>
<tr><td>服务器名</td><td><asp:Label ID="name" runat="server" /></td></tr>
<tr><td>服务器IP</td><td><asp:Label ID="ip" runat="server" /></td></tr>
<tr><td>域名</td><td><asp:Label ID="domain" runat="server" /></td></tr>
<tr><td>端口</td><td><asp:Label ID="port" runat="server" /></td></tr>
<tr><td>服务器时间</td><td><asp:Label ID="ontime" runat="server" /></td></tr>
<tr><td>语言</td><td><asp:Label ID="lan" runat="server" /></td></tr>
<tr><td>CPU 数量</td><td><asp:Label ID="cpuqty" runat="server" /></td></tr>
<tr><td>CPU 类型</td><td><asp:Label ID="cpumore" runat="server" /></td></tr>
<tr><td>操作系统</td><td><asp:Label ID="system" runat="server" /></td></tr>
<tr><td>.NET 版本</td><td><asp:Label ID="dotnet" runat="server" /></td></tr>
<tr><td>运行用户</td><td><asp:Label ID="user" runat="server" /></td></tr>
<tr><td>用户域</td><td><asp:Label ID="atdomain" runat="server" /></td></tr>
<tr><td>系统目录</td><td><asp:Label ID="sysdir" runat="server" /></td></tr>
<tr><td>临时目录</td><td><asp:Label ID="systmp" runat="server" /></td></tr>
<tr><td>Web 服务器</td><td><asp:Label ID="IIS" runat="server" /></td></tr>
<tr><td>HTTPS</td><td><asp:Label ID="SSL" runat="server" /></td></tr>
<tr><td>CGI 版本</td><td><asp:Label ID="CGI" runat="server" /></td></tr>
<tr><td>脚本超时(秒)</td><td><asp:Label ID="timeout" runat="server" /></td></tr>
<tr><td>开机运行时间</td><td><asp:Label ID="runtime" runat="server" /></td></tr>
<tr><td>网站路径</td><td><asp:Label ID="path" runat="server" /></td></tr>
<tr><td>本页路径</td><td><asp:Label ID="pathinfo" runat="server" /></td></tr>
<tr><td>占用内存</td><td><asp:Label ID="mem" runat="server" /></td></tr>
</table>
<h3>组件支持</h3>
<table>
<tr><td>FSO (Scripting.FileSystemObject)</td><td><asp:Label ID="fso" runat="server" /></td></tr>
<tr><td>ADODB.RecordSet</td><td><asp:Label ID="adodb" runat="server" /></td></tr>
<tr><td>JMail</td><td><asp:Label ID="jmail" runat="server" /></td></tr>
<tr><td>CDONTS</td><td><asp:Label ID="cdon" runat="server" /></td></tr>
<tr><td>Persits.MailSender</td><td><asp:Label ID="pers" runat="server" /></td></tr>
<tr><td>SMTPsvg.Mailer</td><td><asp:Label ID="smtp" runat="server" /></td></tr>
<tr><td>SmtpMail</td><td><asp:Label ID="smtpmail" runat="server" /></td></tr>
<tr><td>其它组件</td><td><asp:TextBox ID="classname" runat="server" /> <asp:Button ID="classsub" runat="server" Text="检测" /> <asp:Label ID="classinfo" runat="server" /></td></tr>
</table>
<h3>运行速度</h3>
<table>
<tr><td>本页信息读取</td><td><asp:Label ID="timerun" runat="server" /></td></tr>
<tr><td>1000万次加法</td><td><asp:Label ID="timetol" runat="server" /></td></tr>
<tr><td>100万次乘法</td><td><asp:Label ID="timekai" runat="server" /></td></tr>
</table>
</form>
</body>
</html>
