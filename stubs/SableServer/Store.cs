// Stand-in for the learning program's sign-in/metrics/save server, written from the client's calls.
// This file holds what that server keeps: users (read from a text file), sign-in tokens,
// assignment attempts, metric tuples and saved progress, all as plain files under the data folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace SableServer
{
	public class User
	{
		public string Email;
		public string Password;
		public string FirstName;
		public string LastName;
		public string Role;
		public List<KeyValuePair<int, string>> Sections = new List<KeyValuePair<int, string>>();
	}

	public class Attempt
	{
		public int Id;
		public string Email;
		public string AppKey;
		public string CourseSection;
		public string Rubric;
		public DateTime Created;
	}

	public class Store
	{
		private readonly string dir;
		private readonly object gate = new object();
		private readonly Dictionary<string, User> users = new Dictionary<string, User>(StringComparer.OrdinalIgnoreCase);
		private readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
		private readonly Dictionary<int, Attempt> attempts = new Dictionary<int, Attempt>();
		private int lastAttempt = 1000;

		public Store(string dir, string usersFile)
		{
			this.dir = dir;
			Directory.CreateDirectory(Path.Combine(dir, "saves"));
			loadUsers(usersFile);
			foreach (string[] f in readTable("tokens.txt", 2))
			{
				tokens[f[0]] = f[1];
			}
			foreach (string[] f in readTable("attempts.txt", 6))
			{
				Attempt a = new Attempt { Id = int.Parse(f[0]), Email = f[1], AppKey = f[2], CourseSection = f[3], Rubric = f[4], Created = DateTime.Parse(f[5], CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind) };
				attempts[a.Id] = a;
				lastAttempt = Math.Max(lastAttempt, a.Id);
			}
		}

		public int UserCount
		{
			get { return users.Count; }
		}

		/// <summary>
		/// Lines: email|password|first|last|role|id:name;id:name. Blank lines and # comments are skipped.
		/// </summary>
		private void loadUsers(string path)
		{
			foreach (string raw in File.ReadAllLines(path))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
				{
					continue;
				}
				string[] f = line.Split('|');
				if (f.Length < 5)
				{
					Console.WriteLine("users: skipped bad line: " + line);
					continue;
				}
				User u = new User { Email = f[0].Trim(), Password = f[1], FirstName = f[2].Trim(), LastName = f[3].Trim(), Role = f[4].Trim() };
				if (f.Length > 5)
				{
					foreach (string s in f[5].Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
					{
						int colon = s.IndexOf(':');
						int id;
						if (colon > 0 && int.TryParse(s.Substring(0, colon).Trim(), out id))
						{
							u.Sections.Add(new KeyValuePair<int, string>(id, s.Substring(colon + 1).Trim()));
						}
					}
				}
				users[u.Email] = u;
			}
		}

		private IEnumerable<string[]> readTable(string name, int fields)
		{
			string path = Path.Combine(dir, name);
			if (!File.Exists(path))
			{
				return new string[0][];
			}
			return File.ReadAllLines(path).Select(l => l.Split('\t')).Where(f => f.Length >= fields).ToList();
		}

		private void appendLine(string name, string line)
		{
			File.AppendAllText(Path.Combine(dir, name), line + "\n");
		}

		private static string clean(string s)
		{
			return (s ?? string.Empty).Replace('\t', ' ').Replace('\n', ' ').Replace('\r', ' ');
		}

		public User FindUser(string email)
		{
			User u;
			return (email != null && users.TryGetValue(email.Trim(), out u)) ? u : null;
		}

		public string NewToken(User u)
		{
			lock (gate)
			{
				string token = Guid.NewGuid().ToString("N");
				tokens[token] = u.Email;
				appendLine("tokens.txt", token + "\t" + u.Email);
				return token;
			}
		}

		public User UserOfToken(string token)
		{
			lock (gate)
			{
				string email;
				return (token != null && tokens.TryGetValue(token, out email)) ? FindUser(email) : null;
			}
		}

		public Attempt NewAttempt(string email, string appKey, string courseSection, string rubric)
		{
			lock (gate)
			{
				Attempt a = new Attempt { Id = ++lastAttempt, Email = clean(email), AppKey = clean(appKey), CourseSection = clean(courseSection), Rubric = clean(rubric), Created = DateTime.UtcNow };
				attempts[a.Id] = a;
				appendLine("attempts.txt", string.Join("\t", a.Id.ToString(), a.Email, a.AppKey, a.CourseSection, a.Rubric, a.Created.ToString("o")));
				return a;
			}
		}

		public Attempt GetAttempt(string id)
		{
			lock (gate)
			{
				int n;
				Attempt a;
				return (int.TryParse((id ?? string.Empty).Trim(), out n) && attempts.TryGetValue(n, out a)) ? a : null;
			}
		}

		/// <summary>
		/// Appends one line (a JSON text) per metric to metrics.txt.
		/// </summary>
		public void AddMetricLines(IEnumerable<string> lines)
		{
			lock (gate)
			{
				foreach (string l in lines)
				{
					appendLine("metrics.txt", l);
				}
			}
		}

		private string savePath(int id)
		{
			return Path.Combine(dir, "saves", id.ToString(CultureInfo.InvariantCulture) + ".txt");
		}

		public void Save(Attempt a, string data)
		{
			lock (gate)
			{
				File.WriteAllText(savePath(a.Id), data);
			}
		}

		/// <summary>
		/// The saved text of the attempt, or null when it has none.
		/// </summary>
		public string Load(Attempt a)
		{
			lock (gate)
			{
				return File.Exists(savePath(a.Id)) ? File.ReadAllText(savePath(a.Id)) : null;
			}
		}

		public DateTime SavedAt(Attempt a)
		{
			return File.GetLastWriteTimeUtc(savePath(a.Id));
		}

		/// <summary>
		/// The user's attempts for this app key that hold a save, most recently saved first
		/// (the client takes the first one as the cloud save). A null app key (SABLEv1 sends none)
		/// lists them for every app key.
		/// </summary>
		public List<Attempt> SavedAttempts(string email, string appKey)
		{
			lock (gate)
			{
				return attempts.Values
					.Where(a => string.Equals(a.Email, email, StringComparison.OrdinalIgnoreCase) && (appKey == null || a.AppKey == clean(appKey)) && File.Exists(savePath(a.Id)))
					.OrderByDescending(a => SavedAt(a)).ThenByDescending(a => a.Id).ToList();
			}
		}
	}
}
