// Stand-in for the phone the game runs on: its Facebook and OK accounts with their friends, the push messages the user opened,
// and the game's Android plugins (Java classes) that the engine's bridge reaches.
// Settings: --fb-user / --ok-user "id First Last gender", --fb-friend / --ok-friend "id First Last gender" (an OK friend
// ending in " app" has the game too), --push '{"u": serverId, "s": statId}'; the friend and push settings repeat.
using System.Linq;
using UnityEngine;

namespace Player
{
    public static class Phone
    {
        static readonly FBUser fbDefault = FB.LocalUser;
        static readonly OKUser okDefault = RalrevoUnityOK.LocalUser;

        // The phone as the settings in args (the Player's arguments, whose --hold and --drag take two values) say, the rest
        // as on a new phone.
        public static void Set(string[] args)
        {
            FB.LocalUser = fbDefault;
            RalrevoUnityOK.LocalUser = okDefault;
            FB.Friends.Clear();
            RalrevoUnityOK.Friends.Clear();
            RalrevoGCM.Opened.Clear();
            for (int i = 0; i + 1 < args.Length; i += 2)
            {
                if ((args[i] == "--hold" || args[i] == "--drag") && i + 2 < args.Length)
                {
                    i++;
                    continue;
                }
                string[] user = args[i + 1].Split(' ');
                if (args[i] == "--fb-user") FB.LocalUser = new FBUser(user[0], user[1], user[2], user[3]);
                else if (args[i] == "--fb-friend") FB.Friends.Add(new FBUser(user[0], user[1], user[2], user[3]));
                else if (args[i] == "--ok-user") RalrevoUnityOK.LocalUser = new OKUser(user[0], user[1], user[2], user[3]);
                else if (args[i] == "--ok-friend") RalrevoUnityOK.Friends.Add(new OKUser(user[0], user[1], user[2], user[3], user.Last() == "app"));
                else if (args[i] == "--push") RalrevoGCM.Opened.Add(args[i + 1]);
            }
        }

        public static void RegisterPlugins()
        {
            AndroidJavaObject.Register(RalrevoUnityOK.ClassName, typeof(RalrevoUnityOK));
            AndroidJavaObject.Register(RalrevoUnityMTM.ClassName, typeof(RalrevoUnityMTM));
        }
    }
}
