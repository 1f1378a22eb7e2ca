// Stand-in for the game's CRM server (crm.game.example), reached through the same proxy: the opened push messages it counts.
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        public const string CrmHost = "crm.game.example";

        /// <summary>The opened push messages reported: the user's server id and the message's stat id.</summary>
        public readonly List<(string UserId, string StatId)> MobileClicks = new List<(string, string)>();

        /// <summary>track/mobileClick: form field data = Base64(JSON {userId, statId}).</summary>
        JsonObject Crm(string path, Dictionary<string, string> form)
        {
            if (path != "track/mobileClick") return null;
            var data = JsonNode.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(form.GetValueOrDefault("data", "").Replace(' ', '+'))));
            MobileClicks.Add((Text(data["userId"]), Text(data["statId"])));
            Log?.Invoke("CRM: push message " + Text(data["statId"]) + " opened by user " + Text(data["userId"]));
            return new JsonObject { ["status"] = 0 };
        }
    }
}
