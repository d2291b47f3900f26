/*
 * Implements the request contract as plain storage: each property reads and writes its own field
 * with no checks, so any value, null included, is kept as given.
 */
namespace WidgetContentRouter
{
	/// <summary>
	/// Only a property holder.
	/// </summary>
	public class RequestMessage : IRequestMessage
	{
		/// <summary>
		/// Being protected internal, these fields can also be set directly by subclasses or
		/// same-assembly code, bypassing the properties.
		/// </summary>
		protected internal string m_szURL;
		protected internal string m_szMid;
		protected internal string m_szSku;
		protected internal string m_szCid;
		protected internal string m_szPty;

		public string URL
		{
			get { return m_szURL; }
			set { m_szURL = value; }
		}

		public string Mid
		{
			get { return m_szMid; }
			set { m_szMid = value; }
		}

		public string Sku
		{
			get { return m_szSku; }
			set { m_szSku = value; }
		}

		public string Cid
		{
			get { return m_szCid; }
			set { m_szCid = value; }
		}

		public string Pty
		{
			get { return m_szPty; }
			set { m_szPty = value; }
		}
	}
}
