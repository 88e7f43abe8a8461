<%@ Page Language="C#" AutoEventWireup="false" %>
<%@ Register TagPrefix="uc" TagName="login1" Src="login1.ascx" %>
<%@ Register TagPrefix="uc" TagName="template" Src="template/login.ascx" %>
<html>
<head><title>用户登录</title></head>
<body>
<form id="Form1" method="post" runat="server">
<uc:template ID="template1" runat="server" />
<uc:login1 ID="login1" runat="server" />
</form>
</body>
</html>
