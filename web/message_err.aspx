<%@ Page Language="C#" AutoEventWireup="false" %>
<% string info = Request.QueryString["info"]; string url = Request.QueryString["url"]; %>
<html>
<head><title>错误</title>
<% if (url != null && url != "") { %><meta http-equiv="refresh" content="3;url=<%= HttpUtility.HtmlAttributeEncode(url) %>" /><% } %>
</head>
<body>
<h3>错误</h3>
<p><%= Server.HtmlEncode(info) %></p>
<% if (url != null && url != "") { %><p><a href="<%= HttpUtility.HtmlAttributeEncode(url) %>">继续</a></p>
<% } else { %><p><a href="javascript:history.back()">返回</a></p><% } %>
</body>
</html>
