// Stands in for the engine's UnityEngine.WWW: an asynchronous download, yieldable from a coroutine.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>
	/// Starts at construction: a GET (or a POST of the WWWForm) through a new HttpClient that uses
	/// the default proxy, or the read of a file:// url. isDone once finished; error is null on success.
	/// </summary>
	public class WWW : CustomYieldInstruction, IDisposable
	{
		private readonly string _url;
		private readonly CancellationTokenSource _cancel = new CancellationTokenSource();
		private volatile bool _isDone;
		private byte[] _bytes = new byte[0];
		private string _error;
		private long _bytesDownloaded;
		private long _length = -1;
		private AssetBundle _assetBundle;
		private bool _assetBundleRead;

		public WWW(string p_url) : this(p_url, null)
		{
		}

		public WWW(string p_url, WWWForm p_form)
		{
			_url = p_url;
			byte[] l_post = p_form != null ? p_form.data : null;
			Task.Run(() => Run(l_post));
		}

		public string url
		{
			get { return _url; }
		}

		public bool isDone
		{
			get { return _isDone; }
		}

		public override bool keepWaiting
		{
			get { return !_isDone; }
		}

		/// <summary>Null on success; the failure otherwise (only once done).</summary>
		public string error
		{
			get { return _isDone ? _error : null; }
		}

		public byte[] bytes
		{
			get { return _isDone ? _bytes : new byte[0]; }
		}

		/// <summary>The bytes as UTF-8 text, without a byte order mark.</summary>
		public string text
		{
			get { return _isDone ? Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF') : string.Empty; }
		}

		public int bytesDownloaded
		{
			get { return (int)Interlocked.Read(ref _bytesDownloaded); }
		}

		public float progress
		{
			get
			{
				if (_isDone)
				{
					return 1f;
				}
				return _length > 0 ? Mathf.Clamp01((float)bytesDownloaded / _length) : 0f;
			}
		}

		/// <summary>A new texture made from the downloaded image bytes.</summary>
		public Texture2D texture
		{
			get
			{
				if (!_isDone)
				{
					return null;
				}
				Texture2D l_texture = new Texture2D(2, 2);
				l_texture.LoadImage(_bytes);
				return l_texture;
			}
		}

		/// <summary>The bundle in the downloaded bytes (null when they are not one); the same bundle on each call.</summary>
		public AssetBundle assetBundle
		{
			get
			{
				if (!_assetBundleRead && _isDone && _error == null)
				{
					_assetBundleRead = true;
					_assetBundle = AssetBundle.LoadFromMemory(_bytes);
				}
				return _assetBundle;
			}
		}

		/// <summary>Aborts a pending request; its result is dropped.</summary>
		public void Dispose()
		{
			_cancel.Cancel();
		}

		private async Task Run(byte[] p_post)
		{
			try
			{
				if (_url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
				{
					string l_path = _url.Substring("file://".Length);
					if (!File.Exists(l_path))
					{
						l_path = Uri.UnescapeDataString(l_path);
					}
					if (!File.Exists(l_path))
					{
						_error = "Couldn't open file " + l_path;
					}
					else
					{
						_bytes = await File.ReadAllBytesAsync(l_path, _cancel.Token);
						_length = _bytes.Length;
						Interlocked.Exchange(ref _bytesDownloaded, _bytes.Length);
					}
				}
				else
				{
					await Download(p_post);
				}
			}
			catch (Exception l_e)
			{
				_error = _cancel.IsCancellationRequested ? "aborted" : l_e.Message;
			}
			_isDone = true;
		}

		private async Task Download(byte[] p_post)
		{
			using (HttpClient l_client = new HttpClient(new HttpClientHandler { UseProxy = true }))
			using (HttpRequestMessage l_request = new HttpRequestMessage(p_post != null ? HttpMethod.Post : HttpMethod.Get, _url))
			{
				if (p_post != null)
				{
					l_request.Content = new ByteArrayContent(p_post);
					l_request.Content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
				}
				using (HttpResponseMessage l_response = await l_client.SendAsync(l_request, HttpCompletionOption.ResponseHeadersRead, _cancel.Token))
				using (Stream l_stream = await l_response.Content.ReadAsStreamAsync(_cancel.Token))
				using (MemoryStream l_memory = new MemoryStream())
				{
					_length = l_response.Content.Headers.ContentLength ?? -1;
					byte[] l_buffer = new byte[16384];
					int l_read;
					while ((l_read = await l_stream.ReadAsync(l_buffer, 0, l_buffer.Length, _cancel.Token)) > 0)
					{
						l_memory.Write(l_buffer, 0, l_read);
						Interlocked.Add(ref _bytesDownloaded, l_read);
					}
					_bytes = l_memory.ToArray();
					if (!l_response.IsSuccessStatusCode)
					{
						_error = (int)l_response.StatusCode + " " + l_response.ReasonPhrase;
					}
				}
			}
		}
	}
}
