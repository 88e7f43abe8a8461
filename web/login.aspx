<%@ Page Language="C#" AutoEventWireup="false" %>
<%@ Register TagPrefix="uc" TagName="login1" Src="login1.ascx" %>
<html>
<head><title>用户登录</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:login1 ID="login1" runat="server" />
</form>
</body>
</html>
