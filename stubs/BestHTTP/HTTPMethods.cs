// Stands in for BestHTTP's HTTPMethods: the request methods the game uses.
namespace BestHTTP
{
    public enum HTTPMethods
    {
        Get,
        Post,
        Put
    }
}
