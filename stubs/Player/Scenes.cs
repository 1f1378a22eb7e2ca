// Stand-in for the Unity editor's scenes: builds in code the objects that each scene the game loads
// holds, as the game finds them (by name, by type, by singleton, by public field), with blank placeholders.
using System;
using UnityEngine;

namespace Player
{
    public static class Scenes
    {
        public static void Register()
        {
            EngineHost.RegisterScene("StartupScene", BuildStartupScene);
            EngineHost.RegisterScene("InitScene", BuildInitScene);
            EngineHost.RegisterScene("LobbyScene", BuildLobbyScene);
            EngineHost.RegisterScene("PreloadSlotScene", BuildPreloadSlotScene);
            EngineHost.RegisterScene("SlotScene", BuildSlotScene);
            Prefabs.Register();
            Phone.RegisterPlugins();
        }

        // Registers a placeholder built with Node as the prefab Resources "popups/<type>".
        public static void RegisterPopup(string type, GameObject popup)
        {
            Asset("popups/" + type, popup);
        }

        // Taps the object at "Object/child/path" once it is active (the user's tap); false while it is not
        // there or has no collider on.
        public static bool Click(string path)
        {
            return Press(path) && EngineHost.Release();
        }

        // Presses it as Click does, and holds it until EngineHost.Release.
        public static bool Press(string path)
        {
            GameObject target = Find(path);
            return target != null && EngineHost.Press(target, target.transform.position);
        }

        // The active object at "Object/child/path".
        public static GameObject Find(string path)
        {
            int slash = path.IndexOf('/');
            GameObject root = GameObject.Find(slash < 0 ? path : path.Substring(0, slash));
            Transform found = root == null || slash < 0 ? root?.transform : root.transform.Find(path.Substring(slash + 1));
            return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
        }

        static void BuildStartupScene()
        {
            GameObject cam = Node(null, "Main Camera", typeof(Camera), typeof(tk2dCamera));
            cam.tag = "MainCamera";
            cam.GetComponent<Camera>().orthographicSize = 3.2f;
            cam.SetActive(true);

            Node(null, "AppStarter", typeof(AppStarter), typeof(MtmPlugin)).SetActive(true);
            Node(null, "PushNotifications", typeof(PushNotifications)).SetActive(true);

            GameObject background = Node(null, "Background");
            Node(background, "PreinitLogo", typeof(SpriteRenderer));
            background.AddComponent<BackgroundScript>();
            background.SetActive(true);

            GameObject popups = Node(null, "PopupManager");
            Node(popups, "TitleText", typeof(tk2dTextMesh));
            Node(popups, "ContentContainer");
            Node(popups, "InteractiveBlocker", typeof(BoxCollider));
            Node(popups, "CloseButton", typeof(BoxCollider), typeof(tk2dUIItem));
            Node(popups, "SolidBackground/Sprite", typeof(tk2dSlicedSprite));
            Node(popups, "SolidBackground/ShadowSprite", typeof(tk2dSlicedSprite));
            popups.AddComponent<PopupManager>();
            popups.SetActive(true);

            Node(null, "TrackersModel", typeof(TrackersModel)).SetActive(true);
            GameObject coins = Node(null, "CoinsParticleController", typeof(CoinsParticleController));
            coins.GetComponent<CoinsParticleController>().Particle = Asset(null, Node(null, "Coin"));
            coins.SetActive(true);
            Node(null, "PaymentManager", typeof(Payments.PaymentManager)).SetActive(true);
        }

        static void BuildInitScene()
        {
            GameObject global = Node(null, "GlobalResources");
            GlobalResScript res = global.AddComponent<GlobalResScript>();
            res.spritePrefab = Asset(null, Node(null, "SpritePrefab", typeof(tk2dSprite), typeof(Renderer)));
            // The reel icons' size: with the 0.15 gap, a reel's band of 4.3 (ReelsScript) takes the four sprites its
            // code is written for, a spare and three rows.
            res.spritePrefab.GetComponent<tk2dSprite>().PlaceholderSize = new Vector3(1.5f, 1.5f, 0f);
            res.SlotsUIAtlas = Atlas(global, "SlotsUIAtlas");
            res.LinesAtlas = Atlas(global, "LinesAtlas");
            res.SlotsUIAtlas.GetComponent<tk2dSpriteCollectionData>().spriteDefinitions = Sprites("", "_0000_coins", "_0001_maxbet", "_0003_spin", "_0005_icon");
            GameObject hint = Node(null, "BonusGameHint", typeof(HintController));
            Node(hint, "text", typeof(tk2dTextMesh));
            Node(hint, "bg", typeof(tk2dSlicedSprite));
            res.BonusGameHintPrefab = Asset(null, hint);
            res.defaultPrefabs = SlotBundle();
            global.SetActive(true);

            BuildTopPanel();

            GameObject app = Node(null, "AppInitializer", typeof(MainScript), typeof(AppInitializer));
            app.SetActive(true);
        }

        static void BuildTopPanel()
        {
            GameObject top = Node(null, "TopPanel");
            Node(top, "TopPanelBg", typeof(tk2dSlicedSprite), typeof(Renderer));
            Node(top, "BalanceField/BalanceText", typeof(tk2dTextMesh), typeof(Renderer));
            Node(top, "BalanceField/FieldGraphic/CoinLogo", typeof(Renderer));
            Node(top, "BalanceField/FieldGraphic/BalanceBg", typeof(tk2dSlicedSprite), typeof(Renderer));
            GameObject buy = UpDown(top, "BalanceField/BuyButton");
            Node(buy, "BuyButtonLight", typeof(tk2dSprite), typeof(tk2dSpriteAnimator));
            Node(buy, "_0_title", typeof(tk2dTextMesh), typeof(Localization.LocalizedTextMesh))
                .GetComponent<Localization.LocalizedTextMesh>().LOCALIZATION_ID = "BUY_TOP_PANEL_BUTTON";
            Node(top, "BalanceField/SaleButton", typeof(BoxCollider), typeof(tk2dUIItem));
            Node(top, "LobbyButton", typeof(BoxCollider), typeof(tk2dUIItem));
            Node(top, "RatingButton", typeof(BoxCollider), typeof(tk2dUIItem));
            Node(top, "SettingsMenu", typeof(BoxCollider), typeof(tk2dUIItem));
            Node(top, "SettingsDropDown/SettingsButton", typeof(BoxCollider), typeof(tk2dUIItem));
            Node(top, "SettingsDropDown/AboutButton", typeof(BoxCollider), typeof(tk2dUIItem));
            GameObject debugButton = Node(top, "DebugWindowButton", typeof(BoxCollider), typeof(tk2dUIItem));
            Node(debugButton, "Icon", typeof(tk2dSprite));
            Node(top, "DebugPromoTimer", typeof(tk2dTextMesh));
            Node(top, "DebugInfo", typeof(BoxCollider), typeof(tk2dTextMesh), typeof(DebugInfoScript));
            Node(top, "UserLevelField/SlotLevel", typeof(tk2dTextMesh));
            Node(top, "UserLevelField/EffectTrail/Particles", typeof(ParticleSystem), typeof(Renderer));
            Node(top, "UserLevelField/LevelProgressPad", typeof(tk2dSlicedSprite), typeof(Renderer));
            Node(top, "UserLevelField/LevelLine", typeof(tk2dClippedSprite), typeof(Renderer));
            GameObject freeSpins = Node(top, "Freespins");
            Node(freeSpins, "AmountText", typeof(tk2dTextMesh));
            freeSpins.AddComponent<FreeSpinsPlate>();
            top.AddComponent<TopPanelScript>();
            top.SetActive(true);
        }

        // A slot's art, as each bundle holds it and as GlobalResScript's defaults: a blank Graphic, the Icons the
        // reels show (x_<icon id>) and each theme's bonus game (Alice's, the slot a new player starts with, by default).
        static DefaultPrefabs SlotBundle()
        {
            var bundle = new DefaultPrefabs { graphic = Node(null, "Graphic"), icons = Node(null, "Icons", typeof(tk2dSpriteCollectionData)) };
            var atlas = bundle.icons.GetComponent<tk2dSpriteCollectionData>();
            int[] ids = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 100, 110 };
            atlas.spriteDefinitions = Sprites(Array.ConvertAll(ids, id => "x_" + id));
            for (int i = 0; i < ids.Length; i++)
                Node(bundle.icons, "x_" + ids[i], typeof(tk2dSprite)).GetComponent<tk2dSprite>().SetSprite(atlas, i);
            bundle.bonusGame = BonusGames.Register();
            foreach (var (name, asset) in new[] { ("Graphic", bundle.graphic), ("Icons", bundle.icons) })
            {
                EngineHost.RegisterBundleAsset(name, asset);
                asset.SetActive(true);
            }
            return bundle;
        }

        static void BuildLobbyScene()
        {
            GameObject lobby = Node(null, "Lobby");
            Button(lobby, "BottomButtons/CollectAllBonuses");
            Node(Button(lobby, "BottomButtons/SocialButtons/GiftsButton"), "NewGifts", typeof(tk2dTextMesh));
            Node(lobby, "IconsMaskLeft", typeof(tk2dUIMask)).GetComponent<tk2dUIMask>().size = new Vector2(5f, 4f);
            Node(lobby, "IconsMaskRight", typeof(tk2dUIMask)).GetComponent<tk2dUIMask>().size = new Vector2(1f, 4f);
            GameObject tile = Button(Node(lobby, "ButtonsContainer", typeof(BoxCollider)), "SlotButton");
            Node(tile, "BonusInfo", typeof(BoxCollider), typeof(tk2dUIItem), typeof(tk2dTextMesh));
            Node(tile, "NoBonusMark");
            Node(tile, "SlotTitle", typeof(tk2dTextMesh));
            Node(tile, "IconSprite", typeof(SpriteRenderer));
            Node(tile, "Lock");
            Node(tile, "NotAvailable", typeof(tk2dTextMesh));
            Node(Button(tile, "LoaderProgress/ActionButton"), "Title", typeof(tk2dTextMesh));
            Node(tile, "LoaderProgress/ProgressBar/LevelLine", typeof(tk2dSlicedSprite));
            Node(tile, "LoaderProgress/ProgressBar/DigitProgress", typeof(tk2dTextMesh));
            Node(tile, "LoaderProgress/ProgressBar", typeof(ProgressBarSliced));
            Node(tile, "LoaderProgress", typeof(LoaderProgressScript));
            Node(tile, "SlotLevel/level", typeof(tk2dTextMesh), typeof(Renderer), typeof(ScalingTextMeshRealy));
            Node(tile, "Pad", typeof(Renderer));
            tile.AddComponent<LobbyElementNormalScript>();
            Node(lobby, "PageButtons/PageMark_0", typeof(BoxCollider), typeof(tk2dSprite), typeof(PageMarkScript));

            // The wheel half off the screen's left edge; its left half is the hidden part that a
            // sector's trigger leaves on its way back into view.
            GameObject wheel = Node(lobby, "Wheel", typeof(BoxCollider));
            Node(wheel, "InnerWheel");
            Node(wheel, "OuterWheel");
            Node(wheel, "Hidden", typeof(BoxCollider2D)).GetComponent<BoxCollider2D>().size = new Vector2(6f, 8f);
            wheel.transform.Find("Hidden").localPosition = new Vector3(-3f, 0f, 0f);
            Node(wheel, "FreeSpinsTimer/TimerField", typeof(tk2dTextMesh));
            Node(Button(wheel, "FreeSpinsButton/SpinWheelButton"), "Title", typeof(tk2dTextMesh));
            Node(wheel, "FreeSpinsButton/SpinDisableButton/_0_title", typeof(tk2dTextMesh));
            Node(wheel, "FreeSpinsButton/SpinsDisplay/WheelSpinsAmount", typeof(tk2dTextMesh));
            Node(wheel, "FreeSpinsButton/SpinsDisplay/WheelSpinsTitle");
            Node(wheel, "SwipeHint");
            WheelScript wheelScript = wheel.AddComponent<WheelScript>();
            wheelScript.innerSectorPrefab = Sector("Inner");
            wheelScript.outerSectorPrefab = Sector("Outer");
            lobby.AddComponent<LobbyScript>();
            lobby.SetActive(true);
        }

        static GameObject Sector(string ring)
        {
            GameObject sector = Node(null, ring + "Sector");
            Node(sector, "IconText", typeof(tk2dTextMesh));
            Node(sector, "IconSprite", typeof(tk2dSprite));
            return Asset(null, sector);
        }

        static void BuildPreloadSlotScene()
        {
            GameObject preloader = Node(null, "SlotPreloader");
            Node(preloader, "LoadingBar/Bar", typeof(tk2dSlicedSprite));
            Node(preloader, "LoadingBar/DigitProgress", typeof(tk2dTextMesh));
            Node(preloader, "LoadingBar", typeof(ProgressBarSliced));
            Node(preloader, "SlotTitle", typeof(tk2dTextMesh));
            Node(preloader, "IconSprite", typeof(SpriteRenderer));
            preloader.AddComponent<SlotPreloader>();
            preloader.SetActive(true);
        }

        // SlotMachineScript is added before BetPanel, whose Start needs the bet selector it sets up.
        static void BuildSlotScene()
        {
            GameObject slot = Node(null, "SlotMachine", typeof(SlotMachineScript));
            GameObject reels = Node(slot, "Reels");
            Node(reels, "LinesContainer/BorderDisplay/BorderSample", typeof(tk2dSlicedSprite), typeof(Renderer));
            Node(reels, "LinesContainer/BorderDisplay", typeof(BorderDisplayScript));
            Node(reels, "LinesContainer/LineDisplay/LineSample", typeof(tk2dSlicedSprite), typeof(Renderer));
            Node(reels, "LinesContainer/LineDisplay", typeof(LineDisplayScript));
            Node(reels, "LinesContainer", typeof(LinesContainerScript));
            reels.AddComponent<ReelsScript>().IntriueAnim = Asset(null, Node(null, "Intrigue"));

            GameObject missions = Node(slot, "Missions");
            for (int i = 1; i <= 3; i++)
                Button(missions, "mission_" + i).AddComponent<tk2dSprite>();
            Button(missions, "LeadersButton");
            GameObject details = Node(missions, "Details");
            Node(details, "IconSprite", typeof(tk2dSprite));
            foreach (string text in new[] { "MissionTitle", "MissionProgress", "MissionReward" })
            {
                Node(details, text + "/text", typeof(tk2dTextMesh));
                Node(details, text + "/area", typeof(tk2dSprite));
                Node(details, text, typeof(AutoScaleTextMesh));
            }
            Node(details, "completeContainer/completeReward", typeof(tk2dTextMesh));
            Node(details, "reward");
            details.AddComponent<HoverDetailsPanel>();
            missions.AddComponent<MissionsPanel>();

            GameObject panel = Node(slot, "SlotMachineComposedUI/SlotControlPanel");
            Node(panel, "Background/SlotProgressAnchorMark");
            Node(panel, "Background", typeof(tk2dSlicedSprite));
            foreach (string button in new[] { "SpinButton", "RiskButton", "MaxBetButton", "PaymentsButton" })
                UpDown(panel, button);
            Button(panel, "AutoSpinButton");
            GameObject openBet = Button(panel, "OpenBetButton");
            foreach (string icon in new[] { "_1_upState/iconOpen", "_1_upState/iconClose", "_2_downState/iconOpen", "_2_downState/iconClose" })
                Node(openBet, icon);
            Node(panel, "BetPanel/BetBg", typeof(tk2dSlicedSprite));
            Node(panel, "BetPanel/BetText", typeof(tk2dTextMesh));
            Node(panel, "BetPanel/BetTitle");
            GameObject selector = Node(panel, "BetSelector");
            foreach (string line in new[] { "SelectorBg", "SelectorBg/TopHideLine" })
                Node(selector, line, typeof(tk2dSlicedSprite));
            Node(selector, "SelectorBg/BottomHideLine", typeof(tk2dSlicedSprite), typeof(Renderer));
            GameObject scroll = Node(selector, "SelectorScroll", typeof(BoxCollider));
            Node(scroll, "MinMaskObject", typeof(tk2dUIMask), typeof(Renderer));
            Node(scroll, "MaxMaskObject", typeof(tk2dUIMask), typeof(Renderer)).transform.localPosition = new Vector3(0f, 3f, 0f);
            GameObject item = Node(scroll, "ItemsContainer/Item", typeof(BoxCollider));
            Node(item, "BetText", typeof(tk2dTextMesh), typeof(Renderer));
            Node(item, "Lock", typeof(Renderer));
            Node(item, "ActiveBet", typeof(tk2dSlicedSprite));
            Node(item, "BottomLine", typeof(tk2dSlicedSprite));
            item.AddComponent<BetScrollItem>();
            scroll.AddComponent<BetScrollContainer>();
            selector.AddComponent<BetSelector>();
            Node(panel, "WinPanel/WinBg", typeof(tk2dSlicedSprite));
            Node(panel, "WinPanel/WinText", typeof(tk2dTextMesh));
            Node(panel, "WinPanel/WinTitle");
            Node(panel, "SlotProgress/ProgressBar/ProgressBg", typeof(tk2dSlicedSprite));
            Node(panel, "SlotProgress/ProgressBar/ProgressLine", typeof(tk2dClippedSprite), typeof(Renderer));
            Node(panel, "SlotProgress/LevelDisplay/LevelValue", typeof(tk2dTextMesh), typeof(Renderer));
            Node(panel, "SlotProgress/LevelDisplay/LevelTitle", typeof(tk2dTextMesh), typeof(Renderer));
            Node(panel, "SlotProgress/LevelDisplay/LevelBg", typeof(tk2dSlicedSprite));
            panel.AddComponent<BetPanel>();
            slot.SetActive(true);
        }

        // A button: an item with the collider that takes its taps.
        static GameObject Button(GameObject parent, string path)
        {
            return Node(parent, path, typeof(BoxCollider), typeof(tk2dUIItem));
        }

        // A button that swaps its up and down states while pressed.
        static GameObject UpDown(GameObject parent, string path)
        {
            GameObject go = Button(parent, path);
            tk2dUIUpDownButton button = go.AddComponent<tk2dUIUpDownButton>();
            button.upStateGO = Node(go, "Up", typeof(tk2dSlicedSprite));
            button.downStateGO = Node(go, "Down", typeof(tk2dSlicedSprite));
            return go;
        }

        // A prefab made active as prefabs are: the asset Resources.Load finds under path, or with a null path an
        // asset that only the public fields pointing at it reach.
        public static GameObject Asset(string path, GameObject prefab)
        {
            if (path == null)
                EngineHost.RegisterAsset(prefab);
            else
                EngineHost.RegisterResource(path, prefab);
            // Node leaves a new root inactive so that its public fields can be set first. In
            // Unity, the first activation of an object is when its components' Awake runs, so
            // activating it here stands in for the editor's saved, already-filled prefab.
            prefab.SetActive(true);
            return prefab;
        }

        static tk2dSpriteDefinition[] Sprites(params string[] names)
        {
            return Array.ConvertAll(names, name => new tk2dSpriteDefinition { name = name });
        }

        static GameObject Atlas(GameObject parent, string name)
        {
            GameObject atlas = Node(parent, name, typeof(tk2dSpriteCollection), typeof(tk2dSpriteCollectionData));
            atlas.GetComponent<tk2dSpriteCollection>().spriteCollection = atlas.GetComponent<tk2dSpriteCollectionData>();
            return atlas;
        }

        // The object at path ("a/b") under parent, made where missing; a new root starts inactive,
        // so that its components' public fields can be set before Awake, as the editor does.
        public static GameObject Node(GameObject parent, string path, params Type[] components)
        {
            GameObject go = parent;
            foreach (string name in path.Split('/'))
            {
                Transform found = go != null ? go.transform.Find(name) : null;
                if (found != null)
                {
                    go = found.gameObject;
                    continue;
                }
                GameObject child = new GameObject(name);
                if (go == null)
                    child.SetActive(false);
                else
                    child.transform.parent = go.transform;
                go = child;
            }
            foreach (Type type in components)
                go.AddComponent(type);
            return go;
        }
    }
}
