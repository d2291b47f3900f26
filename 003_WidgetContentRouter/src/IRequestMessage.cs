/*
 * Declares the string values a caller supplies for one content request.
 */
namespace WidgetContentRouter
{
	public interface IRequestMessage
	{
		string URL { get; set; }
		string Mid { get; set; }
		string Sku { get; set; }
		string Cid { get; set; }
		string Pty { get; set; }
	}
}
