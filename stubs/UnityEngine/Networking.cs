// Stand-in for Unity's UnityWebRequest (UnityEngine.Networking) and WWWForm, on .NET's HttpClient, which honours the
// standard http_proxy setting. A request runs in the background; at the start of the next frame the frame loop waits
// (in real time, at most the request's timeout) until it is done, so game time never passes a request.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	/// <summary>Form fields, sent as application/x-www-form-urlencoded.</summary>
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			Fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}
	}
}

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		public string text { get; internal set; } = "";
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation
	{
		public UnityWebRequest webRequest { get; internal set; }

		public override bool isDone
		{
			get { return webRequest.isDone; }
		}
	}

	public class UnityWebRequest : IDisposable
	{
		static readonly HttpClient _client = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };
		static readonly List<UnityWebRequest> _pending = new List<UnityWebRequest>();
		const int DefaultTimeout = 100;

		readonly string _url;
		string _method = "GET";
		WWWForm _form;
		Task _task;
		int _status;
		string _reason;
		string _body;
		string _failure;

		/// <summary>A GET request without a download handler, as in Unity.</summary>
		public UnityWebRequest(string url)
		{
			_url = url;
		}

		public static UnityWebRequest Post(string uri, WWWForm formData)
		{
			return new UnityWebRequest(uri) { _method = "POST", _form = formData, downloadHandler = new DownloadHandler() };
		}

		/// <summary>Seconds; 0 is no timeout of its own (HttpClient's 100 seconds).</summary>
		public int timeout { get; set; }
		public DownloadHandler downloadHandler { get; set; }
		public bool isDone { get; private set; }
		public bool isNetworkError { get; private set; }

		/// <summary>Null on success; the failure, or the HTTP status line of an error status.</summary>
		public string error { get; private set; }

		/// <summary>
		/// The progress is only 0 until the request is done and 1 after, unlike Unity, which
		/// reports fractions while the transfer runs.
		/// </summary>
		public float downloadProgress
		{
			get { return isDone ? 1 : 0; }
		}

		public float uploadProgress
		{
			get { return isDone ? 1 : 0; }
		}

		/// <summary>
		/// Sending a request again starts a second fetch in this stub, unlike Unity, which throws
		/// InvalidOperationException for a request already sent.
		/// </summary>
		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			HttpRequestMessage request = new HttpRequestMessage(new HttpMethod(_method), _url);
			if (_form != null)
			{
				request.Content = new FormUrlEncodedContent(_form.Fields);
			}
			TimeSpan limit = TimeSpan.FromSeconds(timeout > 0 ? timeout : DefaultTimeout);
			_task = Task.Run(() => Fetch(request, limit));
			_pending.Add(this);
			return new UnityWebRequestAsyncOperation { webRequest = this };
		}

		void Fetch(HttpRequestMessage request, TimeSpan limit)
		{
			using (CancellationTokenSource cancel = new CancellationTokenSource(limit))
			{
				try
				{
					using (HttpResponseMessage response = _client.SendAsync(request, cancel.Token).GetAwaiter().GetResult())
					{
						_status = (int)response.StatusCode;
						_reason = response.ReasonPhrase;
						_body = Encoding.UTF8.GetString(response.Content.ReadAsByteArrayAsync(cancel.Token).GetAwaiter().GetResult());
					}
				}
				catch (Exception)
				{
					_failure = cancel.IsCancellationRequested ? "Request timeout" : "Cannot connect to destination host";
				}
				finally
				{
					request.Dispose();
				}
			}
		}

		/// <summary>Unity releases the request's native side here; this one holds nothing once its HttpRequestMessage is released at the end of Fetch.</summary>
		public void Dispose()
		{
		}

		/// <summary>Called by the frame loop at the start of each frame: waits for the requests in flight and gives their results.</summary>
		internal static void FinishPending()
		{
			foreach (UnityWebRequest request in _pending.ToArray())
			{
				request._task.Wait();
				if (request._failure != null)
				{
					request.isNetworkError = true;
					request.error = request._failure;
				}
				else
				{
					request.error = request._status >= 400 ? "HTTP/1.1 " + request._status + " " + request._reason : null;
					if (request.downloadHandler != null)
					{
						request.downloadHandler.text = request._body;
					}
				}
				request.isDone = true;
			}
			_pending.Clear();
		}
	}
}
