// Stand-in for the game's server, levels.example: a small HTTP server on loopback. It keeps each
// adventure's likes, neutral likes and dislikes from the votes posted to put_adventure_ratings2.php
// (a vote of 1 is a like, 2 neutral, 3 a dislike; "new" adds one, "rep" moves one from "old") and
// answers "OK|likes|dislikes|nlikes"; it serves the map images m_<id>.png that it holds. The game
// reaches it as a proxy: runs point HTTP_PROXY at Url. Not the game's server.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public sealed class LevelsServer : IDisposable
{
	readonly TcpListener listener;
	/// <summary>Per adventure id: likes, neutral likes, dislikes.</summary>
	public readonly ConcurrentDictionary<string, int[]> votes = new ConcurrentDictionary<string, int[]>();
	public readonly ConcurrentDictionary<string, byte[]> mapImages = new ConcurrentDictionary<string, byte[]>();

	LevelsServer(int port)
	{
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	/// <summary>Starts a server on a loopback port (0: any free one).</summary>
	public static LevelsServer Start(int port = 0) { return new LevelsServer(port); }

	public string Url { get { return "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port + "/"; } }

	public void Dispose() { listener.Stop(); }

	void Serve()
	{
		try
		{
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				ThreadPool.QueueUserWorkItem(_ => Answer(client));
			}
		}
		catch (SocketException) { }
		catch (ObjectDisposedException) { }
	}

	void Answer(TcpClient client)
	{
		using (client)
		using (NetworkStream stream = client.GetStream())
		{
			string request = ReadLine(stream);
			int length = 0;
			for (string h = ReadLine(stream); h.Length > 0; h = ReadLine(stream))
				if (h.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(h.Substring(15).Trim());
			byte[] body = new byte[length];
			for (int read = 0; read < length;) read += stream.Read(body, read, length - read);
			string[] parts = request.Split(' ');
			string path = parts.Length > 1 ? new Uri(new Uri("http://levels.example/"), parts[1]).AbsolutePath.TrimStart('/') : "";
			byte[] reply;
			int status = 200;
			if (path == "put_adventure_ratings2.php") reply = Encoding.UTF8.GetBytes(Vote(Encoding.UTF8.GetString(body)));
			else if (path.StartsWith("m_") && path.EndsWith(".png") && mapImages.TryGetValue(path.Substring(2, path.Length - 6), out reply)) { }
			else
			{
				status = 404;
				reply = Encoding.UTF8.GetBytes("not found");
			}
			byte[] head = Encoding.ASCII.GetBytes(string.Format("HTTP/1.1 {0} {1}\r\nContent-Length: {2}\r\nConnection: close\r\n\r\n",
				status, status == 200 ? "OK" : "Not Found", reply.Length));
			stream.Write(head, 0, head.Length);
			stream.Write(reply, 0, reply.Length);
		}
	}

	static string ReadLine(Stream s)
	{
		StringBuilder sb = new StringBuilder();
		for (int b = s.ReadByte(); b >= 0 && b != '\n'; b = s.ReadByte())
			if (b != '\r') sb.Append((char)b);
		return sb.ToString();
	}

	string Vote(string form)
	{
		Dictionary<string, string> f = new Dictionary<string, string>();
		foreach (string pair in form.Split('&'))
		{
			string[] kv = pair.Split('=');
			if (kv.Length == 2) f[WebUtility.UrlDecode(kv[0])] = WebUtility.UrlDecode(kv[1]);
		}
		string id;
		if (!f.TryGetValue("id", out id)) return "ERROR|no id";
		int[] v = votes.GetOrAdd(id, _ => new int[3]);
		lock (v)
		{
			string vote;
			if (f.TryGetValue("new", out vote)) Count(v, vote, 1);
			else if (f.TryGetValue("rep", out vote))
			{
				Count(v, f.ContainsKey("old") ? f["old"] : "", -1);
				Count(v, vote, 1);
			}
			return string.Format("OK|{0}|{1}|{2}", v[0], v[2], v[1]);
		}
	}

	static void Count(int[] v, string vote, int by)
	{
		int n;
		if (int.TryParse(vote, out n) && n >= 1 && n <= 3) v[n - 1] = Math.Max(0, v[n - 1] + by);
	}
}
