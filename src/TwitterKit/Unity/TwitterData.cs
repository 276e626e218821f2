/*
 * Data types for a Twitter session, its auth token and an API error, with conversion to and from
 * JSON through MiniJSON. Serialize goes through ToDictionary on the session and the token,
 * producing the keys id, user_name and auth_token with token and secret nested inside; Deserialize
 * reads the same keys back, so the two must change together. Constructors are internal and setters
 * private, so outside this assembly these objects are read-only.
 */
using System;
using System.Collections.Generic;
using TwitterKit.ThirdParty.MiniJSON;

namespace TwitterKit.Unity
{
	public class TwitterSession 
	{
        internal TwitterSession(long id, string userName, AuthToken authToken)
        {
            this.id = id;
            this.userName = userName;
            this.authToken = authToken;
        }

        public long id { get; private set; }
        public string userName { get; private set; }
        public AuthToken authToken { get; private set; }

        /// <summary>
        /// authToken must be non-null, because its own dictionary is nested under auth_token.
        /// </summary>
        internal Dictionary<string,object> ToDictionary() {
            Dictionary<string,object> data = new Dictionary<string,object>();
            data.Add("id", id);
            data.Add("user_name", userName);
            data.Add("auth_token", authToken.ToDictionary());
            return data;
        }

        internal static string Serialize(TwitterSession session) {
            return Json.Serialize(session.ToDictionary());
        }

        /// <summary>
        /// Null or empty input returns null; any other input must be a JSON object with every key
        /// present, or the dictionary lookup throws KeyNotFoundException.
        /// </summary>
        internal static TwitterSession Deserialize(string session) {
            if (session == null || session.Length == 0) {
                return null;
            }
            Dictionary<string,object> dict = Json.Deserialize(session) as Dictionary<string,object>;
            
            // Convert.ToInt64 accepts whatever numeric type the JSON parser produced for the id.
            long id = Convert.ToInt64(dict["id"]);
            string userName = dict["user_name"] as string;

            Dictionary<string,object> authTokenDict = dict["auth_token"] as Dictionary<string,object>;
            string token = authTokenDict["token"] as string;
            string secret = authTokenDict["secret"] as string;

            return new TwitterSession(id, userName, new AuthToken(token, secret));
        }
	}

    public class AuthToken
    {
        internal AuthToken(string token, string secret)
        {
            this.token = token;
            this.secret = secret;
        }

        public string token { get; private set; }
        public string secret { get; private set; }

        internal Dictionary<string, object> ToDictionary()
        {
            Dictionary<string,object> data = new Dictionary<string,object>();
            data.Add("token", token);
            data.Add("secret", secret);
            return data;
        }
    }

    public class ApiError
    {
        internal ApiError(int code, string message)
        {
            this.code = code;
            this.message = message;
        }

        public int code { get; private set; }
        public string message { get; private set; }

        /// <summary>
        /// Same contract as the session: empty input gives null, and the JSON must carry both code
        /// and message keys.
        /// </summary>
        internal static ApiError Deserialize(string error) {
            if (error == null || error.Length == 0) {
                return null;
            }
            Dictionary<string,object> dict = Json.Deserialize(error) as Dictionary<string,object>;
            int code = Convert.ToInt32(dict["code"]);
            string message = dict["message"] as string;
            return new ApiError(code, message);
        }
    }
}
