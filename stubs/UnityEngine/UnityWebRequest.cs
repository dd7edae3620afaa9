// Stands in for the Unity engine: web requests made for real over HttpWebRequest on a background thread.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		internal byte[] m_Data;
		internal volatile bool m_Done;

		public bool isDone { get { return m_Done; } }
		public byte[] data { get { return m_Data; } }

		public string text
		{
			get { return m_Data == null ? null : Encoding.UTF8.GetString(m_Data); }
		}

		internal virtual void ReceiveAll(byte[] body)
		{
			m_Data = body;
			m_Done = true;
		}

		public void Dispose()
		{
		}
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler
	{
	}

	public sealed class DownloadHandlerAssetBundle : DownloadHandler
	{
		public DownloadHandlerAssetBundle(string url, uint crc)
		{
		}

		// Bundles cannot be read by this stand-in.
		public AssetBundle assetBundle { get { return null; } }
	}

	public class UploadHandler : IDisposable
	{
		internal byte[] m_Data;

		public byte[] data { get { return m_Data; } }
		public string contentType { get; set; }
		/// <summary>
		/// Always 1 in this stub, unlike Unity, which reports how much of the body has been sent.
		/// </summary>
		public float progress { get { return 1f; } }

		public void Dispose()
		{
		}
	}

	public sealed class UploadHandlerRaw : UploadHandler
	{
		public UploadHandlerRaw(byte[] data)
		{
			m_Data = data;
		}
	}

	public sealed class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }
	}

	public class UnityWebRequest : IDisposable
	{
		public const string kHttpVerbGET = "GET";
		public const string kHttpVerbPOST = "POST";
		public const string kHttpVerbPUT = "PUT";

		public enum Result
		{
			InProgress = 0,
			Success = 1,
			ConnectionError = 2,
			ProtocolError = 3,
			DataProcessingError = 4
		}

		readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		Dictionary<string, string> m_ResponseHeaders;
		UnityWebRequestAsyncOperation m_Operation;
		volatile bool m_Done;
		volatile bool m_Aborted;
		string m_Error;
		bool m_NetworkError;
		long m_ResponseCode;
		HttpWebRequest m_Http;

		public string url { get; set; }
		public string method { get; set; } = kHttpVerbGET;
		public DownloadHandler downloadHandler { get; set; }
		public UploadHandler uploadHandler { get; set; }
		public int timeout { get; set; }
		public int redirectLimit { get; set; } = 32;
		/// <summary>
		/// Stored but never read by Run in this stub, unlike Unity, where it governs the transfer
		/// encoding.
		/// </summary>
		public bool chunkedTransfer { get; set; }
		public bool useHttpContinue { get; set; } = true;

		public UnityWebRequest()
		{
		}

		public UnityWebRequest(string url)
		{
			this.url = url;
		}

		public UnityWebRequest(string url, string method)
		{
			this.url = url;
			this.method = method;
		}

		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler, UploadHandler uploadHandler)
		{
			this.url = url;
			this.method = method;
			this.downloadHandler = downloadHandler;
			this.uploadHandler = uploadHandler;
		}

		public static UnityWebRequest Get(string uri)
		{
			return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerBuffer(), null);
		}

		public static UnityWebRequest Post(string uri, string postData)
		{
			UnityWebRequest request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
			if (!string.IsNullOrEmpty(postData))
			{
				UploadHandlerRaw upload = new UploadHandlerRaw(Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData).Replace("%20", "+")));
				upload.contentType = "application/x-www-form-urlencoded";
				request.uploadHandler = upload;
			}
			return request;
		}

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			UnityWebRequest request = new UnityWebRequest(uri, kHttpVerbPOST, new DownloadHandlerBuffer(), null);
			if (formData != null)
			{
				UploadHandlerRaw upload = new UploadHandlerRaw(formData.data);
				upload.contentType = formData.headers["Content-Type"];
				request.uploadHandler = upload;
			}
			return request;
		}

		public static UnityWebRequest Put(string uri, byte[] bodyData)
		{
			return new UnityWebRequest(uri, kHttpVerbPUT, new DownloadHandlerBuffer(), new UploadHandlerRaw(bodyData));
		}

		public static UnityWebRequest Put(string uri, string bodyData)
		{
			return Put(uri, Encoding.UTF8.GetBytes(bodyData ?? ""));
		}

		public static UnityWebRequest GetAssetBundle(string uri)
		{
			return GetAssetBundle(uri, 0u);
		}

		public static UnityWebRequest GetAssetBundle(string uri, uint crc)
		{
			return new UnityWebRequest(uri, kHttpVerbGET, new DownloadHandlerAssetBundle(uri, crc), null);
		}

		public static string EscapeURL(string s)
		{
			return Uri.EscapeDataString(s ?? "").Replace("%20", "+");
		}

		public static string UnEscapeURL(string s)
		{
			return Uri.UnescapeDataString((s ?? "").Replace("+", " "));
		}

		public bool isDone { get { return m_Done; } }
		public string error { get { return m_Done ? m_Error : null; } }
		public bool isNetworkError { get { return m_Done && m_NetworkError; } }
		public bool isHttpError { get { return m_Done && !m_NetworkError && m_ResponseCode >= 400; } }

		[Obsolete("use isNetworkError and isHttpError")]
		public bool isError { get { return isNetworkError || isHttpError; } }

		public Result result
		{
			get
			{
				if (!m_Done)
				{
					return Result.InProgress;
				}
				if (m_NetworkError)
				{
					return Result.ConnectionError;
				}
				// DataProcessingError is never produced here, unlike Unity, which reports it when
				// the download handler fails.
				return m_ResponseCode >= 400 ? Result.ProtocolError : Result.Success;
			}
		}

		public long responseCode { get { return m_ResponseCode; } }
		/// <summary>
		/// A fixed 0.5 while in flight in this stub, unlike Unity, which reports the received
		/// fraction of the body.
		/// </summary>
		public float downloadProgress { get { return m_Done ? 1f : (m_Operation != null ? 0.5f : -1f); } }
		public float uploadProgress { get { return m_Done ? 1f : (m_Operation != null ? 0.5f : -1f); } }
		/// <summary>
		/// Stays 0 until Run hands the whole body to the handler, unlike Unity, which counts bytes
		/// as they arrive.
		/// </summary>
		public ulong downloadedBytes { get { return downloadHandler != null && downloadHandler.data != null ? (ulong)downloadHandler.data.Length : 0UL; } }

		public void SetRequestHeader(string name, string value)
		{
			m_RequestHeaders[name] = value;
		}

		public string GetRequestHeader(string name)
		{
			string value;
			return m_RequestHeaders.TryGetValue(name, out value) ? value : null;
		}

		public string GetResponseHeader(string name)
		{
			string value;
			return m_ResponseHeaders != null && m_ResponseHeaders.TryGetValue(name, out value) ? value : null;
		}

		public Dictionary<string, string> GetResponseHeaders()
		{
			return m_ResponseHeaders == null ? null : new Dictionary<string, string>(m_ResponseHeaders);
		}

		[Obsolete("use SendWebRequest")]
		public UnityWebRequestAsyncOperation Send()
		{
			return SendWebRequest();
		}

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (m_Operation != null)
			{
				throw new InvalidOperationException("UnityWebRequest has already been sent; its fields cannot be altered");
			}
			m_Operation = new UnityWebRequestAsyncOperation();
			m_Operation.webRequest = this;
			Thread worker = new Thread(Run);
			worker.IsBackground = true;
			worker.Name = "UnityWebRequest " + url;
			worker.Start();
			return m_Operation;
		}

		public void Abort()
		{
			m_Aborted = true;
			HttpWebRequest http = m_Http;
			if (http != null)
			{
				try
				{
					http.Abort();
				}
				catch (Exception)
				{
				}
			}
		}

		/// <summary>
		/// Only aborts here, unlike Unity, which also disposes the download and upload handlers by
		/// default.
		/// </summary>
		public void Dispose()
		{
			if (!m_Done && m_Operation != null)
			{
				Abort();
			}
		}

		void Run()
		{
			byte[] body = null;
			try
			{
				HttpWebRequest http = (HttpWebRequest)WebRequest.Create(url);
				m_Http = http;
				http.Method = method;
				http.AllowAutoRedirect = redirectLimit > 0;
				if (redirectLimit > 0)
				{
					http.MaximumAutomaticRedirections = redirectLimit;
				}
				if (timeout > 0)
				{
					http.Timeout = timeout * 1000;
					http.ReadWriteTimeout = timeout * 1000;
				}
				http.ServicePoint.Expect100Continue = useHttpContinue;
				string contentType = uploadHandler != null ? uploadHandler.contentType : null;
				foreach (KeyValuePair<string, string> header in m_RequestHeaders)
				{
					if (string.Equals(header.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
					{
						contentType = header.Value;
					}
					else
					{
						HttpHeaders.Apply(http, header.Key, header.Value);
					}
				}
				byte[] upload = uploadHandler != null ? uploadHandler.data : null;
				if (upload != null)
				{
					http.ContentType = contentType ?? "application/octet-stream";
					http.ContentLength = upload.Length;
					using (Stream stream = http.GetRequestStream())
					{
						stream.Write(upload, 0, upload.Length);
					}
				}
				else if (contentType != null)
				{
					http.ContentType = contentType;
				}
				using (HttpWebResponse response = (HttpWebResponse)http.GetResponse())
				{
					body = HttpHeaders.ReadResponse(response, out m_ResponseHeaders);
					m_ResponseCode = (long)response.StatusCode;
					if (m_ResponseCode >= 400)
					{
						m_Error = "HTTP/1.1 " + m_ResponseCode + " " + response.StatusDescription;
					}
				}
			}
			catch (WebException e)
			{
				HttpWebResponse response = e.Response as HttpWebResponse;
				if (response != null)
				{
					using (response)
					{
						body = HttpHeaders.ReadResponse(response, out m_ResponseHeaders);
						m_ResponseCode = (long)response.StatusCode;
						m_Error = "HTTP/1.1 " + m_ResponseCode + " " + response.StatusDescription;
					}
				}
				else
				{
					m_NetworkError = true;
					m_Error = m_Aborted ? "Request aborted" : e.Status == WebExceptionStatus.Timeout ? "Request timeout" : "Cannot connect to destination host";
				}
			}
			catch (Exception e)
			{
				m_NetworkError = true;
				m_Error = m_Aborted ? "Request aborted" : e.Message;
			}
			if (downloadHandler != null)
			{
				downloadHandler.ReceiveAll(body ?? new byte[0]);
			}
			m_Http = null;
			m_Done = true;
			m_Operation.MarkDoneFromWorker();
		}
	}

	internal static class HttpHeaders
	{
		public static void Apply(HttpWebRequest http, string name, string value)
		{
			switch (name.ToLowerInvariant())
			{
				case "accept":
					http.Accept = value;
					break;
				case "user-agent":
					http.UserAgent = value;
					break;
				case "content-length":
					break;
				case "connection":
					http.KeepAlive = !string.Equals(value, "close", StringComparison.OrdinalIgnoreCase);
					break;
				case "referer":
					http.Referer = value;
					break;
				case "expect":
					break;
				case "host":
					http.Host = value;
					break;
				default:
					http.Headers[name] = value;
					break;
			}
		}

		public static byte[] ReadResponse(HttpWebResponse response, out Dictionary<string, string> headers)
		{
			headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (string key in response.Headers.AllKeys)
			{
				headers[key] = response.Headers[key];
			}
			headers["STATUS"] = "HTTP/1.1 " + (int)response.StatusCode + " " + response.StatusDescription;
			using (Stream stream = response.GetResponseStream())
			using (MemoryStream memory = new MemoryStream())
			{
				if (stream != null)
				{
					stream.CopyTo(memory);
				}
				return memory.ToArray();
			}
		}
	}
}
