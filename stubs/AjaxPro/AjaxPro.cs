// Stand-in for AjaxPro (AjaxPro.NET: server methods callable from JavaScript). Utility.RegisterTypeForAjax writes a client
// script on the current page defining, for each [AjaxMethod] method, <Full.Type.Name>.<method>(args..., callback) and the
// short <ClassName>.<method>; the call POSTs the arguments as a JSON object (method name in the query and the X-AjaxPro-Method header)
// to ajaxpro/<Full.Type.Name>,Webdisk.ashx?method=<method>. AjaxHandlerFactory (registered in Web.config for ajaxpro/*.ashx) finds the type
// in this assembly, invokes the method with the arguments converted to its parameter types, with the session the
// attribute asks for, and answers JSON {"value":result} or {"error":{"Message":...}}; the callback gets that object.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;
using System.Web.SessionState;
using System.Web.UI;

namespace AjaxPro
{
	/// <summary>
	/// Only None and ReadWrite exist in this stub; AjaxPro also has Read, which gives a method
	/// read-only access to the session.
	/// </summary>
	public enum HttpSessionStateRequirement
	{
		None,
		ReadWrite
	}

	[AttributeUsage(AttributeTargets.Method)]
	public class AjaxMethodAttribute : Attribute
	{
		private HttpSessionStateRequirement requireSessionState = HttpSessionStateRequirement.None;

		/// <summary>
		/// This stub has only this constructor, so every use must name a session requirement;
		/// AjaxPro also accepts a bare [AjaxMethod], which runs without the session.
		/// </summary>
		public AjaxMethodAttribute(HttpSessionStateRequirement requireSessionState)
		{
			this.requireSessionState = requireSessionState;
		}

		public HttpSessionStateRequirement RequireSessionState
		{
			get { return requireSessionState; }
		}
	}

	public class Utility
	{
		public static void RegisterTypeForAjax(Type type)
		{
			Page page = HttpContext.Current.Handler as Page;
			if (page == null)
				return;
			JavaScriptSerializer json = new JavaScriptSerializer();
			string url = VirtualPathUtility.ToAbsolute("~/ajaxpro/" + type.FullName + "," + type.Assembly.GetName().Name + ".ashx");
			StringBuilder js = new StringBuilder();
			js.Append("function AjaxPro_invoke(url,method,args,callback){var x=new XMLHttpRequest();x.open('POST',url+'?method='+encodeURIComponent(method),callback!=null);");
			js.Append("x.setRequestHeader('Content-Type','application/json; charset=utf-8');x.setRequestHeader('X-AjaxPro-Method',method);");
			js.Append("var done=function(){var r;try{r=JSON.parse(x.responseText);}catch(e){r={error:{Message:x.responseText}};}return r;};");
			js.Append("if(callback!=null){x.onreadystatechange=function(){if(x.readyState==4)callback(done());};x.send(JSON.stringify(args));return null;}");
			js.Append("x.send(JSON.stringify(args));return done();}\n");
			// 命名空间对象，如 Webdisk.ftpupload
			string[] parts = type.FullName.Split('.');
			string name = "";
			for (int i = 0; i < parts.Length; i++)
			{
				name = i == 0 ? parts[0] : name + "." + parts[i];
				js.Append((i == 0 ? "var " : "") + name + "=" + name + "||{};\n");
			}
			foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
			{
				if (m.GetCustomAttributes(typeof(AjaxMethodAttribute), true).Length == 0)
					continue;
				ParameterInfo[] ps = m.GetParameters();
				StringBuilder names = new StringBuilder();
				StringBuilder args = new StringBuilder();
				foreach (ParameterInfo p in ps)
				{
					names.Append(p.Name + ",");
					if (args.Length > 0) args.Append(",");
					args.Append(json.Serialize(p.Name) + ":" + p.Name);
				}
				js.Append(name + "." + m.Name + "=function(" + names + "callback){return AjaxPro_invoke(" + json.Serialize(url) + "," + json.Serialize(m.Name) + ",{" + args + "},callback||null);};\n");
			}
			if (parts.Length > 1)
				js.Append("if(typeof " + type.Name + "=='undefined'){var " + type.Name + "=" + name + ";}\n");
			// The whole proxy goes into the page as one inline script block; AjaxPro instead adds
			// script tags whose src points at its ajaxpro handlers (prototype, core, converter and
			// one for each registered type).
			page.ClientScript.RegisterClientScriptBlock(typeof(Utility), type.FullName, js.ToString(), true);
		}
	}

	public class AjaxHandlerFactory : IHttpHandlerFactory
	{
		public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
		{
			// 地址形如 .../ajaxpro/Webdisk.ftpupload,Webdisk.ashx
			string file = VirtualPathUtility.GetFileName(context.Request.FilePath);
			if (file.EndsWith(".ashx", StringComparison.OrdinalIgnoreCase))
				file = file.Substring(0, file.Length - 5);
			int comma = file.IndexOf(',');
			// The part after the comma is dropped and only this assembly is searched, so a type
			// from another assembly gives 404; AjaxPro loads the type by the assembly name in the
			// path.
			string typeName = comma == -1 ? file : file.Substring(0, comma);
			Type type = typeof(AjaxHandlerFactory).Assembly.GetType(typeName);
			if (type == null)
				throw new HttpException(404, "Type not found: " + typeName);

			string methodName = context.Request.Headers["X-AjaxPro-Method"];
			if (string.IsNullOrEmpty(methodName))
				methodName = context.Request.QueryString["method"];
			MethodInfo method = null;
			foreach (MethodInfo m in type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static))
			{
				if (m.Name == methodName && m.GetCustomAttributes(typeof(AjaxMethodAttribute), true).Length > 0)
				{
					method = m;
					break;
				}
			}
			if (method == null)
				throw new HttpException(404, "Method not found: " + methodName);

			AjaxMethodAttribute attr = (AjaxMethodAttribute)method.GetCustomAttributes(typeof(AjaxMethodAttribute), true)[0];
			if (attr.RequireSessionState == HttpSessionStateRequirement.ReadWrite)
				return new AjaxSessionHandler(type, method);
			return new AjaxHandler(type, method);
		}

		public void ReleaseHandler(IHttpHandler handler)
		{
		}
	}

	public class AjaxHandler : IHttpHandler
	{
		private Type type;
		private MethodInfo method;

		public AjaxHandler(Type type, MethodInfo method)
		{
			this.type = type;
			this.method = method;
		}

		public bool IsReusable
		{
			get { return false; }
		}

		public void ProcessRequest(HttpContext context)
		{
			JavaScriptSerializer json = new JavaScriptSerializer();
			string answer;
			try
			{
				// 参数是 JSON 对象；也接受普通的表单或查询字段
				Dictionary<string, object> posted = new Dictionary<string, object>();
				if (context.Request.ContentType.StartsWith("application/json", StringComparison.OrdinalIgnoreCase))
				{
					string body;
					using (StreamReader reader = new StreamReader(context.Request.InputStream, Encoding.UTF8))
					{
						body = reader.ReadToEnd();
					}
					if (body.Trim() != "")
						posted = json.Deserialize<Dictionary<string, object>>(body);
				}
				ParameterInfo[] ps = method.GetParameters();
				object[] args = new object[ps.Length];
				for (int i = 0; i < ps.Length; i++)
				{
					object value;
					if (!posted.TryGetValue(ps[i].Name, out value))
						value = context.Request.Form[ps[i].Name] ?? context.Request.QueryString[ps[i].Name];
					if (value == null)
						args[i] = ps[i].ParameterType.IsValueType ? Activator.CreateInstance(ps[i].ParameterType) : null;
					else if (ps[i].ParameterType == typeof(string))
						args[i] = Convert.ToString(value);
					else
						args[i] = json.ConvertToType(value, ps[i].ParameterType);
				}
				object target = method.IsStatic ? null : Activator.CreateInstance(type);
				object result = method.Invoke(target, args);
				Dictionary<string, object> r = new Dictionary<string, object>();
				r["value"] = result;
				answer = json.Serialize(r);
			}
			catch (Exception ex)
			{
				if (ex is TargetInvocationException && ex.InnerException != null)
					ex = ex.InnerException;
				if (ex is System.Threading.ThreadAbortException)
					throw;
				Dictionary<string, object> error = new Dictionary<string, object>();
				error["Message"] = ex.Message;
				Dictionary<string, object> r = new Dictionary<string, object>();
				r["error"] = error;
				answer = json.Serialize(r);
			}
			context.Response.ContentType = "application/json";
			context.Response.Write(answer);
		}
	}

	public class AjaxSessionHandler : AjaxHandler, IRequiresSessionState
	{
		public AjaxSessionHandler(Type type, MethodInfo method) : base(type, method)
		{
		}
	}
}
