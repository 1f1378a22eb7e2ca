// Stand-in for the Facebook Unity SDK's namespace Facebook: the callback delegates and the HTTP method of FB.API.
namespace Facebook
{
    public delegate void InitDelegate();

    public delegate void FacebookDelegate(FBResult result);

    public enum HttpMethod
    {
        GET
    }
}
