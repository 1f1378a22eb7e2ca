// Stand-in for the RalrevoGCM push-message plugin: no push service, so never registered and no messages.
using System;
using System.Collections.Generic;

public class RalrevoGCM
{
    public static RalrevoGCM instance = new RalrevoGCM();

    // Opened push messages (JSON texts); stays empty.
    public List<string> messagesToTrack = new List<string>();

    public static void Initialize()
    {
    }

    public static bool IsRegistered()
    {
        return false;
    }

    public static string GetRegistrationId()
    {
        return string.Empty;
    }

    // The callback would get the registration id; without a push service it is never called.
    public static void Register(Action<string> onRegistered)
    {
    }

    public void RetrieveNotifications()
    {
    }
}
