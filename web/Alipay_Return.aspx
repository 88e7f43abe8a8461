<%@ Page Language="C#" Inherits="Webdisk.Alipay_Return" %>
<html>
<head><title>支付结果</title></head>
<body>
<div><a href="right.aspx">返回</a></div>
</body>
</html>
