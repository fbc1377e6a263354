// Stand-in for the search web service the plug-ins were written for, which is gone: a loopback
// HTTP server that answers the image, video and web search requests from catalog.xml beside it,
// and serves blank thumbnails and files for the catalog's URLs. The plug-ins reach it as their
// proxy (http_proxy=http://127.0.0.1:PORT), so request lines may carry an absolute URL or a path.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;

public class SearchService
{
	private XmlDocument catalog = new XmlDocument();
	private TcpListener listener;

	public SearchService(string catalogPath)
	{
		catalog.Load(catalogPath);
	}

	public static void Main(string[] args)
	{
		string dir = Path.GetDirectoryName(typeof(SearchService).Assembly.Location);
		int port = new SearchService(Path.Combine(dir, "catalog.xml")).start(int.Parse(args[0]));
		Console.WriteLine("Search service on http://127.0.0.1:" + port);
		Thread.Sleep(Timeout.Infinite);
	}

	/// <summary>
	/// Listens on 127.0.0.1 (port 0 takes a free one) and returns the port.
	/// </summary>
	public int start(int port)
	{
		listener = new TcpListener(IPAddress.Loopback, port);
		listener.Start();
		Thread acceptThread = new Thread(new ThreadStart(acceptLoop));
		acceptThread.IsBackground = true;
		acceptThread.Start();
		return ((IPEndPoint)listener.LocalEndpoint).Port;
	}

	public void stop()
	{
		listener.Stop();
	}

	private void acceptLoop()
	{
		try
		{
			while (true)
			{
				TcpClient client = listener.AcceptTcpClient();
				ThreadPool.QueueUserWorkItem(delegate { handle(client); });
			}
		}
		catch (SocketException)
		{
			// the listener was stopped
		}
	}

	private void handle(TcpClient client)
	{
		using (client)
		{
			try
			{
				NetworkStream stream = client.GetStream();
				StreamReader reader = new StreamReader(stream, Encoding.ASCII);
				string[] requestLine = reader.ReadLine().Split(' ');
				string host = "localhost";
				string line;
				while (!string.IsNullOrEmpty(line = reader.ReadLine()))
				{
					if (line.StartsWith("Host:", StringComparison.OrdinalIgnoreCase))
						host = line.Substring(5).Trim();
				}
				string target = requestLine[1];
				if (!target.StartsWith("http://"))
					target = "http://" + host + target;
				string contentType = "text/plain";
				byte[] body = requestLine[0] == "GET" ? answer(new Uri(target), out contentType) : null;
				string status = body != null ? "200 OK" : "404 Not Found";
				if (body == null)
				{
					body = Encoding.ASCII.GetBytes("Not found");
				}
				byte[] head = Encoding.ASCII.GetBytes("HTTP/1.0 " + status + "\r\nContent-Type: " + contentType +
					"\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
				stream.Write(head, 0, head.Length);
				stream.Write(body, 0, body.Length);
			}
			catch (Exception)
			{
				// the client went away or sent no request line
			}
		}
	}

	/// <summary>
	/// The body for a GET of this URL, or null for a 404.
	/// </summary>
	public byte[] answer(Uri url, out string contentType)
	{
		contentType = "text/xml";
		if (url.AbsolutePath == "/ImageSearchService/V1/imageSearch")
			return search("image", parseQuery(url.Query));
		if (url.AbsolutePath == "/VideoSearchService/V1/videoSearch")
			return search("video", parseQuery(url.Query));
		if (url.AbsolutePath == "/WebSearchService/V1/webSearch")
			return search("web", parseQuery(url.Query));

		// A catalog thumbnail Url gets a light-gray PNG of the thumbnail's Width and Height (a
		// missing field counts as 0 and is drawn as 1), a video entry's Url gets FileSize zero
		// bytes, and any other entry's Url gets a gray PNG of the entry's size, where real servers
		// sent the actual picture, video or page.
		string address = url.GetLeftPart(UriPartial.Path);
		foreach (XmlElement entry in catalog.DocumentElement.SelectNodes("Result"))
		{
			XmlElement thumbnail = entry["Thumbnail"];
			if (thumbnail != null && sameAddress(thumbnail["Url"], address))
			{
				contentType = "image/png";
				return blankPng(number(thumbnail, "Width"), number(thumbnail, "Height"));
			}
			if (sameAddress(entry["Url"], address))
			{
				if (entry.GetAttribute("kind") == "video")
				{
					contentType = "application/octet-stream";
					return new byte[number(entry, "FileSize")];
				}
				contentType = "image/png";
				return blankPng(number(entry, "Width"), number(entry, "Height"));
			}
		}
		return null;
	}

	private static Dictionary<string, string> parseQuery(string query)
	{
		Dictionary<string, string> values = new Dictionary<string, string>();
		foreach (string pair in query.TrimStart('?').Split('&'))
		{
			int eq = pair.IndexOf('=');
			if (eq > 0)
				values[pair.Substring(0, eq)] = Uri.UnescapeDataString(pair.Substring(eq + 1).Replace('+', ' '));
		}
		return values;
	}

	/// <summary>
	/// Entries of the kind that hold every word of the query in their title or summary, in
	/// catalog order, as a ResultSet document.
	/// </summary>
	private byte[] search(string kind, Dictionary<string, string> request)
	{
		string query;
		request.TryGetValue("query", out query);
		string[] words = (query ?? "").ToLowerInvariant().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		string country;
		request.TryGetValue("country", out country);
		int max = request.ContainsKey("results") ? int.Parse(request["results"]) : 10;
		bool adultOk = request.ContainsKey("adult_ok") && request["adult_ok"] == "1";
		bool similarOk = request.ContainsKey("similar_ok") && request["similar_ok"] == "1";

		XmlDocument answerDoc = new XmlDocument();
		XmlElement resultSet = answerDoc.CreateElement("ResultSet");
		answerDoc.AppendChild(resultSet);
		List<string> titles = new List<string>();
		// Unlike Yahoo! Search, which ranked its matches by relevance, entries come in catalog
		// order, match only when every query word is a substring of the lower-cased title and
		// summary, and stop matching once max are taken.
		foreach (XmlElement entry in catalog.DocumentElement.SelectNodes("Result"))
		{
			string title = entry["Title"].InnerText;
			string text = (title + " " + entry["Summary"].InnerText).ToLowerInvariant();
			bool match = entry.GetAttribute("kind") == kind && titles.Count < max;
			foreach (string word in words)
				match = match && text.Contains(word);
			match = match && (adultOk || entry.GetAttribute("adult") != "1");
			match = match && (string.IsNullOrEmpty(country) || entry.GetAttribute("country") == country);
			match = match && (similarOk || kind != "web" || !titles.Contains(title));
			if (match)
			{
				titles.Add(title);
				XmlElement result = answerDoc.CreateElement("Result");
				foreach (XmlNode field in entry.ChildNodes)
					result.AppendChild(answerDoc.ImportNode(field, true));
				resultSet.AppendChild(result);
			}
		}
		using (MemoryStream body = new MemoryStream())
		{
			answerDoc.Save(body);
			return body.ToArray();
		}
	}

	private static bool sameAddress(XmlElement urlField, string address)
	{
		return urlField != null && new Uri(urlField.InnerText).GetLeftPart(UriPartial.Path) == address;
	}

	private static int number(XmlElement entry, string field)
	{
		return entry[field] != null ? int.Parse(entry[field].InnerText) : 0;
	}

	private static byte[] blankPng(int width, int height)
	{
		using (Bitmap bitmap = new Bitmap(Math.Max(width, 1), Math.Max(height, 1)))
		using (MemoryStream png = new MemoryStream())
		{
			using (Graphics g = Graphics.FromImage(bitmap))
				g.Clear(Color.LightGray);
			bitmap.Save(png, ImageFormat.Png);
			return png.ToArray();
		}
	}
}
