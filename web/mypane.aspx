<%@ Page Language="C#" Inherits="Webdisk.mypane" AutoEventWireup="false" %>
<html>
<head><title>共享文件</title>
<script type="text/javascript">function over(o){}function show(t,s,u){}</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<div>
<asp:LinkButton ID="Up_btn" runat="server" Text="上一级" />
<asp:LinkButton ID="GoRoot" runat="server" Text="根目录" />
<asp:LinkButton ID="Refresh" runat="server" Text="刷新" />
<asp:LinkButton ID="Search" runat="server" Text="搜索" />
<asp:LinkButton ID="imglist" runat="server" Text="缩略图" />
</div>
<div>位置：<%= Postion %> <asp:Label ID="labpostion" runat="server" />
<asp:TextBox ID="currentPathTxt" runat="server" ReadOnly="true" /><asp:ImageButton ID="GoButton" runat="server" AlternateText="转到" />
</div>
<div>排序：<asp:DropDownList ID="sort1" runat="server" AutoPostBack="true">
<asp:ListItem Value="name" Text="名称" />
<asp:ListItem Value="size" Text="大小" />
<asp:ListItem Value="update" Text="时间" />
<asp:ListItem Value="downcount" Text="下载次数" />
</asp:DropDownList><asp:DropDownList ID="sort2" runat="server" AutoPostBack="true">
<asp:ListItem Value="ASC" Text="升序" />
<asp:ListItem Value="DESC" Text="降序" />
</asp:DropDownList>
<asp:Panel ID="Panel1" runat="server">每行：<asp:DropDownList ID="sort3" runat="server" AutoPostBack="true">
<asp:ListItem Value="2" />
<asp:ListItem Value="3" />
<asp:ListItem Value="4" />
<asp:ListItem Value="5" />
<asp:ListItem Value="6" />
<asp:ListItem Value="7" />
<asp:ListItem Value="8" />
</asp:DropDownList></asp:Panel>
</div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" AllowSorting="true" Width="100%">
<PagerStyle Visible="false" />
<Columns>
<asp:TemplateColumn><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"pic") %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="名称" SortExpression="name"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"name") %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="大小" SortExpression="size"><ItemTemplate><%# ShowSize(Convert.ToInt64(DataBinder.Eval(Container.DataItem,"size"))) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="时间" SortExpression="update"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"update") %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="下载次数" SortExpression="downcount"><ItemTemplate><%# DataBinder.Eval(Container.DataItem,"downcount") %></ItemTemplate></asp:TemplateColumn>
</Columns>
</asp:DataGrid>
<asp:DataList ID="DataList" runat="server" RepeatDirection="Horizontal">
<ItemTemplate><div><%# DataBinder.Eval(Container.DataItem,"link") %></div><div><%# DataBinder.Eval(Container.DataItem,"newname") %></div></ItemTemplate>
</asp:DataList>
<asp:Panel ID="Panel3" runat="server" Visible="false">没有图片文件</asp:Panel>
<div>
<asp:ImageButton ID="ImageButton3" runat="server" CommandArgument="0" AlternateText="首页" />
<asp:ImageButton ID="ImageButton1" runat="server" CommandArgument="prev" AlternateText="上一页" />
<asp:ImageButton ID="ImageButton5" runat="server" CommandArgument="next" AlternateText="下一页" />
<asp:ImageButton ID="ImageButton4" runat="server" CommandArgument="last" AlternateText="尾页" />
<asp:Label ID="lblCurrentIndex" runat="server" /> <asp:Label ID="lblPageCount" runat="server" />
</div>
<div><asp:Label ID="info" runat="server" /></div>
<div><%= adv6 %></div>
<div style="display:none">
<asp:PlaceHolder ID="imagesHolder" runat="server" />
<asp:Label ID="MessageLbl" runat="server" />
<asp:ImageButton ID="Imagebutton2" runat="server" AlternateText="" />
<asp:Label ID="lblsize" runat="server" />
<asp:CheckBox ID="CheckBox1" runat="server" />
<asp:CheckBox ID="CheckBox2" runat="server" />
<img id="IMG1" runat="server" alt="" />
<input type="hidden" id="cmd" runat="server" />
<input type="hidden" id="pathurl" runat="server" />
<input type="hidden" id="temp" runat="server" />
<input type="hidden" id="HdnSelectedValues" runat="server" />
</div>
</form>
</body>
</html>
