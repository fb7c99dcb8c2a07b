// Stand-in for UnityEngine.Networking (Unity engine): UnityWebRequest with real transfers (file:// read from disk, http(s):// via HttpClient).
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
	public class DownloadHandler : IDisposable
	{
		internal byte[] pData;

		public byte[] data => pData;
		public string text => pData == null ? null : Encoding.UTF8.GetString(pData);
		public bool isDone { get; internal set; }

		internal void receive(byte[] bytes) { pData = bytes; isDone = true; }
		public virtual void Dispose() { pData = null; }
	}

	public sealed class DownloadHandlerBuffer : DownloadHandler { }

	/// <summary>Decodes the received bytes into a texture on first access.</summary>
	public sealed class DownloadHandlerTexture : DownloadHandler
	{
		private Texture2D pTexture;
		/// <summary>
		/// The readable flag is ignored here. In Unity it decides whether scripts can read the
		/// decoded texture's pixels.
		/// </summary>
		public DownloadHandlerTexture(bool readable) { }

		public Texture2D texture
		{
			get
			{
				if (pTexture == null && pData != null)
				{
					pTexture = new Texture2D(2, 2);
					if (!pTexture.LoadImage(pData)) pTexture = null;
				}
				return pTexture;
			}
		}
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		internal void finish() { complete(); }
	}

	public class UnityWebRequest : IDisposable
	{
		public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

		private static readonly HttpClient sClient = new HttpClient { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
		private UnityWebRequestAsyncOperation pOperation;

		public UnityWebRequest(string url, string method, DownloadHandler downloadHandler)
		{
			this.url = url;
			this.method = method;
			this.downloadHandler = downloadHandler;
		}

		public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer());

		public string url { get; set; }
		public string method { get; set; }
		/// <summary>Seconds; 0 waits without limit.</summary>
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public Result result { get; private set; } = Result.InProgress;
		public string error { get; private set; }
		public bool isDone { get; private set; }

		/// <summary>Starts the transfer; the returned operation is done (and yields in a coroutine resume) once it ends.</summary>
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			if (pOperation != null) throw new InvalidOperationException("UnityWebRequest has already been sent; its field cannot be altered");
			pOperation = new UnityWebRequestAsyncOperation();
			Uri uri;
			if (!Uri.TryCreate(url, UriKind.Absolute, out uri)) end(Result.ConnectionError, "Cannot resolve destination host", null);
			else if (uri.IsFile) readFile(uri.LocalPath);
			else Task.Run(() => download(uri));
			return pOperation;
		}

		private void readFile(string path)
		{
			try { end(Result.Success, null, File.ReadAllBytes(path)); }
			catch (Exception) { end(Result.ConnectionError, "Cannot connect to destination host", null); }
		}

		private async Task download(Uri uri)
		{
			try
			{
				using (var cts = new System.Threading.CancellationTokenSource())
				{
					if (timeout > 0) cts.CancelAfter(TimeSpan.FromSeconds(timeout));
					using (var request = new HttpRequestMessage(new HttpMethod(method), uri))
					using (HttpResponseMessage response = await sClient.SendAsync(request, cts.Token))
					{
						byte[] body = await response.Content.ReadAsByteArrayAsync(cts.Token);
						int code = (int)response.StatusCode;
						if (response.IsSuccessStatusCode) end(Result.Success, null, body);
						else end(Result.ProtocolError, "HTTP/1.1 " + code + " " + response.ReasonPhrase, body);
					}
				}
			}
			catch (OperationCanceledException) { end(Result.ConnectionError, "Request timeout", null); }
			catch (Exception) { end(Result.ConnectionError, "Cannot connect to destination host", null); }
		}

		private void end(Result outcome, string message, byte[] body)
		{
			if (body != null) downloadHandler?.receive(body);
			error = message;
			result = outcome;
			isDone = true;
			pOperation.finish();
		}

		public void Dispose() { downloadHandler?.Dispose(); }
	}

	public static class UnityWebRequestTexture
	{
		public static UnityWebRequest GetTexture(string uri) => new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(true));
	}
}
