namespace WidgetContentRouter
{
	public class WidgetContentRouter
	{
		/// <summary>
		/// strJSON holds the body text only with RespOK; every other result passes an empty string.
		/// </summary>
		public delegate void Delegate_WCRDownload(string strJSON, WCRRespType wcrRespType);

		public event Delegate_WCRDownload OnWCRDownloadFinished;

		#region Singleton
		//! Singleton lock object.
		private static object m_objInstanceLock = new object();

		//! Singleton manager object.
		private static WidgetContentRouter m_Instance = null;

		/// <summary>
		/// Method that returns the WidgetContentRouter singleton.
		/// </summary>
		/// <returns>A unique WidgetContentRouter singleton object that is created on first use.</returns>
		public static WidgetContentRouter GetInstance()
		{
			// The lock ensures that concurrent first calls still create only one instance.
			lock (m_objInstanceLock)
			{
				if (m_Instance == null)
				{
					m_Instance = new WidgetContentRouter();
				}
			}
			return m_Instance;
		}
		#endregion
		//-----------------------------------------------

		protected internal WidgetContentRouter()
		{
		}

		#region Variables
		#endregion
		//--------------------------------------------------
		#region Methods

		private System.Net.HttpWebRequest m_HttpWebRequest = null;

		//Asynchronous handling		
		private void ResponseCallback(System.IAsyncResult asynchronousResult)
		{
			string text = string.Empty;
			// Set once the result is raised, so that a subscriber's exception doesn't raise a second one.
			bool bRaised = false;
			System.Net.HttpWebResponse response = null;

			try
			{
				// An error status comes as a WebException that holds the response.
				response = m_HttpWebRequest.EndGetResponse(asynchronousResult) as System.Net.HttpWebResponse;

				if (response == null)
				{
					bRaised = true;
					OnWCRDownloadFinished(string.Empty, WCRRespType.NotFound);
					return;
				}

				System.Net.HttpStatusCode httpstatus = response.StatusCode;


				if (httpstatus == System.Net.HttpStatusCode.OK)
				{
					System.IO.StreamReader sr = new System.IO.StreamReader(response.GetResponseStream());
					text = sr.ReadToEnd();
					// Subscribers run on the thread that runs this callback, which is not
					// necessarily the UI thread.
					bRaised = true;
					OnWCRDownloadFinished(text, WCRRespType.RespOK);
					sr.Close();
				}
				else if (httpstatus == System.Net.HttpStatusCode.NotFound)
				{
					bRaised = true;
					OnWCRDownloadFinished(string.Empty, WCRRespType.NotFound);
				}
				else
				{
					bRaised = true;
					OnWCRDownloadFinished(string.Empty, WCRRespType.NotResponse);
				}
			}
			catch (System.Net.WebException ex)
			{
				if (!bRaised)
				{
					// No response at all, as from an unreachable server, is NotFound too.
					response = ex.Response as System.Net.HttpWebResponse;
					OnWCRDownloadFinished(string.Empty, (response == null || response.StatusCode == System.Net.HttpStatusCode.NotFound) ? WCRRespType.NotFound : WCRRespType.NotResponse);
				}
			}
			catch (System.Exception)
			{
				if (!bRaised)
					OnWCRDownloadFinished(string.Empty, WCRRespType.NotResponse);
			}
			finally
			{
				if (response != null)
					response.Close();
			}
		}

		//Asynchronous handling		
		private void GetStreamCallback(System.IAsyncResult asynchronousResult)
		{
			// AsyncState must be an IRequestMessage. Pty is not sent in this body, e.g.
			// "mid=7&sku=A1&cid=c".
			IRequestMessage request = (IRequestMessage)asynchronousResult.AsyncState;

			string postData = "mid=" + System.Net.WebUtility.UrlEncode(request.Mid) + "&sku=" + System.Net.WebUtility.UrlEncode(request.Sku) + "&cid=" + System.Net.WebUtility.UrlEncode(request.Cid);
			System.Text.UTF8Encoding encoding = new System.Text.UTF8Encoding();
			byte[] byteArray = encoding.GetBytes(postData);

			// End the operation
			System.IO.Stream postStream = m_HttpWebRequest.EndGetRequestStream(asynchronousResult);

			postStream.Write(byteArray, 0, byteArray.Length);
			postStream.Close();

			m_HttpWebRequest.BeginGetResponse(new System.AsyncCallback(ResponseCallback), request);
		}
		#endregion

		#region HTTP LOAD-INTERFACE

		public void RequestMessage(IRequestMessage request)
		{
			// A null request is reported as NotFound.
			if (request == null || request.URL == null)
			{
				OnWCRDownloadFinished(string.Empty, WCRRespType.NotFound);
				return;
			}

			System.Text.StringBuilder sbuilder = new System.Text.StringBuilder(request.URL);
			sbuilder.Append("?mid=");
			sbuilder.Append(System.Net.WebUtility.UrlEncode(request.Mid));
			sbuilder.Append("&sku=");
			sbuilder.Append(System.Net.WebUtility.UrlEncode(request.Sku));
			sbuilder.Append("&cid=");
			sbuilder.Append(System.Net.WebUtility.UrlEncode(request.Cid));
			// For example, Mid "7", Sku "A1", Cid "c" and Pty "x" give URL +
			// "?mid=7&sku=A1&cid=c&pty=x". An empty Pty drops "&pty=".
			if(!string.IsNullOrEmpty(request.Pty))
			{
				sbuilder.Append("&pty=");
				sbuilder.Append(System.Net.WebUtility.UrlEncode(request.Pty));
			}
			string url = sbuilder.ToString();

			//Setting up the request
			m_HttpWebRequest = System.Net.WebRequest.CreateHttp(url);

			//GET
			m_HttpWebRequest.Method = "GET";
			// Only one request may be outstanding. ResponseCallback ends whichever request this
			// field holds when the callback fires.
			m_HttpWebRequest.BeginGetResponse(new System.AsyncCallback(ResponseCallback), m_HttpWebRequest);
		}
		#endregion
	}
}
