// Stand-in for CI.HttpClient's HttpAction: the HTTP method of a request.
namespace CI.HttpClient
{
    public enum HttpAction
    {
        Get,
        Post,
        Delete
    }
}
