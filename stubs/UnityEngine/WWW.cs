// Stand-in for the engine's scripting API: a web request, an HTTP GET through the framework's client.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : IDisposable
	{
		private static readonly HttpClient client = new HttpClient();
		private readonly Task<string> request;

		public string url { get; private set; }

		public WWW(string url)
		{
			this.url = url;
			request = client.GetStringAsync(url);
		}

		public bool isDone
		{
			get { return request.IsCompleted; }
		}

		public string text
		{
			get { return request.IsCompletedSuccessfully ? request.Result : ""; }
		}

		public string error
		{
			get { return request.IsFaulted ? request.Exception.InnerException.Message : null; }
		}

		public static string EscapeURL(string s)
		{
			return Uri.EscapeDataString(s ?? "").Replace("%20", "+");
		}

		/// <summary>
		/// Does nothing in this stub, so the request keeps running; Unity's WWW aborts its download
		/// on Dispose.
		/// </summary>
		public void Dispose()
		{
		}
	}
}
