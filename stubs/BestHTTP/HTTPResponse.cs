// Stands in for BestHTTP's HTTPResponse: status, body, and the fragments of a streamed body.
using System.Collections.Generic;
using System.Text;

namespace BestHTTP
{
    public class HTTPResponse
    {
        List<byte[]> streamedFragments;
        string dataAsText;

        internal HTTPResponse(int statusCode, string message)
        {
            StatusCode = statusCode;
            Message = message;
        }

        public int StatusCode { get; }

        public string Message { get; }

        public bool IsSuccess
        {
            get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; }
        }

        // Null for a streamed response: its body is handed on in fragments.
        public byte[] Data { get; internal set; }

        public string DataAsText
        {
            get
            {
                if (Data == null)
                {
                    return string.Empty;
                }
                return dataAsText ??= Encoding.UTF8.GetString(Data);
            }
        }

        public bool IsStreamingFinished { get; internal set; }

        internal void AddStreamedFragment(byte[] fragment)
        {
            (streamedFragments ??= new List<byte[]>()).Add(fragment);
        }

        // Returns the fragments that arrived since the last call (null when none) and forgets them.
        public List<byte[]> GetStreamedFragments()
        {
            if (streamedFragments == null || streamedFragments.Count == 0)
            {
                return null;
            }
            List<byte[]> result = streamedFragments;
            streamedFragments = null;
            return result;
        }
    }
}
