/*
 * Twitter client contract, visible only inside its assembly: initialise with consumer credentials,
 * log in or out, get the session, request email and compose.
 */
using TwitterKit.Unity;

namespace TwitterKit.Internal
{
	interface ITwitter
	{
		void Init(string consumerKey, string consumerSecret);
		void LogIn();
		void LogOut();
		TwitterSession Session();
		void RequestEmail(TwitterSession session);
		void Compose(TwitterSession session, string imageUri, string text, string[] hashtags);
	}
}
