// Stands in for the game's web API server: an HTTP server on 127.0.0.1 that reads the client's
// form (data0, data1, data2), decrypts data2 with the game's own CryptAES and key, answers the
// request from the players' state in memory and sends {data1, data2} back the same way.
// Any other request (the CDN: asset bundles, audio) gets a blank file, whose checksum is 0. A sign-in on the
// Ralbenor pages (the sign-in service) comes as a plain form to ralbenor/signin.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Conversion;

namespace GameServer
{
	/// <summary>
	/// var server = Server.Start();            // port 0: a free port; Start(port, dataFile) for a set one
	/// WWW.serverAddress = server.Address;     // the client's API and CDN URLs go to it
	/// server.State ...                        // players, friendships and the error switches, for tests
	/// server.Dispose();
	/// </summary>
	public class Server : IDisposable
	{
		public ServerState State { get; private set; }
		public int Port { get; private set; }
		// scheme, host and port, for WWW.serverAddress
		public string Address { get { return "http://127.0.0.1:" + Port; } }

		readonly HttpListener listener = new HttpListener();
		readonly Handlers handlers;

		// port 0: a free port. dataFile: the master data and content file (default: GameServer.json beside this assembly).
		public static Server Start(int port = 0, string dataFile = null)
		{
			return new Server(port, dataFile ?? Path.Combine(Path.GetDirectoryName(typeof(Server).Assembly.Location), "GameServer.json"));
		}

		Server(int port, string dataFile)
		{
			State = new ServerState(dataFile);
			handlers = new Handlers(State);
			Port = port != 0 ? port : FreePort();
			listener.Prefixes.Add(Address + "/");
			listener.Start();
			new Thread(Listen) { IsBackground = true, Name = "GameServer" }.Start();
		}

		static int FreePort()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		void Listen()
		{
			while (listener.IsListening)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception) { return; }
				ThreadPool.QueueUserWorkItem(_ => Serve(context));
			}
		}

		void Serve(HttpListenerContext context)
		{
			byte[] body = new byte[0];
			try
			{
				if (context.Request.HttpMethod == "POST")
				{
					string api = context.Request.Url.AbsolutePath.Trim('/');
					var form = ReadForm(context.Request);
					if (api == "ralbenor/signin") lock (State) State.SignIn(form["uuid"], form["ralbenor_id"]);	// the Ralbenor pages, a plain form
					else body = Encoding.UTF8.GetBytes(Answer(api, form));
				}
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("GameServer: " + e);
				context.Response.StatusCode = 500;
			}
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
			context.Response.Close();
		}

		static Dictionary<string, string> ReadForm(HttpListenerRequest request)
		{
			var form = new Dictionary<string, string>();
			string text = new StreamReader(request.InputStream, Encoding.UTF8).ReadToEnd();
			foreach (string pair in text.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
			{
				string[] kv = pair.Split(new[] { '=' }, 2);
				form[Unescape(kv[0])] = kv.Length > 1 ? Unescape(kv[1]) : "";
			}
			return form;
		}

		static string Unescape(string s)
		{
			return Uri.UnescapeDataString(s.Replace('+', ' '));
		}

		// Decrypts the request, runs its handler and encrypts the reply under a fresh IV.
		string Answer(string api, Dictionary<string, string> form)
		{
			string key = Config.Get("AES", "Key");
			string json = CryptAES.DecryptRJ256(key, form["data1"], form["data2"]).TrimEnd('\0');
			var param = (Dictionary<string, object>)Json.Decode(json);
			string reply;
			lock (State)
			{
				reply = Json.Encode(handlers.Handle(api, param));
			}
			string iv = NewIv(form["data1"].Length);
			return Json.Encode(new Dictionary<string, object> { { "data1", iv }, { "data2", CryptAES.EncryptRJ256(key, iv, reply) } });
		}

		static readonly Random random = new Random();

		static string NewIv(int length)
		{
			const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			var iv = new char[length];
			lock (random)
			{
				for (int i = 0; i < length; i++) iv[i] = chars[random.Next(chars.Length)];
			}
			return new string(iv);
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
