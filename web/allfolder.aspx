<%@ Page Language="C#" Inherits="Webdisk.allfolder" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>共享目录</title>
<script type="text/javascript">function over(o) {}</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<div>好友 <asp:DropDownList ID="friend" runat="server" AutoPostBack="true" />
分类 <asp:DropDownList ID="kind1" runat="server" AutoPostBack="true" /><asp:DropDownList ID="kind2" runat="server" AutoPostBack="true" />
目录名 <input type="text" id="key" runat="server" /> <input type="submit" id="Submit2" runat="server" value="搜索" />
<asp:Button ID="Button2" runat="server" Text="搜索" Visible="false" /></div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="False" AllowSorting="True">
<Columns>
<asp:BoundColumn DataField="UserName" HeaderText="共享者" SortExpression="UserName" />
<asp:BoundColumn DataField="Postion" Visible="False" />
<asp:BoundColumn DataField="DirName" Visible="False" />
<asp:TemplateColumn HeaderText="位置" SortExpression="Postion"><ItemTemplate><%# Server.HtmlEncode(Convert.ToString(DataBinder.Eval(Container.DataItem, "Postion"))) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="目录" SortExpression="DirName"><ItemTemplate><%# Server.HtmlEncode(Convert.ToString(DataBinder.Eval(Container.DataItem, "DirName"))) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="说明">
<ItemTemplate><%# showdir(Convert.ToString(DataBinder.Eval(Container.DataItem, "DirName")), Convert.ToString(DataBinder.Eval(Container.DataItem, "top")), Convert.ToString(DataBinder.Eval(Container.DataItem, "good")), Convert.ToString(DataBinder.Eval(Container.DataItem, "note")), Convert.ToString(DataBinder.Eval(Container.DataItem, "OpenPass")) != "" ? "1" : "") %></ItemTemplate>
</asp:TemplateColumn>
<asp:BoundColumn DataField="LastTime" HeaderText="时间" SortExpression="LastTime" />
<asp:ButtonColumn Text="查看" CommandName="see" />
</Columns>
</asp:DataGrid>
<webdiyer:AspNetPager ID="Pager" runat="server" />
</form>
</body>
</html>
