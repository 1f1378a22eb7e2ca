// Stand-in for the Facebook Unity SDK's FB: no network, one local user and their friends (set by the host); a login is kept
// in the app's data folder until Logout, as the SDK keeps it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using Facebook;

public static class FB
{
    public const string AccessToken = "local-access-token";

    static FBUser localUser = new FBUser("100000000000001", "Local", "Player", "male");

    // The phone's Facebook account; another account's login does not count for it.
    public static FBUser LocalUser
    {
        get { return localUser; }
        set
        {
            IsLoggedIn &= value.Id == localUser.Id;
            localUser = value;
        }
    }

    // Friends who also play, answered by "me/friends" and the user query.
    public static readonly List<FBUser> Friends = new List<FBUser>();

    // The app requests sent, their message and recipients, for a test to read.
    public static readonly List<(string Message, string[] To)> SentRequests = new List<(string, string[])>();

    public static bool isInitCalled { get; private set; }

    public static bool IsLoggedIn { get; private set; }

    public static string UserId
    {
        get { return IsLoggedIn ? LocalUser.Id : string.Empty; }
    }

    static string Session
    {
        get { return Path.Combine(UnityEngine.Application.persistentDataPath, "fb-session"); }
    }

    public static void Init(InitDelegate onInitComplete)
    {
        isInitCalled = true;
        IsLoggedIn |= File.Exists(Session) && File.ReadAllText(Session) == LocalUser.Id;
        onInitComplete();
    }

    public static void Login(string scope, FacebookDelegate callback)
    {
        IsLoggedIn = true;
        File.WriteAllText(Session, LocalUser.Id);
        callback(new FBResult(JsonSerializer.Serialize(new { user_id = LocalUser.Id, access_token = AccessToken })));
    }

    public static void Logout()
    {
        IsLoggedIn = false;
        File.Delete(Session);
    }

    // Answers "me/friends..." ({"data": [friends]}) and "fql?q=..." ({"data": [the users whose quoted id is in the query]}).
    public static void API(string query, HttpMethod method, FacebookDelegate callback)
    {
        query = query.TrimStart('/');
        object reply = null;
        string error = null;
        if (!IsLoggedIn)
            error = "Not logged in";
        else if (query.StartsWith("me/friends"))
            reply = new { data = Friends.Select(u => new { id = u.Id, first_name = u.FirstName, last_name = u.LastName, gender = u.Gender }) };
        else if (query.StartsWith("fql"))
        {
            string fql = Uri.UnescapeDataString(query.Replace('+', ' '));
            var users = new[] { LocalUser }.Concat(Friends).Where(u => fql.Contains("'" + u.Id + "'"));
            reply = new { data = users.Select(u => new { uid = u.Id, first_name = u.FirstName, last_name = u.LastName, sex = u.Gender }) };
        }
        else
            error = "Unsupported query: " + query;
        callback(error != null ? new FBResult(null, error) : new FBResult(JsonSerializer.Serialize(reply)));
    }

    // No dialog: the request counts as sent to the ids in `to`, or else to the friends (up to maxRecipients) the dialog lists.
    public static void AppRequest(string message, string[] to = null, string filters = "", string[] excludeIds = null, int? maxRecipients = null, string data = "", string title = "", FacebookDelegate callback = null)
    {
        string[] recipients = to ?? Friends.Select(u => u.Id).Take(maxRecipients ?? Friends.Count).ToArray();
        SentRequests.Add((message, recipients));
        UnityEngine.Debug.Log("FB: request \"" + message + "\" sent to " + string.Join(",", recipients));
    }
}
