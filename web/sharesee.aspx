<%@ Page Language="C#" Inherits="Webdisk.sharesee" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>我的共享</title>
<script type="text/javascript">
function over(o) {}
function sel() {
  var s = "", a = document.getElementsByName("chk");
  for (var i = 0; i < a.length; i++) if (a[i].checked) s += "," + a[i].value;
  document.getElementById("HdnSelectedValues").value = s;
}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<div><a href="sharesee.aspx?type=1">共享的目录</a> | <a href="sharesee.aspx?type=2">共享的文件</a></div>
<input type="hidden" id="HdnSelectedValues" runat="server" />
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="False" AllowSorting="True">
<Columns>
<asp:TemplateColumn>
<ItemTemplate><input type="checkbox" name="chk" onclick="sel()" value='<%# Convert.ToString(DataBinder.Eval(Container.DataItem, "Postion")) + Convert.ToString(DataBinder.Eval(Container.DataItem, "DirName")) + Convert.ToString(DataBinder.Eval(Container.DataItem, "FileName")) %>' /></ItemTemplate>
</asp:TemplateColumn>
<asp:BoundColumn DataField="Postion" HeaderText="位置" SortExpression="Postion" />
<asp:BoundColumn DataField="DirName" HeaderText="目录" SortExpression="DirName" />
<asp:BoundColumn DataField="FileName" HeaderText="文件" SortExpression="FileName" />
<asp:TemplateColumn HeaderText="密码">
<ItemTemplate><%# showpass(Convert.ToString(DataBinder.Eval(Container.DataItem, "OpenPass"))) %></ItemTemplate>
</asp:TemplateColumn>
<asp:TemplateColumn HeaderText="共享方式" SortExpression="Share">
<ItemTemplate><%# showtype(Convert.ToString(DataBinder.Eval(Container.DataItem, "Share"))) %></ItemTemplate>
</asp:TemplateColumn>
<asp:TemplateColumn HeaderText="添加">
<ItemTemplate><%# show(Convert.ToString(DataBinder.Eval(Container.DataItem, "AddFile"))) %></ItemTemplate>
</asp:TemplateColumn>
<asp:TemplateColumn HeaderText="修改">
<ItemTemplate><%# show(Convert.ToString(DataBinder.Eval(Container.DataItem, "EditFile"))) %></ItemTemplate>
</asp:TemplateColumn>
<asp:TemplateColumn HeaderText="删除">
<ItemTemplate><%# show(Convert.ToString(DataBinder.Eval(Container.DataItem, "DelFile"))) %></ItemTemplate>
</asp:TemplateColumn>
<asp:TemplateColumn HeaderText="置顶" SortExpression="UserTop">
<ItemTemplate><%# show(Convert.ToString(DataBinder.Eval(Container.DataItem, "UserTop"))) %></ItemTemplate>
</asp:TemplateColumn>
<asp:TemplateColumn HeaderText="推荐" SortExpression="UserGood">
<ItemTemplate><%# show(Convert.ToString(DataBinder.Eval(Container.DataItem, "UserGood"))) %></ItemTemplate>
</asp:TemplateColumn>
<asp:ButtonColumn Text="设置" CommandName="Edit" />
<asp:ButtonColumn Text="取消共享" CommandName="Delete" />
</Columns>
</asp:DataGrid>
<webdiyer:AspNetPager ID="Pager" runat="server" />
<div><input type="submit" id="Submit1" runat="server" value="设置所选" />
<input type="submit" id="Button3" runat="server" value="取消所选共享" />
<input type="submit" id="top" runat="server" value="置顶" /><input type="submit" id="untop" runat="server" value="取消置顶" />
<input type="submit" id="good" runat="server" value="推荐" /><input type="submit" id="ungood" runat="server" value="取消推荐" /></div>
</form>
</body>
</html>
