// Stand-in for the Unity editor's scenes: builds in code the objects that StartupScene and InitScene
// hold, as the game finds them (by name, by singleton, by public field), with blank placeholders.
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
            Prefabs.Register();
        }

        // Registers a placeholder built with Node as the prefab Resources "popups/<type>".
        public static void RegisterPopup(string type, GameObject popup)
        {
            EngineHost.RegisterResource("popups/" + type, popup);
            popup.SetActive(true);
        }

        // Clicks the UI item at "Object/child/path" once that object is active (the user's tap).
        public static bool Click(string path)
        {
            int slash = path.IndexOf('/');
            GameObject root = GameObject.Find(slash < 0 ? path : path.Substring(0, slash));
            Transform target = root == null || slash < 0 ? root?.transform : root.transform.Find(path.Substring(slash + 1));
            tk2dUIItem item = target != null && target.gameObject.activeInHierarchy ? target.GetComponent<tk2dUIItem>() : null;
            if (item == null)
                return false;
            item.SimulateClick();
            return true;
        }

        static void BuildStartupScene()
        {
            GameObject cam = Node(null, "Main Camera", typeof(Camera), typeof(tk2dCamera));
            cam.tag = "MainCamera";
            cam.GetComponent<Camera>().orthographicSize = 3.2f;
            cam.SetActive(true);

            Node(null, "AppStarter", typeof(AppStarter)).SetActive(true);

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
            Node(null, "CoinsParticleController", typeof(CoinsParticleController)).SetActive(true);
            Node(null, "PaymentManager", typeof(Payments.PaymentManager)).SetActive(true);
        }

        static void BuildInitScene()
        {
            GameObject global = Node(null, "GlobalResources");
            GlobalResScript res = global.AddComponent<GlobalResScript>();
            res.spritePrefab = Node(global, "SpritePrefab", typeof(tk2dSprite), typeof(Renderer));
            res.spritePrefab.SetActive(false);
            res.SlotsUIAtlas = Atlas(global, "SlotsUIAtlas");
            res.LinesAtlas = Atlas(global, "LinesAtlas");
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
            GameObject buy = Node(top, "BalanceField/BuyButton", typeof(BoxCollider), typeof(tk2dUIItem));
            tk2dUIUpDownButton buyButton = buy.AddComponent<tk2dUIUpDownButton>();
            buyButton.upStateGO = Node(buy, "Up", typeof(tk2dSlicedSprite));
            buyButton.downStateGO = Node(buy, "Down", typeof(tk2dSlicedSprite));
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
            Node(top, "DebugInfo", typeof(tk2dTextMesh), typeof(DebugInfoScript));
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
