<%@ Page Language="C#" Inherits="Webdisk.allshare" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>共享文件</title>
<script type="text/javascript">
function over(o) {}
function show(tips, flag, url) {}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<div>好友 <asp:DropDownList ID="friend" runat="server" AutoPostBack="true" />
分类 <asp:DropDownList ID="kind1" runat="server" AutoPostBack="true" /><asp:DropDownList ID="kind2" runat="server" AutoPostBack="true" />
文件名 <input type="text" id="key" runat="server" /> <input type="submit" id="Submit2" runat="server" value="搜索" />
<asp:Button ID="Button2" runat="server" Text="搜索" Visible="false" /></div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="False" AllowSorting="True">
<Columns>
<asp:TemplateColumn>
<ItemTemplate><%# ShowType(Convert.ToString(DataBinder.Eval(Container.DataItem, "FileExt"))) %></ItemTemplate>
</asp:TemplateColumn>
<asp:TemplateColumn HeaderText="文件名" SortExpression="FileName">
<ItemTemplate><%# ShowFileName(Convert.ToString(DataBinder.Eval(Container.DataItem, "FileName")), Convert.ToString(DataBinder.Eval(Container.DataItem, "UserName")) + Convert.ToString(DataBinder.Eval(Container.DataItem, "Postion")), Convert.ToString(DataBinder.Eval(Container.DataItem, "top")), Convert.ToString(DataBinder.Eval(Container.DataItem, "good")), Convert.ToString(DataBinder.Eval(Container.DataItem, "note"))) %></ItemTemplate>
</asp:TemplateColumn>
<asp:BoundColumn DataField="UserName" HeaderText="共享者" SortExpression="UserName" />
<asp:TemplateColumn HeaderText="大小" SortExpression="FileSize">
<ItemTemplate><%# ShowSize(Convert.ToString(DataBinder.Eval(Container.DataItem, "FileSize"))) %></ItemTemplate>
</asp:TemplateColumn>
<asp:BoundColumn DataField="LastTime" HeaderText="时间" SortExpression="LastTime" />
<asp:TemplateColumn HeaderText="目录">
<ItemTemplate><%# ShowOther(Convert.ToString(DataBinder.Eval(Container.DataItem, "UserName")) + Convert.ToString(DataBinder.Eval(Container.DataItem, "Postion"))) %></ItemTemplate>
</asp:TemplateColumn>
</Columns>
</asp:DataGrid>
<webdiyer:AspNetPager ID="Pager" runat="server" />
</form>
</body>
</html>
