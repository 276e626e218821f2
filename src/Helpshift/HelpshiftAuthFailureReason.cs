/*
 * Two reasons: AUTH_TOKEN_NOT_PROVIDED is 0 and INVALID_AUTH_TOKEN is 1.
 */
namespace Helpshift
{
	public enum HelpshiftAuthFailureReason
	{
		AUTH_TOKEN_NOT_PROVIDED,
		INVALID_AUTH_TOKEN
	}
}
