// Stand-in for the game's server: a small HTTP server on 127.0.0.1 that answers every url NetManager
// posts to (Constants.SERVER_NAME + url). It reads the form field "_bdi" as BinaryPacker writes it and
// answers in BinaryLoader's layout, from one player's state seeded from seed.json beside it.
//   using (var server = new GameServer(0)) { server.Start(); ... server.BaseUrl ... }
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace GameServerStandIn
{
	public sealed class GameServer : IDisposable
	{
		public const string PORT_VARIABLE = "GAME_SERVER_PORT";
		public const string SEED_VARIABLE = "GAME_SERVER_SEED";
		public const int DEFAULT_PORT = 8080;
		// NetManager takes an answer as binary when its Content-Type holds "binary"
		public const string CONTENT_TYPE = "binary/octet-stream";

		private readonly int m_askedPort;
		private readonly Api m_api;
		private HttpListener m_listener;
		private Task m_loop;
		private int m_port;

		// the port the server listens on (the one picked when it was asked for 0); 0 before Start
		public int Port { get { return m_port; } }

		// what Constants.SERVER_NAME should be: "http://127.0.0.1:<port>/"
		public string BaseUrl { get { return "http://127.0.0.1:" + m_port + "/"; } }

		public bool IsRunning { get { return m_listener != null && m_listener.IsListening; } }

		public PlayerState State { get { return m_api.State; } }

		public IEnumerable<string> Urls { get { return m_api.Urls; } }

		// where each request is told (url and result); null: silent
		public Action<string> Log;

		// _port: null = GAME_SERVER_PORT (8080 when unset), 0 = any free port.
		// _seedPath: null = GAME_SERVER_SEED, else seed.json beside this assembly.
		// _clock: unix seconds now (null = the system clock). _randomSeed: draws (gacha, tv).
		public GameServer(int? _port = null, string _seedPath = null, Func<int> _clock = null, int _randomSeed = 1)
		{
			m_askedPort = _port ?? PortFromEnvironment();
			if (m_askedPort < IPEndPoint.MinPort || m_askedPort > IPEndPoint.MaxPort)
			{
				throw new ArgumentOutOfRangeException(nameof(_port), m_askedPort, "not a port");
			}
			Func<int> clock = _clock ?? (() => (int)DateTimeOffset.UtcNow.ToUnixTimeSeconds());
			Seed seed = Seed.Load(_seedPath ?? DefaultSeedPath());
			m_api = new Api(new PlayerState(seed, clock(), _randomSeed), clock);
		}

		public static int PortFromEnvironment()
		{
			string value = Environment.GetEnvironmentVariable(PORT_VARIABLE);
			int port;
			if (string.IsNullOrEmpty(value))
			{
				return DEFAULT_PORT;
			}
			if (!int.TryParse(value, out port))
			{
				throw new FormatException(PORT_VARIABLE + " is not a port: " + value);
			}
			return port;
		}

		public static string DefaultSeedPath()
		{
			string fromEnvironment = Environment.GetEnvironmentVariable(SEED_VARIABLE);
			if (!string.IsNullOrEmpty(fromEnvironment))
			{
				return fromEnvironment;
			}
			return Path.Combine(Path.GetDirectoryName(typeof(GameServer).Assembly.Location) ?? AppContext.BaseDirectory, "seed.json");
		}

		public void Start()
		{
			if (m_listener != null)
			{
				return;
			}
			int attempts = m_askedPort == 0 ? 20 : 1;
			for (int i = 0; ; i++)
			{
				int port = m_askedPort == 0 ? FreePort() : m_askedPort;
				HttpListener listener = new HttpListener();
				listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
				try
				{
					listener.Start();
				}
				catch (HttpListenerException)
				{
					listener.Close();
					// another one took the free port in between: try the next
					if (i + 1 < attempts)
					{
						continue;
					}
					throw;
				}
				m_listener = listener;
				m_port = port;
				break;
			}
			HttpListener running = m_listener;
			m_loop = Task.Run(() => Loop(running));
		}

		public void Stop()
		{
			HttpListener listener = m_listener;
			if (listener == null)
			{
				return;
			}
			m_listener = null;
			try
			{
				listener.Stop();
				listener.Close();
			}
			catch (ObjectDisposedException)
			{
			}
			try
			{
				m_loop?.Wait(TimeSpan.FromSeconds(5));
			}
			catch (AggregateException)
			{
			}
			m_loop = null;
			m_port = 0;
		}

		public void Dispose()
		{
			Stop();
		}

		private static int FreePort()
		{
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			return port;
		}

		private async Task Loop(HttpListener _listener)
		{
			while (_listener.IsListening)
			{
				HttpListenerContext context;
				try
				{
					context = await _listener.GetContextAsync().ConfigureAwait(false);
				}
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException)
				{
					return;
				}
				_ = Task.Run(() => Serve(context));
			}
		}

		private void Serve(HttpListenerContext _context)
		{
			HttpListenerResponse response = _context.Response;
			try
			{
				string url = _context.Request.Url.AbsolutePath.Trim('/');
				if (!m_api.Knows(url))
				{
					Log?.Invoke("[GameServer] 404 " + url);
					response.StatusCode = 404;
					byte[] text = Encoding.UTF8.GetBytes("no such url: " + url);
					response.ContentType = "text/plain; charset=utf-8";
					response.ContentLength64 = text.Length;
					response.OutputStream.Write(text, 0, text.Length);
					return;
				}
				string body;
				using (StreamReader reader = new StreamReader(_context.Request.InputStream, Encoding.UTF8))
				{
					body = reader.ReadToEnd();
				}
				Request request = Request.FromForm(body);
				byte[] answer = m_api.Handle(url, request);
				Log?.Invoke("[GameServer] " + url + " " + request + " -> " + answer.Length + " bytes");
				response.StatusCode = 200;
				response.ContentType = CONTENT_TYPE;
				response.ContentLength64 = answer.Length;
				response.OutputStream.Write(answer, 0, answer.Length);
			}
			catch (Exception e)
			{
				Log?.Invoke("[GameServer] 500 " + e);
				try
				{
					response.StatusCode = 500;
				}
				catch (Exception)
				{
				}
			}
			finally
			{
				try
				{
					response.Close();
				}
				catch (Exception)
				{
				}
			}
		}
	}
}
