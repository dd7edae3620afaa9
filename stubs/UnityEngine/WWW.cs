// Stands in for the Unity engine: WWW and WWWForm over the same real HTTP requests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction, IDisposable
	{
		readonly UnityWebRequest m_Request;

		public WWW(string url)
		{
			this.url = url;
			m_Request = new UnityWebRequest(url, UnityWebRequest.kHttpVerbGET, new DownloadHandlerBuffer(), null);
			m_Request.SendWebRequest();
		}

		public WWW(string url, WWWForm form) : this(url, form.data, form.headers)
		{
		}

		public WWW(string url, byte[] postData) : this(url, postData, new Dictionary<string, string>())
		{
		}

		public WWW(string url, byte[] postData, Dictionary<string, string> headers)
		{
			this.url = url;
			string method = postData == null ? UnityWebRequest.kHttpVerbGET : UnityWebRequest.kHttpVerbPOST;
			UploadHandlerRaw upload = null;
			if (postData != null)
			{
				upload = new UploadHandlerRaw(postData);
				upload.contentType = "application/x-www-form-urlencoded";
			}
			m_Request = new UnityWebRequest(url, method, new DownloadHandlerBuffer(), upload);
			if (headers != null)
			{
				foreach (KeyValuePair<string, string> header in headers)
				{
					m_Request.SetRequestHeader(header.Key, header.Value);
				}
			}
			m_Request.SendWebRequest();
		}

		public string url { get; private set; }
		public bool isDone { get { return m_Request.isDone; } }
		/// <summary>
		/// Unity's WWW reports the real download progress from 0 to 1; this stub gives a fixed 0.5
		/// until the request is done and 1 afterwards.
		/// </summary>
		public float progress { get { return m_Request.isDone ? 1f : 0.5f; } }
		[Obsolete("use bytes.Length")]
		public int size { get { return bytes.Length; } }
		public override bool keepWaiting { get { return !m_Request.isDone; } }

		public string error
		{
			get { return m_Request.isDone ? m_Request.error : null; }
		}

		public byte[] bytes
		{
			get { return m_Request.isDone && m_Request.downloadHandler.data != null ? m_Request.downloadHandler.data : new byte[0]; }
		}

		public string text
		{
			get { return m_Request.isDone ? m_Request.downloadHandler.text ?? "" : ""; }
		}

		public Texture2D texture
		{
			get
			{
				Texture2D t = new Texture2D(2, 2);
				t.LoadImage(bytes);
				return t;
			}
		}

		/// <summary>
		/// This stub always gives null, unlike Unity, which builds an asset bundle from the
		/// downloaded data.
		/// </summary>
		public AssetBundle assetBundle { get { return null; } }

		public void Dispose()
		{
			m_Request.Dispose();
		}

		public static string EscapeURL(string s)
		{
			return UnityWebRequest.EscapeURL(s);
		}

		public static string UnEscapeURL(string s)
		{
			return UnityWebRequest.UnEscapeURL(s);
		}
	}

	public sealed class WWWForm
	{
		readonly List<string> m_Names = new List<string>();
		readonly List<byte[]> m_Values = new List<byte[]>();
		readonly List<string> m_FileNames = new List<string>();
		readonly List<string> m_Types = new List<string>();
		readonly string m_Boundary = "----UnityStandIn" + Guid.NewGuid().ToString("N").Substring(0, 16);
		bool m_ContainsFiles;

		public void AddField(string fieldName, string value)
		{
			AddField(fieldName, value, Encoding.UTF8);
		}

		public void AddField(string fieldName, string value, Encoding e)
		{
			m_Names.Add(fieldName);
			m_Values.Add(e.GetBytes(value ?? ""));
			m_FileNames.Add(null);
			// The content type always names utf-8, even when another Encoding e produced the
			// bytes. Unity names e's own web name in the charset.
			m_Types.Add("text/plain; charset=\"utf-8\"");
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		public Dictionary<string, string> headers
		{
			get
			{
				Dictionary<string, string> result = new Dictionary<string, string>();
				result["Content-Type"] = m_ContainsFiles ? "multipart/form-data; boundary=\"" + m_Boundary + "\"" : "application/x-www-form-urlencoded";
				return result;
			}
		}

		public byte[] data
		{
			get
			{
				using (MemoryStream memory = new MemoryStream())
				{
					if (m_ContainsFiles)
					{
						for (int i = 0; i < m_Names.Count; i++)
						{
							string head = "--" + m_Boundary + "\r\nContent-Type: " + m_Types[i] + "\r\nContent-disposition: form-data; name=\"" + m_Names[i] + "\""
								+ (m_FileNames[i] != null ? "; filename=\"" + m_FileNames[i] + "\"" : "") + "\r\n\r\n";
							Write(memory, Encoding.UTF8.GetBytes(head));
							Write(memory, m_Values[i]);
							Write(memory, Encoding.UTF8.GetBytes("\r\n"));
						}
						Write(memory, Encoding.UTF8.GetBytes("--" + m_Boundary + "--\r\n"));
					}
					else
					{
						for (int i = 0; i < m_Names.Count; i++)
						{
							if (i > 0)
							{
								memory.WriteByte((byte)'&');
							}
							Write(memory, Encoding.UTF8.GetBytes(WWW.EscapeURL(m_Names[i]) + "=" + WWW.EscapeURL(Encoding.UTF8.GetString(m_Values[i]))));
						}
					}
					return memory.ToArray();
				}
			}
		}

		static void Write(Stream s, byte[] bytes)
		{
			s.Write(bytes, 0, bytes.Length);
		}
	}
}
