// Stand-in for the RalrevoGCM push-message plugin: no push service; registering gives this install a registration id, kept in
// the app's data folder, and the push messages the user opened (set by the host) are retrieved once.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class RalrevoGCM
{
    public static RalrevoGCM instance = new RalrevoGCM();

    // The push messages the user has opened (JSON texts), not yet retrieved.
    public static readonly List<string> Opened = new List<string>();

    // The opened messages of the last retrieval.
    public List<string> messagesToTrack = new List<string>();

    static string Registration
    {
        get { return Path.Combine(Application.persistentDataPath, "gcm-registration"); }
    }

    public static void Initialize()
    {
    }

    public static bool IsRegistered()
    {
        return File.Exists(Registration);
    }

    public static string GetRegistrationId()
    {
        return IsRegistered() ? File.ReadAllText(Registration) : string.Empty;
    }

    public static void Register(Action<string> onRegistered)
    {
        File.WriteAllText(Registration, "local-" + Guid.NewGuid().ToString("N"));
        onRegistered(GetRegistrationId());
    }

    public void RetrieveNotifications()
    {
        messagesToTrack = new List<string>(Opened);
        Opened.Clear();
    }
}
