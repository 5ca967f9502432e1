// Stand-in for the Facebook SDK for Unity (Facebook.Unity): the result interfaces that the SDK
// hands to callbacks (IResult, ILoginResult, IGraphResult, IAppRequestResult, IShareResult,
// IPayResult, IAppLinkResult), with the members FacebookManager.cs, CStoreManager.cs and
// UnityDeeplinks.cs read, and the one class that carries them.
namespace Facebook.Unity
{
    public interface IResult
    {
        string Error { get; }

        string RawResult { get; }

        bool Cancelled { get; }
    }

    public interface ILoginResult : IResult
    {
    }

    public interface IGraphResult : IResult
    {
    }

    public interface IAppRequestResult : IResult
    {
    }

    public interface IShareResult : IResult
    {
        string PostId { get; }
    }

    public interface IPayResult : IResult
    {
        long ErrorCode { get; }
    }

    public interface IAppLinkResult : IResult
    {
        string Url { get; }

        string TargetUrl { get; }
    }

    /// <summary>
    /// The one result object the stand-in gives every callback; Error is null on success.
    /// </summary>
    internal sealed class StandInResult : ILoginResult, IGraphResult, IAppRequestResult, IShareResult, IPayResult, IAppLinkResult
    {
        public string Error { get; set; }

        public string RawResult { get; set; }

        public bool Cancelled { get; set; }

        public string PostId { get; set; }

        public long ErrorCode { get; set; }

        public string Url { get; set; }

        public string TargetUrl { get; set; }

        public override string ToString()
        {
            return RawResult ?? Error ?? string.Empty;
        }
    }
}
