<%@ Page Language="C#" Inherits="Webdisk.mystyle" AutoEventWireup="false" %>
<html>
<head><title>界面风格</title></head>
<body>
<form id="Form1" method="post" runat="server">
<asp:DataList ID="DataList" runat="server" RepeatColumns="4">
<ItemTemplate>
<img src='<%# DataBinder.Eval(Container.DataItem,"pic") %>' alt="" /><br />
<input type="radio" name="rad" value='<%# DataBinder.Eval(Container.DataItem,"id") %>' <%# check(DataBinder.Eval(Container.DataItem,"path").ToString()) %> /><%# DataBinder.Eval(Container.DataItem,"title") %>
</ItemTemplate>
</asp:DataList>
<input type="submit" id="Button1" runat="server" value="确定" />
</form>
</body>
</html>
