// Stand-in for BestHTTP's HTTPResponse: the status code and the body of an answer, as
// HttpPool.cs reads them.
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        private readonly byte[] _data;

        internal HTTPResponse(int statusCode, byte[] data)
        {
            StatusCode = statusCode;
            _data = data ?? new byte[0];
        }

        public int StatusCode { get; private set; }

        public string DataAsText
        {
            get { return Encoding.UTF8.GetString(_data); }
        }
    }
}
