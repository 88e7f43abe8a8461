<%@ Page Language="C#" Inherits="Webdisk.openpass" AutoEventWireup="false" %>
<html>
<head><title>输入访问密码</title>
<script type="text/javascript">
function ok() { window.returnValue = document.getElementById('pass').value; window.close(); return false; }
</script>
</head>
<body>
<form id="Form1" method="post" runat="server" onsubmit="return ok()">
<asp:Label ID="Label1" runat="server" /> 需要访问密码<br />
<input type="password" id="pass" name="pass" />
<input type="button" value="确定" onclick="ok()" />
<input type="button" value="取消" onclick="window.close()" />
</form>
</body>
</html>
