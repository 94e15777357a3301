// Stand-in for Unity's WWW: a real HTTP GET (HttpClient; the http_proxy setting applies; 10 s timeout),
// finished within the constructor, since the host runs frames faster than real time. Not the engine.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;

namespace UnityEngine
{
	public sealed class WWW
	{
		readonly string url;
		byte[] body;

		public bool isDone => true;
		public string text { get; } = "";
		public string error { get; }
		public Dictionary<string, string> responseHeaders { get; } = new Dictionary<string, string>();

		public WWW(string url)
		{
			this.url = url;
			var handler = new HttpClientHandler();
			string proxy = Environment.GetEnvironmentVariable("http_proxy");
			if (!string.IsNullOrEmpty(proxy)) handler.Proxy = new WebProxy(proxy);
			using var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(10) };
			try
			{
				using var res = client.GetAsync(url).GetAwaiter().GetResult();
				body = res.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
				text = System.Text.Encoding.UTF8.GetString(body);
				foreach (var h in res.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
				foreach (var h in res.Content.Headers) responseHeaders[h.Key.ToUpperInvariant()] = string.Join(",", h.Value);
				if (!res.IsSuccessStatusCode) error = (int)res.StatusCode + " " + res.ReasonPhrase;
			}
			catch (Exception e) { error = e.Message; }
		}

		/// <summary>The downloaded image: its size is read from the PNG header; it is named by its URL.</summary>
		public Texture2D textureNonReadable
		{
			get
			{
				if (body == null || body.Length < 24 || body[1] != 'P' || body[2] != 'N' || body[3] != 'G') return null;
				int W(int i) => body[i] << 24 | body[i + 1] << 16 | body[i + 2] << 8 | body[i + 3];
				return new Texture2D(W(16), W(20), TextureFormat.ARGB32, false) { name = url };
			}
		}
	}
}
