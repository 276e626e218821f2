/*
 * Holds a user's server record: the account, the game entry, a timestamp, the server version and
 * the game's own state typed as GameData. Two entry points accept string or byte-array HTTP
 * responses. Both record the status, fill this object from the JSON body on success, re-serialize
 * the game state into userGameBucketsJson and then invoke userDelegate. The byte path also flags a
 * null body as a serialization error and skips parsing in that case.
 */
using CI.HttpClient;
using Newtonsoft.Json;
using System.Text;

namespace UPlatform
{
    /// <summary>
    /// User data.
    /// </summary>
    public class UserData<GameData, TPublicData> : ReturnedData where GameData : new()
    {
        public uint time;
        /// <summary>
        /// The new() constraint lets the game state exist as a fresh default before any response is
        /// parsed.
        /// </summary>
        public GameData userGameBuckets = new GameData();
        public string userGameBucketsJson;
        public User user = new User ();
        public UserGame<TPublicData> userGame = new UserGame<TPublicData> ();
        public int serverVersion;

        public ProcessUserDelegate<UserData<GameData, TPublicData>> userDelegate;

        /// <summary>
        /// Set when attempting to serialize the user data, but the resultant data was missing (probably corrupted)
        /// </summary>
        private bool _hasSerializationError;

        public UserData (ProcessUserDelegate<UserData<GameData, TPublicData>> ud)
        {
            userDelegate = ud;
        }

        /// <summary>
        /// Alias for userGameBuckets; both names read and write the same object.
        /// </summary>
        public GameData userGameBucket
        {
            get { return userGameBuckets; }
            set { userGameBuckets = value; }
        }

        internal void ProcessStringResponse (HttpResponseMessage<string> responseMessage)
        {
            StatusCode = responseMessage.StatusCode;
            IsSuccessStatusCode = responseMessage.IsSuccessStatusCode;
            if (IsSuccessStatusCode) 
            {
                var body = responseMessage.Data;

                JsonConvert.PopulateObject (body, this);
                // The JSON is produced from the parsed object, not the raw body, so it holds only
                // what GameData kept after parsing.
                userGameBucketsJson =  JsonConvert.SerializeObject(userGameBuckets);
            }

            userDelegate.Invoke (this);
        }

        internal void ProcessBytesResponse (HttpResponseMessage<byte[]> responseMessage)
        {
            StatusCode = responseMessage.StatusCode;
            IsSuccessStatusCode = responseMessage.IsSuccessStatusCode;
            // A null body counts as an error even when the status is successful; parsing is
            // skipped, but the delegate still runs.
            _hasSerializationError = responseMessage.Data == null;

            if (IsSuccessStatusCode && !_hasSerializationError) 
            {
                var body = Encoding.UTF8.GetString (responseMessage.Data);

                JsonConvert.PopulateObject (body, this);
                userGameBucketsJson =  JsonConvert.SerializeObject(userGameBuckets);
            }

            userDelegate.Invoke (this);
        }
    }
}
