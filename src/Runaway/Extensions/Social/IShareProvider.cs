/*
 * Defines share platforms, share outcomes and a provider contract that shares a local image file
 * with a display name, message and hashtag, and reports whether it is logged in for sharing.
 */
using System;

namespace Runaway.Extensions.Social {
    public enum SharePlatform {
        Facebook,
        Twitter,
        Instagram,
        Native
    }
    
    /// <summary>
    /// Success is 0 and so the default value of a ShareResult.
    /// </summary>
    public enum ShareResult {
        Success,
        Cancelled,
        SourceFileError,
        ServerPostError,
        ServerResponseError,
        InvalidProvider,
        LogInError
    }

    public interface IShareProvider {
        /// <summary>
        /// The outcome arrives through the result callback as a ShareResult plus a string, apart
        /// from the bool this method returns.
        /// </summary>
        bool ShareLocalImage(string filePath, string fileDisplayName, string message, string hashTag, Action<ShareResult, string> result);
        bool IsLoggedInForShare { get; }
    }
}
