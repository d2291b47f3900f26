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

			try
			{
				// A WebException thrown here is reported as NotFound, whatever the real status
				// was.
				System.Net.HttpWebResponse response = m_HttpWebRequest.EndGetResponse(asynchronousResult) as System.Net.HttpWebResponse;

				if (response == null)
				{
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
					OnWCRDownloadFinished(text, WCRRespType.RespOK);
					sr.Close();
				}
				else if (httpstatus == System.Net.HttpStatusCode.NotFound)
				{
					OnWCRDownloadFinished(string.Empty, WCRRespType.NotFound);
				}
				else
				{
					OnWCRDownloadFinished(string.Empty, WCRRespType.NotResponse);
				}
				response.Close();
			}
			catch (System.Net.WebException)
			{
				OnWCRDownloadFinished(string.Empty, WCRRespType.NotFound);
			}
			catch (System.Exception)
			{
				OnWCRDownloadFinished(string.Empty, WCRRespType.NotResponse);
			}
		}

		//Asynchronous handling		
		private void GetStreamCallback(System.IAsyncResult asynchronousResult)
		{
			// AsyncState must be a RequestMessage. Pty is not sent in this body, e.g.
			// "mid=7&sku=A1&cid=c".
			RequestMessage request = (RequestMessage)asynchronousResult.AsyncState;

			string postData = "mid=" + request.Mid + "&sku=" + request.Sku + "&cid=" + request.Cid;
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
			// A null request passes the cast and is reported as NotFound.
			RequestMessage r = (RequestMessage)request;
			if (r == null || r.URL == null)
			{
				OnWCRDownloadFinished(string.Empty, WCRRespType.NotFound);
				return;
			}

			System.Text.StringBuilder sbuilder = new System.Text.StringBuilder(r.URL);
			sbuilder.Append("?mid=");
			sbuilder.Append(r.Mid);
			sbuilder.Append("&sku=");
			sbuilder.Append(r.Sku);
			sbuilder.Append("&cid=");
			sbuilder.Append(r.Cid);
			// For example, Mid "7", Sku "A1", Cid "c" and Pty "x" give URL +
			// "?mid=7&sku=A1&cid=c&pty=x". An empty Pty drops "&pty=".
			if(!string.IsNullOrEmpty(r.Pty))
			{
				sbuilder.Append("&pty=");
				sbuilder.Append(r.Pty);
			}
			string postData = sbuilder.ToString();

			//Setting up the request
			m_HttpWebRequest = System.Net.WebRequest.CreateHttp(postData);

			//GET
			m_HttpWebRequest.Method = "GET";
			// Only one request may be outstanding. ResponseCallback ends whichever request this
			// field holds when the callback fires.
			m_HttpWebRequest.BeginGetResponse(new System.AsyncCallback(ResponseCallback), m_HttpWebRequest);
		}
		#endregion
	}
}
