<%@ Page Language="C#" Inherits="Webdisk.right" AutoEventWireup="false" %>
<html>
<head><link rel="stylesheet" type="text/css" href="<%= Webdisk.xml.GetStyle() %>" /><title><%= titlestr %></title></head>
<body>
<form id="Form1" method="post" runat="server">
<%= newmail %>
<table>
<tr><td>用户</td><td><asp:Label ID="curruser" runat="server" /><asp:Label ID="curruser1" runat="server" /></td></tr>
<tr><td>级别</td><td><asp:Label ID="currlevel" runat="server" /></td></tr>
<tr><td>到期时间</td><td><asp:Label ID="enddate" runat="server" /></td></tr>
<tr><td>空间大小</td><td><asp:Label ID="totalspace" runat="server" /></td></tr>
<tr><td>已用空间</td><td><asp:Label ID="lblsize" runat="server" />
<img id="IMG1" runat="server" src="pics/bar.gif" height="10" alt="" /> <asp:Label ID="per" runat="server" />%</td></tr>
<tr><td>文件数</td><td><asp:Label ID="filecount" runat="server" /></td></tr>
<tr><td>文件夹数</td><td><asp:Label ID="dircount" runat="server" /></td></tr>
<tr><td>单文件上传限制</td><td><asp:Label ID="uploadsize" runat="server" /></td></tr>
<tr><td>推荐链接</td><td><a href="<%= url %>" target="_blank"><%= url %></a></td></tr>
</table>
<asp:DataList ID="DataList" runat="server">
<HeaderTemplate>公告</HeaderTemplate>
<ItemTemplate><a href='gg_show.aspx?id=<%# DataBinder.Eval(Container.DataItem,"id") %>' target="_blank"><%# DataBinder.Eval(Container.DataItem,"title") %></a> <%# DataBinder.Eval(Container.DataItem,"datetime") %></ItemTemplate>
</asp:DataList>
<%= adv2 %>
</form>
</body>
</html>
