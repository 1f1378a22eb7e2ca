// Stand-in for the AppsFlyer Unity plugin (install attribution): every call does nothing.
public static class AppsFlyer
{
    public static void setAppsFlyerKey(string key)
    {
    }

    public static void setCustomerUserID(string id)
    {
    }

    public static void trackAppLaunch()
    {
    }
}
