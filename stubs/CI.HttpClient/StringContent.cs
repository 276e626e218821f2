// Stand-in for CI.HttpClient's StringContent: a text request body with its media type.
using System.Text;

namespace CI.HttpClient
{
    public class StringContent
    {
        internal readonly byte[] Bytes;
        internal readonly string ContentType;

        public StringContent(string content, Encoding encoding, string mediaType)
        {
            Bytes = encoding.GetBytes(content);
            ContentType = mediaType + "; charset=" + encoding.WebName;
        }
    }
}
