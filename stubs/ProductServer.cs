// Stand-in for the product server, on this machine only: the config path answers with product-config.xml,
// the licence path always refuses, and every other path is a plain page (the help and website links).
using System;
using System.IO;
using System.Net;
using System.Text;
using App.Strings;

namespace Stubs
{
	static class ProductServer
	{
		static void Answer(HttpListenerContext context, string config) {
			string url = context.Request.Url.GetLeftPart(UriPartial.Path);
			Console.WriteLine(context.Request.HttpMethod + " " + url);
			string body = "<html><body>" + WebUtility.HtmlEncode(url) + "</body></html>";
			if (url == StringTable.GetString19()) body = config;
			else if (url == StringTable.GetString647()) {
				context.Response.StatusCode = 403;
				body = "";
			}
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			context.Response.ContentLength64 = bytes.Length;
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}
		static void Main() {
			string config = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "product-config.xml"));
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://localhost:" + StringTable.ProductPort + "/");
			listener.Start();
			while (true) {
				HttpListenerContext context = listener.GetContext();
				try {
					Answer(context, config);
				} catch (Exception e) {
					Console.WriteLine(e.Message);
				}
			}
		}
	}
}
