// Stand-in for the Facebook SDK's result interfaces (Facebook.Unity.IResult, IShareResult): what a dialog answered.
namespace Facebook.Unity
{
    public interface IResult
    {
        bool Cancelled { get; }

        string Error { get; }

        string RawResult { get; }
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }
}
