// Stands in for the theme-content server and the score server: a loopback-only HTTP/1.1 server, also reached as an HTTP proxy.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

/// <summary>
/// Loopback HTTP server: theme bundles for the theme host named in ThemeStructure, score forms
/// for the score host (answered by its own ScoreServer), 404 otherwise.
/// </summary>
public class StandInWebServer
{
	public const string SCORE_HOST = "www.scores.example";

	private readonly int requestedPort;
	private TcpListener listener;

	public ScoreServer Scores { get; private set; }

	public int Port { get; private set; }

	// p_scoreFile: where the score server keeps its players and games (null: memory only)
	public StandInWebServer(int p_port, string p_scoreFile = null)
	{
		requestedPort = p_port;
		Scores = new ScoreServer(p_scoreFile);
	}

	/// <summary>
	/// Starts one server on the port given (default 8765), keeping scores in the file given second
	/// (if any), and runs until killed.
	/// </summary>
	public static void Main(string[] args)
	{
		StandInWebServer l_server = new StandInWebServer(args.Length > 0 ? int.Parse(args[0]) : 8765, args.Length > 1 ? args[1] : null);
		l_server.Start();
		Console.WriteLine("Stand-in web server on http://127.0.0.1:" + l_server.Port + "/ (use it as http_proxy)");
		Thread.Sleep(Timeout.Infinite);
	}

	public void Start()
	{
		listener = new TcpListener(IPAddress.Loopback, requestedPort);
		listener.Start();
		Port = ((IPEndPoint)listener.LocalEndpoint).Port;
		TcpListener l_listener = listener;
		Task.Run(() => AcceptLoop(l_listener));
	}

	public void Stop()
	{
		if (listener != null)
		{
			listener.Stop();
			listener = null;
		}
	}

	private void AcceptLoop(TcpListener p_listener)
	{
		while (true)
		{
			TcpClient l_client;
			try
			{
				l_client = p_listener.AcceptTcpClient();
			}
			catch (Exception)
			{
				return;	// stopped
			}
			Task.Run(() => Serve(l_client));
		}
	}

	// reads one request, answers it, closes the connection
	private void Serve(TcpClient p_client)
	{
		using (p_client)
		{
			try
			{
				NetworkStream l_stream = p_client.GetStream();
				string l_requestLine = ReadLine(l_stream);
				string[] l_parts = l_requestLine == null ? new string[0] : l_requestLine.Split(' ');
				if (l_parts.Length < 2)
				{
					return;
				}
				Dictionary<string, string> l_headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
				string l_line;
				while (!string.IsNullOrEmpty(l_line = ReadLine(l_stream)))
				{
					int l_colon = l_line.IndexOf(':');
					if (l_colon > 0)
					{
						l_headers[l_line.Substring(0, l_colon).Trim()] = l_line.Substring(l_colon + 1).Trim();
					}
				}
				byte[] l_body = new byte[0];
				string l_length;
				if (l_headers.TryGetValue("Content-Length", out l_length))
				{
					l_body = new byte[int.Parse(l_length)];
					int l_read = 0;
					while (l_read < l_body.Length)
					{
						int l_n = l_stream.Read(l_body, l_read, l_body.Length - l_read);
						if (l_n <= 0)
						{
							break;
						}
						l_read += l_n;
					}
				}

				// absolute-form (as a proxy) or origin-form with a Host header
				string l_target = l_parts[1];
				string l_host;
				if (!l_headers.TryGetValue("Host", out l_host))
				{
					l_host = string.Empty;
				}
				Uri l_uri;
				if (!Uri.TryCreate(l_target, UriKind.Absolute, out l_uri) || l_uri.Scheme == Uri.UriSchemeFile)
				{
					Uri.TryCreate("http://" + l_host + l_target, UriKind.Absolute, out l_uri);
				}

				byte[] l_answer = l_uri == null ? null : Answer(l_parts[0].ToUpperInvariant(), l_uri, l_body);
				Respond(l_stream, l_answer);
			}
			catch (Exception l_e)
			{
				Console.Error.WriteLine("StandInWebServer: " + l_e.Message);
			}
		}
	}

	// the body to answer, or null for 404
	private byte[] Answer(string p_method, Uri p_uri, byte[] p_body)
	{
		string l_host = p_uri.Host.ToLowerInvariant();
		if (l_host == SCORE_HOST && p_method == "POST")
		{
			return Encoding.UTF8.GetBytes(Scores.Handle(ParseForm(Encoding.UTF8.GetString(p_body))) ?? string.Empty);
		}
		if (p_method == "GET")
		{
			return FindThemeFile(l_host, Uri.UnescapeDataString(p_uri.AbsolutePath));
		}
		return null;
	}

	/// <summary>
	/// The bundle of the theme named in the path: "&lt;themes folder of the theme's root&gt;[any
	/// folders/]&lt;theme&gt;/[any folders/]&lt;bundle name&gt;" on the theme's host, e.g.
	/// /mahjong2/themes/5.6/asian/linux/assetBundle_asian.unity3d.
	/// </summary>
	private static byte[] FindThemeFile(string p_host, string p_path)
	{
		foreach (string l_segment in p_path.Split('/'))
		{
			ThemeStructure l_structure = new ThemeStructure(l_segment);
			if (l_structure.GetHttpFilesRoot() == null)
			{
				continue;
			}
			Uri l_root = new Uri(l_structure.GetHttpFilesRoot());
			string l_themesFolder = l_root.AbsolutePath.Substring(0, l_root.AbsolutePath.TrimEnd('/').LastIndexOf('/') + 1);
			if (l_root.Host == p_host && p_path.StartsWith(l_themesFolder) && p_path.EndsWith("/" + l_structure.GetAssetBundle()))
			{
				return ThemeBundleBuilder.Build(l_segment);
			}
		}
		return null;
	}

	/// <summary>
	/// A url-encoded form as name/value pairs (the last value wins).
	/// </summary>
	public static Dictionary<string, string> ParseForm(string p_body)
	{
		Dictionary<string, string> l_form = new Dictionary<string, string>();
		foreach (string l_pair in p_body.Split('&', StringSplitOptions.RemoveEmptyEntries))
		{
			int l_equal = l_pair.IndexOf('=');
			string l_name = l_equal < 0 ? l_pair : l_pair.Substring(0, l_equal);
			string l_value = l_equal < 0 ? string.Empty : l_pair.Substring(l_equal + 1);
			l_form[WebUtility.UrlDecode(l_name)] = WebUtility.UrlDecode(l_value);
		}
		return l_form;
	}

	private static void Respond(Stream p_stream, byte[] p_body)
	{
		string l_status = p_body != null ? "200 OK" : "404 Not Found";
		byte[] l_content = p_body ?? Encoding.ASCII.GetBytes("Not Found");
		string l_head = "HTTP/1.1 " + l_status + "\r\nContent-Type: application/octet-stream\r\nContent-Length: " + l_content.Length + "\r\nConnection: close\r\n\r\n";
		byte[] l_headBytes = Encoding.ASCII.GetBytes(l_head);
		p_stream.Write(l_headBytes, 0, l_headBytes.Length);
		p_stream.Write(l_content, 0, l_content.Length);
		p_stream.Flush();
	}

	// one CRLF- (or LF-) ended line, null at end of stream
	private static string ReadLine(Stream p_stream)
	{
		StringBuilder l_line = new StringBuilder();
		int l_byte;
		while ((l_byte = p_stream.ReadByte()) >= 0)
		{
			if (l_byte == '\n')
			{
				return l_line.ToString().TrimEnd('\r');
			}
			l_line.Append((char)l_byte);
		}
		return l_line.Length > 0 ? l_line.ToString() : null;
	}
}
