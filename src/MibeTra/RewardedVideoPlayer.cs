/*
 * Receives video availability, start and finish callbacks, where finish gets a message string, and
 * supplies app id, security token and user id strings.
 */
namespace MibeTra {
namespace Advertising {
    public interface RewardedVideoPlayer {
        void OnVideoAvailable();
        void OnVideoUnavailable();
        void OnVideoStart();
        void OnVideoFinish(string msg);
        string AppId { get; }
        string SecurityToken { get; }
        string UserId { get; }
    }
}
}
