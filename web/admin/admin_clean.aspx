<%@ Page Language="C#" Inherits="Webdisk.admin_clean" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<html>
<head><title>空间清理</title>
<script type="text/javascript">var CalendarWebControl={show:function(){}};</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>空间清理</h3>
<h4>清理无用的用户目录（没有对应用户的目录）</h4>
<div>存储区：<asp:DropDownList ID="team" runat="server" /> <asp:Button ID="Submit1" runat="server" Text="清理" /></div>
<h4>清理无效的文件记录（文件已不存在）</h4>
<div>存储区：<asp:DropDownList ID="team1" runat="server" />
时间：<asp:TextBox ID="updatedate" runat="server" /> 至 <asp:TextBox ID="updatedate1" runat="server" />
<asp:Button ID="Submit2" runat="server" Text="清理" /></div>
<h4>清空临时目录</h4>
<div><asp:Button ID="Submit3" runat="server" Text="清理" /></div>
</form>
</body>
</html>
