// Stand-in for the game's ad server (adserver.example), on loopback. The game reaches it through the
// proxy setting (http_proxy=http://127.0.0.1:PORT), so requests arrive with the full URL.
//   GET /ad/flags36          -> the flags file's text (the order of ad networks, one name a line)
//   GET /ad/banner/bn.php    -> a small blank PNG with the header X-SECOND: SECONDS
//   anything else            -> 404
// Usage: dotnet run --project stubs/AdServer -- PORT FLAGSFILE SECONDS
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

public sealed class AdServer : IDisposable
{
	// a 320x50 white PNG
	static readonly byte[] Png = Convert.FromBase64String(
		"iVBORw0KGgoAAAANSUhEUgAAAUAAAAAyCAIAAACib5WDAAAAgUlEQVR42u3TAQkAAAzDsPk3vdn4IZFQaAq8FQnAwICBAQODgQEDAwYGDAwGBgwMGBgMDBgYMDBgYDAwYGDAwICBwcCAgQEDg4EBAwMGBgwMBgYMDBgYMDAYGDAwYGAwMGBgwMCAgcHAgIEBA4OBAQMDBgYMDAYGDAwYGDAwGBi4YAvrz2eCldMYAAAAAElFTkSuQmCC");

	readonly TcpListener listener;
	readonly string flagsFile, seconds;
	bool log;

	/// <summary>The request targets served so far, oldest first.</summary>
	public readonly List<string> Requests = new List<string>();

	public AdServer(int port, string flagsFile, string seconds)
	{
		this.flagsFile = flagsFile;
		this.seconds = seconds;
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	public static void Main(string[] args)
	{
		var server = new AdServer(int.Parse(args[0]), args[1], args[2]) { log = true };
		Console.WriteLine("ad server on 127.0.0.1:" + args[0]);
		Thread.Sleep(Timeout.Infinite);
	}

	void Serve()
	{
		while (true)
		{
			TcpClient client;
			try { client = listener.AcceptTcpClient(); }
			catch (SocketException) { return; }
			catch (ObjectDisposedException) { return; }
			using (client)
			{
				try { Answer(client.GetStream()); }
				catch (IOException) { }
			}
		}
	}

	void Answer(NetworkStream stream)
	{
		var reader = new StreamReader(stream, Encoding.ASCII);
		string[] request = (reader.ReadLine() ?? "").Split(' ');
		while (!string.IsNullOrEmpty(reader.ReadLine())) { }
		string target = request.Length > 1 ? request[1] : "/";
		if (target.StartsWith("http://", StringComparison.Ordinal)) target = new Uri(target).PathAndQuery;
		lock (Requests) Requests.Add(target);
		if (log) Console.WriteLine("GET " + target);

		string path = target.Split('?')[0], head;
		byte[] body;
		if (request[0] == "GET" && path == "/ad/flags36")
		{
			body = File.ReadAllBytes(flagsFile);
			head = "HTTP/1.1 200 OK\r\nContent-Type: text/plain\r\n";
		}
		else if (request[0] == "GET" && path == "/ad/banner/bn.php")
		{
			body = Png;
			head = "HTTP/1.1 200 OK\r\nContent-Type: image/png\r\nX-SECOND: " + seconds + "\r\n";
		}
		else
		{
			body = Encoding.ASCII.GetBytes("not found");
			head = "HTTP/1.1 404 Not Found\r\nContent-Type: text/plain\r\n";
		}
		byte[] h = Encoding.ASCII.GetBytes(head + "Content-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
		stream.Write(h, 0, h.Length);
		stream.Write(body, 0, body.Length);
	}

	public void Dispose() => listener.Stop();
}
