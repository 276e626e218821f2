// Stand-in for CI.HttpClient's HttpCompletionOption: when the response callback fires.
namespace CI.HttpClient
{
    public enum HttpCompletionOption
    {
        AllResponseContent
    }
}
