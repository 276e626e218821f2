// Stand-in for CI.HttpClient's UploadStatusMessage: the upload progress type (no caller reads it).
namespace CI.HttpClient
{
    public class UploadStatusMessage
    {
    }
}
