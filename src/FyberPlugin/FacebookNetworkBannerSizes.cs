/*
 * Defines fixed banner sizes for the FacebookAudienceNetwork network, each pairing that network
 * name with a width and height, for use by code elsewhere in the plugin.
 */
namespace FyberPlugin
{

    public class FacebookNetworkBannerSizes
    {
        private const string NETWORK_NAME = "FacebookAudienceNetwork";

        public static readonly NetworkBannerSize BANNER_50 = new NetworkBannerSize(NETWORK_NAME, new BannerSize(-1, 50));
        public static readonly NetworkBannerSize BANNER_90 = new NetworkBannerSize(NETWORK_NAME, new BannerSize(-1, 90));
        public static readonly NetworkBannerSize RECTANGLE_HEIGHT_250 = new NetworkBannerSize(NETWORK_NAME, new BannerSize(300, 250));
    }
}
