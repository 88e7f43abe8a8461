<%@ Page Language="C#" Inherits="Webdisk.admin_ly" EnableEventValidation="false" %>
<%@ Register TagPrefix="uc" TagName="admin_check" Src="admin_check.ascx" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>留言管理</title>
<script type="text/javascript">
function sel(){var v='';var c=document.getElementsByName('chk');for(var i=0;i<c.length;i++){if(c[i].checked)v+=','+c[i].value;}document.getElementById('HdnSelectedValues').value=v;}
function selall(b){var c=document.getElementsByName('chk');for(var i=0;i<c.length;i++){c[i].checked=b;}sel();}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<uc:admin_check runat="server" ID="Admin_check1" />
<h3>留言管理</h3>
<div>空间用户：<input type="text" id="username" runat="server" />
时间：<input type="text" id="time1" runat="server" /> 至 <input type="text" id="time2" runat="server" />
<asp:Button ID="Button1" runat="server" Text="查找" /></div>
<div><input type="checkbox" onclick="selall(this.checked)" />全选</div>
<asp:DataList ID="DataList" runat="server" Width="100%">
<ItemTemplate>
<div><input type="checkbox" name="chk" value='<%# DataBinder.Eval(Container.DataItem,"id") %>' onclick="sel()" />
空间：<%# DataBinder.Eval(Container.DataItem,"username") %>
留言人：<%# DataBinder.Eval(Container.DataItem,"ly_user") %>
时间：<%# DataBinder.Eval(Container.DataItem,"ly_time") %>
<a href='admin_ly.aspx?id=<%# DataBinder.Eval(Container.DataItem,"id") %>'>删除</a></div>
<div><%# ShowContent(Convert.ToString(DataBinder.Eval(Container.DataItem,"ly_content"))) %><%# ShowReply(Convert.ToString(DataBinder.Eval(Container.DataItem,"ly_reply"))) %></div>
<hr />
</ItemTemplate>
</asp:DataList>
<webdiyer:AspNetPager ID="Pager" runat="server" />
<input type="hidden" id="HdnSelectedValues" runat="server" />
<div><asp:Button ID="Submit1" runat="server" Text="删除所选" /></div>
</form>
</body>
</html>
