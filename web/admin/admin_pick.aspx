<%@ Page Language="C#" Inherits="Webdisk.admin_pick" EnableEventValidation="false" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>提取码管理</title>
<script type="text/javascript">
var CalendarWebControl={show:function(){}};
function sel(){var v='';var c=document.getElementsByName('chk');for(var i=0;i<c.length;i++){if(c[i].checked)v+=','+c[i].value;}document.getElementById('HdnSelectedValues').value=v;}
function selall(b){var c=document.getElementsByName('chk');for(var i=0;i<c.length;i++){c[i].checked=b;}sel();}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>提取码管理</h3>
<div>用户名：<asp:TextBox ID="key" runat="server" /> <asp:Button ID="Button2" runat="server" Text="查找" /></div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" AllowSorting="true" Width="100%">
<Columns>
<asp:TemplateColumn><HeaderTemplate><input type="checkbox" onclick="selall(this.checked)" /></HeaderTemplate><ItemTemplate><input type="checkbox" name="chk" value='<%# DataBinder.Eval(Container.DataItem,"id") %>' onclick="sel()" /></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="UserName" HeaderText="用户" SortExpression="UserName" />
<asp:TemplateColumn HeaderText="位置" SortExpression="Postion"><ItemTemplate><%# Server.HtmlEncode(Convert.ToString(DataBinder.Eval(Container.DataItem,"Postion"))) %></ItemTemplate></asp:TemplateColumn>
<asp:TemplateColumn HeaderText="文件" SortExpression="FileName"><ItemTemplate><%# Server.HtmlEncode(Convert.ToString(DataBinder.Eval(Container.DataItem,"FileName"))) %></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="PickCode" HeaderText="提取码" SortExpression="PickCode" />
<asp:BoundColumn DataField="PickTime" HeaderText="时间" SortExpression="PickTime" />
</Columns>
</asp:DataGrid>
<webdiyer:AspNetPager ID="Pager" runat="server" />
<input type="hidden" id="HdnSelectedValues" runat="server" />
<div>
<asp:Button ID="btncancel" runat="server" Text="取消提取码" />
<asp:Button ID="btndel" runat="server" Text="删除文件" />
</div>
<div>删除此时间之前的提取码：<asp:TextBox ID="enddate" runat="server" /> <asp:Button ID="Button1" runat="server" Text="删除" /></div>
</form>
</body>
</html>
