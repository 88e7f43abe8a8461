<%@ Page Language="C#" Inherits="Webdisk.showpic" %>
<html>
<head><title><%= Server.HtmlEncode(Request["filename"]) %></title></head>
<body>
<form id="Form1" method="post" runat="server">
<% if (!string.IsNullOrEmpty(link1)) { %>
<div><img src="<%= link1 %>" alt="<%= Server.HtmlEncode(Request["filename"]) %>" /></div>
<div><%= editpic %></div>
<% } %>
<% if (!string.IsNullOrEmpty(link2)) { %>
<div><embed src="<%= link2 %>" autostart="true" width="400" height="300"></embed></div>
<div><a href="<%= link2 %>">下载</a></div>
<% } %>
<% if (!string.IsNullOrEmpty(link3)) { %>
<div><embed src="<%= link3 %>" width="550" height="400"></embed></div>
<div><a href="<%= link3 %>">下载</a></div>
<% } %>
<% if (showtxt != null) { %>
<div><%= showtxt %></div>
<% } %>
</form>
</body>
</html>
