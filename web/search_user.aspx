<%@ Page Language="C#" Inherits="Webdisk.search_user" AutoEventWireup="false" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>查找用户</title><script type="text/javascript">function over(o){}</script></head>
<body>
<form id="Form1" method="post" runat="server">
<asp:Panel ID="Panel1" runat="server">
用户名：<input type="text" id="key" runat="server" /> <asp:CheckBox ID="mo" runat="server" Text="模糊查找" />
<input type="submit" id="Submit2" runat="server" value="查找" />
<asp:Button ID="Button2" runat="server" Text="查找" Visible="false" />
</asp:Panel>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" AllowSorting="true" Width="100%">
<Columns>
<asp:TemplateColumn HeaderText="用户名" SortExpression="uusername"><ItemTemplate><a href='userinfo.aspx?username=<%# Server.UrlEncode(Convert.ToString(DataBinder.Eval(Container.DataItem,"uusername"))) %>' target="_blank"><%# DataBinder.Eval(Container.DataItem,"uusername") %></a></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="level" HeaderText="用户组" />
<asp:BoundColumn DataField="regdate" HeaderText="注册时间" SortExpression="regdate" />
<asp:TemplateColumn HeaderText="操作"><ItemTemplate><a href='userinfo.aspx?username=<%# Server.UrlEncode(Convert.ToString(DataBinder.Eval(Container.DataItem,"uusername"))) %>' target="_blank">资料/加为好友</a>
<a href='sms_input.aspx?username=<%# Server.UrlEncode(Convert.ToString(DataBinder.Eval(Container.DataItem,"uusername"))) %>'>发短消息</a></ItemTemplate></asp:TemplateColumn>
</Columns>
</asp:DataGrid>
<webdiyer:AspNetPager ID="Pager" runat="server" />
</form>
</body>
</html>
