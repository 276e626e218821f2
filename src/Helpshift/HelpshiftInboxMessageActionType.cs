/*
 * Seven inbox message actions numbered 0 to 6, with UNKNOWN as the default.
 */
namespace Helpshift
{
	public enum HelpshiftInboxMessageActionType
	{
		UNKNOWN,
		OPEN_DEEP_LINK,
		SHOW_FAQS,
		SHOW_FAQ_SECTION,
		SHOW_CONVERSATION,
		SHOW_SINGLE_FAQ,
		SHOW_ALERT_TO_RATE_APP,
	}
}
