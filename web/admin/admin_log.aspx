<%@ Page Language="C#" Inherits="Webdisk.admin_log" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>日志管理</title>
<script type="text/javascript">
function sel(){var v='';var c=document.getElementsByName('chk');for(var i=0;i<c.length;i++){if(c[i].checked)v+=','+c[i].value;}document.getElementById('HdnSelectedValues').value=v;}
function selall(b){var c=document.getElementsByName('chk');for(var i=0;i<c.length;i++){c[i].checked=b;}sel();}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>日志管理</h3>
<div>关键字：<input type="text" id="key" runat="server" />
<select id="type" runat="server">
<option value="0">全部</option>
<option value="1">位置</option>
<option value="2">操作</option>
<option value="3">IP</option>
<option value="4">操作人</option>
</select>
<asp:Button ID="Submit1" runat="server" Text="查找" /> <a href="admin_log.aspx">全部日志</a></div>
<asp:DataGrid ID="DataGrid" runat="server" AutoGenerateColumns="false" AllowSorting="true" Width="100%">
<Columns>
<asp:TemplateColumn><HeaderTemplate><input type="checkbox" onclick="selall(this.checked)" /></HeaderTemplate><ItemTemplate><input type="checkbox" name="chk" value='<%# DataBinder.Eval(Container.DataItem,"id") %>' onclick="sel()" /></ItemTemplate></asp:TemplateColumn>
<asp:BoundColumn DataField="actionpostion" HeaderText="位置" SortExpression="actionpostion" />
<asp:BoundColumn DataField="action" HeaderText="操作" SortExpression="action" />
<asp:BoundColumn DataField="actionuser" HeaderText="操作人" SortExpression="actionuser" />
<asp:BoundColumn DataField="ip" HeaderText="IP" SortExpression="ip" />
<asp:BoundColumn DataField="ActionTime" HeaderText="时间" SortExpression="ActionTime" />
</Columns>
</asp:DataGrid>
<webdiyer:AspNetPager ID="Pager" runat="server" />
<input type="hidden" id="HdnSelectedValues" runat="server" />
<div>
<asp:Button ID="btndel" runat="server" Text="删除选中" />
<asp:Button ID="btndelete" runat="server" Text="清空日志" OnClientClick="return confirm('确定要清空全部日志吗？');" />
</div>
</form>
</body>
</html>
