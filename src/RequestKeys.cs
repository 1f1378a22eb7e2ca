/// <summary>
/// Form and parameter names sent to the server: params and snsig wrap every default body, and the
/// rest name login, version and device fields.
/// </summary>
public class RequestKeys
{
    public const string FORM_PARAMS_KEY = "params";
    public const string FORM_SNSIG_KEY = "snsig";

    public const string VERSION_KEY = "version";
    public const string DEVICE_INFO_KEY = "deviceInfo";
    public const string TRACKING_INFO_KEY = "trackingInfo";

    public const string SOC_ID_KEY = "socId";
    public const string GUEST_ID_KEY = "userId";

    public const string SN_KEY = "sn";
    public const string SIGN_KEY = "sig";
}
