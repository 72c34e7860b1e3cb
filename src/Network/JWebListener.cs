/*
 * Runs a small HTTP server on the given port for every host name. A background loop accepts
 * requests one at a time and handles each on its own task. POST requests go to ReadDataPost and
 * all others to ReadDataGet; subclasses override these, and the status they return is sent as both
 * code and body.
 */
using System;
using System.Net;
using System.Threading.Tasks;
using System.Text;

namespace Zensator.Network
{
	public class JWebListener
	{
		protected HttpListener _http_listener;

		public bool StartHttpListener(int port)
		{
			_http_listener = new HttpListener();
			_http_listener.Prefixes.Add(string.Format("http://*:{0}/", port));

			try
			{
				ServicePointManager.DefaultConnectionLimit = 30;
				_http_listener.Start();
			}
			catch (HttpListenerException ex)
			{
				JLogger.Write_NOTICE("Server Start Fail.");
				JLogger.Write_NOTICE("Please check administrator rights or port numbers.");
				JLogger.Write_NOTICE(ex.ToString());
				// Console.Read blocks here until console input arrives, so a failed start waits
				// before returning false.
				Console.Read();
				return false;
			}

			Task.Run(() =>
			{
				while (true)
				{
					// GetContext blocks until the next request arrives; handing it to a new task
					// lets the loop accept again at once.
					var ctx = _http_listener.GetContext();       
					Task.Run(async () =>
					{
						HttpStatusCode res;

						try
						{
							if (ctx.Request.HttpMethod == "POST")
								res = await ReadDataPost(ctx);
							else
								res = ReadDataGet(ctx);
						}
						catch (Exception ex)
						{
							// A failed handler still answers, so the client is not left waiting.
							JLogger.Write_ERROR(ex.ToString());
							res = HttpStatusCode.InternalServerError;
						}

						// The body is the enum name: OK sends "OK", two bytes, with status 200.
						var sendBytes = Encoding.UTF8.GetBytes(res.ToString());

						ctx.Response.StatusCode = (int)res;
						ctx.Response.ContentEncoding = Encoding.UTF8;
						ctx.Response.ContentLength64 = sendBytes.Length;
						ctx.Response.OutputStream.Write(sendBytes, 0, sendBytes.Length);
						ctx.Response.OutputStream.Close();
						ctx.Response.Close();
					});
				}
			});
			return true;
		}

		protected virtual HttpStatusCode ReadDataGet(HttpListenerContext ctx)
		{
			return HttpStatusCode.OK;
		}

		protected virtual async Task<HttpStatusCode> ReadDataPost(HttpListenerContext ctx)
		{
			return await Task.Run(() =>
			{
				return HttpStatusCode.OK;
			});
		}

		public class Document : Attribute
		{
			public string Name;
			public Document(string s) { Name = s; }
		}
	}
}
