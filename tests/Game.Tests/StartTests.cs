/*
 * Starts the game on a fresh data folder and checks that the first start copies the packaged
 * assets there and logs in as a new server user whose coins and level match the game's. It then
 * restarts on the same folder with an empty assets folder.
 */
using System.IO;
using UnityEngine;
using Xunit;
using static Game.Tests.TestGame;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartCopiesAssetsAndLogsInAsANewGuest()
        {
            string data = NewDataDir();
            Start(data);

            Assert.True(File.Exists(Path.Combine(data, "streamingCache/lang/en.xml")));
            Assert.True(File.Exists(Path.Combine(data, "slots/3/resources.unity3d")));
            GameData game = MainScript.gameData;
            string id = game.user.serverId;
            lock (TestGame.Server.Store.Lock)
            {
                GameServer.User user = TestGame.Server.Store.Users[id];
                Assert.Equal(user.Coins, (long)game.user.coins);
                Assert.Equal(user.Level, game.user.level.id);
            }
            Assert.Contains(game.slotList, s => s.id == 3);

            // An update whose package's assets cannot be read starts on the cached ones.
            PlayerPrefs.SetString("STREAMING_CACHE_VERSION", "2.0.8");
            // Like the connect popup's tick, this keeps a returning guest's connect choice from
            // stopping the start before the lobby.
            PlayerPrefs.SetInt("DontShowConnectOnStart", 1);
            PlayerPrefs.Save();
            // NewDataDir gives an empty folder, so Start's own check that the lobby loads is this
            // part's assertion.
            Start(data, assets: NewDataDir());
        }
    }
}
