<%@ Page Language="C#" Inherits="Webdisk.myly" AutoEventWireup="false" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>留言</title></head>
<body>
<form id="Form1" method="post" runat="server">
<asp:DataList ID="DataList" runat="server" Width="100%">
<ItemTemplate>
<div><b><%# DataBinder.Eval(Container.DataItem,"ly_user") %></b> <%# DataBinder.Eval(Container.DataItem,"ly_time") %></div>
<div><%# ShowContent(Convert.ToString(DataBinder.Eval(Container.DataItem,"ly_content"))) %><%# ShowReply(Convert.ToString(DataBinder.Eval(Container.DataItem,"ly_reply"))) %></div>
<hr />
</ItemTemplate>
</asp:DataList>
<webdiyer:AspNetPager ID="Pager" runat="server" />
</form>
</body>
</html>
