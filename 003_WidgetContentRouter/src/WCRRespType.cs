/*
 * Lists the result kinds reported alongside each finished download's text.
 */
namespace WidgetContentRouter
{
	public enum WCRRespType
	{
		NotFound,
		NotResponse,
		NotChanged,
		RespOK,
		NotDefined
	}
}
