<%@ Page Language="C#" Inherits="Webdisk.myfriendadd" AutoEventWireup="false" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>谁加了我</title><script type="text/javascript">function over(o){}</script></head>
<body>
<form id="Form1" method="post" runat="server">
<div><a href="myfriend.aspx">我的好友</a> | <a href="myfriendadd.aspx">谁加了我</a> | <a href="search_user.aspx">查找用户</a></div>
<div>用户名：<input type="text" id="key" runat="server" /> <input type="submit" id="Button2" runat="server" value="查找" /></div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" Width="100%">
<Columns>
<asp:BoundColumn DataField="id" HeaderText="ID" />
<asp:TemplateColumn HeaderText="用户"><ItemTemplate><a href='userinfo.aspx?username=<%# Server.UrlEncode(Convert.ToString(DataBinder.Eval(Container.DataItem,"UserName"))) %>' target="_blank"><%# DataBinder.Eval(Container.DataItem,"UserName") %></a></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="短消息"><ItemTemplate><a href='sms_input.aspx?username=<%# Server.UrlEncode(Convert.ToString(DataBinder.Eval(Container.DataItem,"UserName"))) %>'>发短消息</a></ItemTemplate></asp:TemplateColumn>
<asp:ButtonColumn CommandName="Delete" Text="删除" HeaderText="删除" />
</Columns>
</asp:DataGrid>
<webdiyer:AspNetPager ID="Pager" runat="server" />
</form>
</body>
</html>
