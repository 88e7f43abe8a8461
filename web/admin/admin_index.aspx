<%@ Page Language="C#" %>
<html>
<head><title>网站管理</title></head>
<frameset rows="120,*">
<frame name="top" src="front_Top.aspx" />
<frame name="main" src="admin_main.aspx" />
</frameset>
</html>
