/*
 * Two callback signatures taking an HTTP response with byte array or string content.
 */
using CI.HttpClient;

namespace UPlatform {
	public delegate void ProcessDataDelegateBytes (HttpResponseMessage<byte[]> r);
	public delegate void ProcessDataDelegateString (HttpResponseMessage<string> r);
}
