<%@ Page Language="C#" Inherits="Webdisk.user_ly" AutoEventWireup="false" %>
<%@ Register TagPrefix="webdiyer" Namespace="Wuqi.Webdiyer" Assembly="Webdisk" %>
<html>
<head><title>留言管理</title>
<script type="text/javascript">
function sel(){var v='';var c=document.getElementsByName('chk');for(var i=0;i<c.length;i++){if(c[i].checked)v+=','+c[i].value;}document.getElementById('HdnSelectedValues').value=v;}
function selall(){var c=document.getElementsByName('chk');for(var i=0;i<c.length;i++){c[i].checked=true;}sel();}
</script>
</head>
<body>
<form id="Form1" method="post" runat="server">
<h3>留言管理</h3>
<asp:DataList ID="DataList" runat="server" Width="100%">
<ItemTemplate>
<div><input type="checkbox" name="chk" value='<%# DataBinder.Eval(Container.DataItem,"id") %>' onclick="sel()" />
<b><%# DataBinder.Eval(Container.DataItem,"ly_user") %></b> <%# DataBinder.Eval(Container.DataItem,"ly_time") %>
<a href="#" onclick="window.open('ly_reply.aspx?id=<%# DataBinder.Eval(Container.DataItem,"id") %>','ly_reply','width=460,height=300,resizable=1');return false;">回复</a>
<a href='user_ly.aspx?id=<%# DataBinder.Eval(Container.DataItem,"id") %>' onclick="return confirm('确定删除吗？');">删除</a></div>
<div><%# ShowContent(Convert.ToString(DataBinder.Eval(Container.DataItem,"ly_content"))) %><%# ShowReply(Convert.ToString(DataBinder.Eval(Container.DataItem,"ly_reply"))) %></div>
<hr />
</ItemTemplate>
</asp:DataList>
<webdiyer:AspNetPager ID="Pager" runat="server" />
<div>
<input type="hidden" id="HdnSelectedValues" runat="server" />
<input type="button" id="Button1" runat="server" value="全选" onclick="selall()" />
<input type="submit" id="Submit1" runat="server" value="删除选中" onclick="sel();" />
</div>
<div style="display:none">
<asp:Label ID="gg" runat="server" />
<input type="text" id="ly_user" runat="server" />
<textarea id="ly_content" runat="server"></textarea>
<asp:Image ID="Image1" runat="server" AlternateText="" />
<input type="text" id="Text1" runat="server" />
<input type="hidden" id="Hiduser" runat="server" />
</div>
</form>
</body>
</html>
