// Stand-in for the game's ranking server (POST ranking/send, ranking/get): an HttpListener on 127.0.0.1
// that keeps names and points in memory and answers in the JSON shape RankingController reads.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Web;
using Newtonsoft.Json.Linq;

public static class RankingServer
{
	class User
	{
		public string name;
		public string data;			// level
		public int total;
		public int daily;
		public DateTime day;		// the day of the daily points
	}

	static readonly object sync = new object();
	static readonly List<User> users = new List<User>();
	static readonly Dictionary<string, User> byKey = new Dictionary<string, User>();
	static HttpListener listener;
	static string baseUrl;

	// Starts listening on a free port (once); returns the base url for Property.ApiUrl.
	public static string Start()
	{
		lock (sync) {
			if (listener != null) {
				return baseUrl;
			}
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			baseUrl = "http://127.0.0.1:" + port + "/";
			listener = new HttpListener();
			listener.Prefixes.Add(baseUrl);
			listener.Start();
			HttpListener l = listener;
			Thread thread = new Thread(() => Serve(l));
			thread.IsBackground = true;
			thread.Start();
			return baseUrl;
		}
	}

	public static void Stop()
	{
		lock (sync) {
			if (listener != null) {
				listener.Close();
				listener = null;
			}
		}
	}

	// Forgets every user and score.
	public static void Clear()
	{
		lock (sync) {
			users.Clear();
			byKey.Clear();
		}
	}

	static void Serve(HttpListener l)
	{
		while (true) {
			HttpListenerContext context;
			try {
				context = l.GetContext();
			} catch (Exception) {
				return;		// stopped
			}
			try {
				string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
				NameValueCollection form = HttpUtility.ParseQueryString(body);
				string path = context.Request.Url.AbsolutePath.TrimEnd('/');
				JObject answer;
				lock (sync) {
					if (path.EndsWith("/ranking/send")) {
						answer = Send(form);
					} else if (path.EndsWith("/ranking/get")) {
						answer = Get(form);
					} else {
						answer = null;
					}
				}
				if (answer == null) {
					context.Response.StatusCode = 404;
					context.Response.Close();
					continue;
				}
				byte[] bytes = Encoding.UTF8.GetBytes(answer.ToString(Newtonsoft.Json.Formatting.None));
				context.Response.ContentType = "application/json; charset=utf-8";
				context.Response.ContentLength64 = bytes.Length;
				context.Response.OutputStream.Write(bytes, 0, bytes.Length);
				context.Response.Close();
			} catch (Exception) {
				context.Response.Abort();
			}
		}
	}

	// user_key, score, user_name, data: the first name given is kept; the score is added to the day's and total points.
	static JObject Send(NameValueCollection form)
	{
		string key = form["user_key"] ?? string.Empty;
		string name = form["user_name"] ?? string.Empty;
		User user;
		if (!byKey.TryGetValue(key, out user)) {
			if (name == string.Empty) {
				return new JObject { ["status"] = false, ["message"] = "User name error" };
			}
			user = new User { name = name, day = DateTime.Today };
			byKey[key] = user;
			users.Add(user);
		}
		if (user.day != DateTime.Today) {
			user.day = DateTime.Today;
			user.daily = 0;
		}
		int score;
		int.TryParse(form["score"], out score);
		user.daily += score;
		user.total += score;
		user.data = form["data"] ?? string.Empty;
		return new JObject { ["status"] = true, ["userName"] = user.name };
	}

	// ranking_term 1 = today's points, else the total; order, limit; the asking user's place (0 when not listed).
	static JObject Get(NameValueCollection form)
	{
		bool daily = form["ranking_term"] == "1";
		int limit;
		if (!int.TryParse(form["limit"], out limit)) {
			limit = 100;
		}
		List<User> list = users.Where(u => !daily || u.day == DateTime.Today).ToList();
		list = list.OrderByDescending(u => daily ? u.daily : u.total).ToList();
		if (form["order"] == "ASC") {
			list.Reverse();
		}
		list = list.Take(limit).ToList();

		JObject rows = new JObject();
		for (int i = 0; i < list.Count; i++) {
			rows[(i + 1).ToString()] = new JObject {
				["userName"] = list[i].name,
				["score"] = daily ? list[i].daily : list[i].total,
				["data"] = list[i].data
			};
		}
		User me;
		byKey.TryGetValue(form["user_key"] ?? string.Empty, out me);
		int place = me != null ? list.IndexOf(me) + 1 : 0;
		return new JObject {
			["status"] = true,
			["rankingData"] = new JObject { ["rankingData"] = rows, ["userRanking"] = place }
		};
	}
}
