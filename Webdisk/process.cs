/*
 * Checks the host of the current request. Local and private-looking hosts only run GetKey. Other
 * hosts are cut down to their registered domain and sent to a remote endpoint: a reply of "0" ends
 * the response with a message, and other replies set Tools.isLength to "1". GetOutKey does the
 * same domain reduction and compares encrypted host forms with a field of the decrypted "key"
 * setting. All methods are static and read HttpContext.Current, so they need a live request.
 */
namespace Webdisk
{
	public class process
	{
		public process()
		{
		}
		

		public static void GetVerKey()
		{
			string domain = System.Web.HttpContext.Current.Request.Url.Authority;
			if (domain == "127.0.0.1" || domain.StartsWith("192.") || domain.StartsWith("172.") || domain == "localhost"
				|| domain.StartsWith("10.") || domain.StartsWith("11.") || domain.StartsWith("168."))
			{
				GetKey();
				return;
			}
			
			string por = "",dom="",tail="",host;
			int j;

			byte[] a;
			System.Net.HttpWebRequest request; 
			System.Net.HttpWebResponse response; 
			System.IO.Stream stream;
			int s;  

			int i,i1;
			i = domain.LastIndexOf(".");
			i1 = domain.LastIndexOf(":");
			if (i1 >= 0)
			{
				tail = domain.Substring(i , i1 - i);
			}
			else
			{
				tail = domain.Substring(i , domain.Length - i);
			}
			dom = domain.Remove(i , domain.Length - i);	
			i = dom.LastIndexOf(".") + 1;
			tail = domain.Substring(i , dom.Length - i) + tail;
			por = tail;

			if ((por == "com.cn") || (por == "net.cn")) 
			{ 
				host = domain.Remove(domain.Length-7,7) ;
				j = host.LastIndexOf(".");
				host = host.Substring(j+1,host.Length-(j+1)) + "."+ por ; 
				por = host;
			} 
					
			try 
			{  
				a = new byte[38192];  
				request =(System.Net.HttpWebRequest)System.Net.WebRequest.Create( 
					"http://license.example/checkio.asp?wz=" + por 
				);  
				response = (System.Net.HttpWebResponse)request.GetResponse();  
				stream = response.GetResponseStream();  
				// A single Read takes at most 38192 bytes, so only that first chunk of the reply
				// is compared with "0".
				s = stream.Read(a,0,a.Length);  

				if (System.Text.Encoding.Default.GetString(a,0,s)=="0") 
				{  
					stream.Close();  
					System.Web.HttpContext.Current.Response.Write(xml.GetStr("DAL/reg1"));  
					// Response.End raises a thread abort, which skips the isLength assignment
					// below. Network errors are swallowed by the empty catch and also leave
					// isLength unchanged.
					System.Web.HttpContext.Current.Response.End();  
				} 
				Webdisk.DBUtility.Tools.isLength ="1"; 
			}
			catch
			{ 
			} 
		}

		public static void GetKey()
		{
			// Throws if the "key" app setting is missing, because ToString is called on its value.
			string key =  Webdisk.DBUtility.Tools.Decrypt(System.Configuration.ConfigurationSettings.AppSettings["key"].ToString(),"IWEROWMF");
		}

		public static void GetOutKey(string key)
		{
			string domain = System.Web.HttpContext.Current.Request.Url.Authority;

			string ip = "",dom,sd;

			int i,i1;
			i = domain.LastIndexOf(".");
			i1 = domain.LastIndexOf(":");
			if (i1 < 0)
			{
				ip = domain.Substring(i , domain.Length - i);
			}
			else
			{
				ip = domain.Substring(i , i1 - i);
			}
			dom = domain.Remove(i ,domain.Length - i);	
			i = dom.LastIndexOf(".") + 1;
			ip = domain.Substring(i , dom.Length - i) + ip;

			if ((ip=="com.cn" ) || (ip=="net.cn" ))
			{
				// Unlike GetVerKey, this strips the port before removing the seven suffix
				// characters.
				i1 = domain.LastIndexOf(":");
				if (i1 > 0)
				{
					domain = domain.Substring(0, i1);
				}
				sd = domain.Remove(domain.Length-7,7);
				i = sd.LastIndexOf(".");
				sd = sd.Substring(i+1,sd.Length-(i+1)) + "."+ ip ;
				ip = sd;
			}

			string RegKey = Webdisk.DBUtility.Tools.Decrypt(System.Configuration.ConfigurationSettings.AppSettings["key"].ToString(),"IWEROWMF");
			// The third "|"-separated field is read below, so the decrypted setting must have at
			// least three fields.
			string[] str = RegKey.Split("|".ToCharArray());

			if (Webdisk.DBUtility.Tools.Encrypt(domain,key)!=str[2])
			{
				if (Webdisk.DBUtility.Tools.Encrypt("www." + domain,key)!=str[2])
				{
					if (Webdisk.DBUtility.Tools.Encrypt(ip,key)==str[2])
					{
					}
				}
			}
		}
	}
}
