// Stand-in for the game's Java wrapper of the Odnoklassniki (OK) SDK, com.ralrevo.android.fortuneslots.odnoklassniki.RalrevoUnityOK:
// a sign-in service with no network, one local OK user and their friends (set by the host); a login is kept in the app's
// data folder until logout. Replies go by message to the object named in init, in the forms OKPlugin and OKGate read.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public class OKUser
{
    public readonly string Id, FirstName, LastName, Gender;
    // A friend who has the game too (answered among appFriends).
    public readonly bool HasApp;

    public OKUser(string id, string firstName, string lastName, string gender, bool hasApp = false)
    {
        Id = id;
        FirstName = firstName;
        LastName = lastName;
        Gender = gender;
        HasApp = hasApp;
    }
}

public class RalrevoUnityOK
{
    public const string ClassName = "com.ralrevo.android.fortuneslots.odnoklassniki.RalrevoUnityOK";

    public static OKUser LocalUser = new OKUser("500000000001", "Local", "Player", "male");
    public static readonly List<OKUser> Friends = new List<OKUser>();
    // The invitations sent, as "uids: message".
    public static readonly List<string> Invites = new List<string>();

    static readonly RalrevoUnityOK instance = new RalrevoUnityOK();
    string receiver;
    bool loggedIn;

    static string Session
    {
        get { return Path.Combine(Application.persistentDataPath, "ok-session"); }
    }

    public static RalrevoUnityOK getInstance()
    {
        return instance;
    }

    // "init:<uid>" when the local user's login was kept, else "init".
    public void init(string objectName)
    {
        receiver = objectName;
        loggedIn = File.Exists(Session) && File.ReadAllText(Session) == LocalUser.Id;
        Send(loggedIn ? "init:" + LocalUser.Id : "init");
    }

    public bool authorized()
    {
        return loggedIn;
    }

    public void authorize()
    {
        loggedIn = true;
        File.WriteAllText(Session, LocalUser.Id);
        Reply(new { replyOn = "login", success = true, user = new { user_id = LocalUser.Id, first_name = LocalUser.FirstName,
            last_name = LocalUser.LastName, gender = LocalUser.Gender, pic_url = "" } });
    }

    public void logout()
    {
        loggedIn = false;
        File.Delete(Session);
    }

    public void requestFriends()
    {
        List<OKUser> friends = loggedIn ? Friends : new List<OKUser>();
        Reply(new { replyOn = "friends", friends = friends.Select(f => f.Id), appFriends = friends.Where(f => f.HasApp).Select(f => f.Id) });
    }

    // uids: comma-joined; answers those among the local user and the friends.
    public void requestUserInfo(string uids)
    {
        var users = Friends.Prepend(LocalUser).Where(u => loggedIn && uids.Split(',').Contains(u.Id));
        Reply(new { replyOn = "userInfo", users = users.Select(u => new { uid = u.Id, first_name = u.FirstName, last_name = u.LastName,
            gender = u.Gender, pic_5 = "" }) });
    }

    public void inviteFriends(string uids, string message)
    {
        Invites.Add(uids + ": " + message);
        Debug.Log("OK: invitation sent to " + uids);
    }

    void Reply(object reply)
    {
        Send(JsonSerializer.Serialize(reply));
    }

    void Send(string message)
    {
        UnityPlayer.UnitySendMessage(receiver, "ReceiverFromIOS", message);
    }
}
