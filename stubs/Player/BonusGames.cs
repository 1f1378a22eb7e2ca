// Stand-in for the slot bundles' BonusGame prefabs (each slot theme's bonus game): blank placeholders, built in code because
// the art and prefab files are not part of this code, with the children and components its view, items and their helpers
// find, each registered in the bundle named after its slot.
using System;
using UnityEngine;
using static Player.Scenes;

namespace Player
{
    static class BonusGames
    {
        // Registers every theme's placeholder; Alice's is also the one a bundle without a BonusGame falls back on.
        public static GameObject Register()
        {
            GameObject alice = Jackpot("Alice", typeof(AliceBonusGameItem), "bg");
            Jackpot("AutumnWoods", typeof(AutomnWoodsBonusItem), "man", "manSad", "back/backDown");
            GameObject dragons = Jackpot("DragonEggs", null, "bg/bg_down");
            for (int i = 1; i <= 11; i++)
                Reward(Pick(dragons, "items/item" + i), "back", "item");

            GameObject grannies = Game("Grannies", "bg");
            for (int i = 1; i <= 5; i++)
            {
                Reward(Pick(grannies, "grannies/grannie_" + i), "item");
                Node(grannies, "grannies/grannie_" + i + "/back", typeof(tk2dSprite));
                Reward(Pick(grannies, "items/item_" + i));
            }

            GameObject leprechaun = Game("Leprechaun", "bg/Top", "pot/rainbow");
            Animated(leprechaun, "shovel", "shovel", "Animeted", typeof(shovelScript));
            for (int i = 1; i <= 5; i++)
                Reward(Node(leprechaun, "items/item" + i + "/item", typeof(tk2dSprite)), "back", "item");

            GameObject pippi = Game("PippisCircus", "Part1/bg");
            Node(Animated(pippi, "Part1/pippies", "pippiesAnim", "AnimetingComplete", typeof(PippisBonusGamePippieScript)), "cell");
            for (int i = 1; i <= 4; i++)
            {
                Reward(Node(Pick(pippi, "Part1/item_" + i), "keys"));
                Animated(Reward(Pick(pippi, "Part2/item_" + i)), "cheast", "cheastAnim", "AnimetingComplete", typeof(PippiesBonusCheast));
            }

            GameObject bugs = Game("BugsRace", "bg/bg_top", "start");
            Node(bugs, "popup", typeof(ChoosePopup));
            for (int i = 1; i <= 5; i++)
            {
                Reward(Pick(bugs, "popup/item" + (i - 1), typeof(BugRaceBonusGamePopupItem)));
                Reward(Node(bugs, "bug_" + i, typeof(BugScript), typeof(Animator)), "body");
                if (i < 5)
                    Pick(bugs, "truck_" + i, typeof(BugRaceBonusTruck));
            }

            GameObject jail = Game("Jail");
            Text(jail, "WinText");
            Node(jail, "Dynomite", typeof(tk2dSpriteAnimator));
            Node(jail, "Explosion", typeof(tk2dSpriteAnimator)).GetComponent<tk2dSpriteAnimator>().DefaultClip = new tk2dSpriteAnimationClip {
                frames = Array.ConvertAll(new int[8], _ => new tk2dSpriteAnimationFrame()) };
            for (int i = 0; i < 3; i++)
            {
                Tappable(jail, "Clickable/Item" + i);
                Node(jail, "WallObjects/Wins/Win" + i);
                Node(jail, "WallObjects/Fails/Fail" + i);
            }

            GameObject seaside = Game("Seaside", "Crab");
            Text(seaside, "WinText");
            GameObject geisha = Game("GeishasGarden", "Bg/GeishaPositive", "Bg/GeishaNegative", "ShellEmpty", "ShellFull");
            Text(geisha, "WinText");
            GameObject worms = Game("Worms", "Worm/WormIdle", "Worm/WormWow");
            Text(worms, "WinText");
            Node(worms, "Worm/WormAnimated", typeof(tk2dSpriteAnimator));
            Node(worms, "BadWorm", typeof(tk2dSpriteAnimator), typeof(tk2dSprite));
            GameObject squirrels = Game("Squirrels", "Jackpot", "Breaker");
            Text(squirrels, "WinText");
            for (int i = 0; i < 6; i++)
            {
                Tappable(seaside, "BlinkingItems/Spot" + i, "CrabPosition");
                Node(seaside, "Graphic/SlotBg/ClickableItems/Spot" + i + "/Crab", typeof(tk2dSprite));
                Tappable(geisha, "Items/Shell" + i, "ShellGlow");
                Node(Tappable(worms, "Apples/Apple" + i, "Glow"), "Apple", typeof(tk2dSpriteAnimator), typeof(tk2dSprite));
                Tappable(squirrels, "Items/Item" + i, "SpriteGlow");
            }

            GameObject subs = Game("Submarines", "Ocean/Water/Ship/ShipSprite", "Ocean/Water/Torpedo/TorpedoSprite");
            Text(subs, "WinText");
            Text(subs, "MissText");
            Node(subs, "ShipFire/Fire", typeof(tk2dSpriteAnimator));
            foreach (string button in new[] { "FireButton", "LeftButton", "RightButton" })
                Tappable(subs, "Controls/" + button);
            Node(subs, "Sky/CloudsMoving0", typeof(tk2dSprite), typeof(Renderer));
            Node(subs, "Sky/CloudsMoving1", typeof(tk2dSprite), typeof(Renderer));

            GameObject sky = Game("SkyGuardians", "GlowTemplate");
            Text(sky, "ShotResultHint").AddComponent<ScalingTextMesh>();
            Node(sky, "Explosion", typeof(tk2dSpriteAnimator));
            for (int i = 1; i <= 3; i++)
            {
                Text(Tappable(sky, "SelectWeapon/Gun" + i), "Mult");
                Node(sky, "ForeGround/Weapon/Gun" + i + "/GunFire");
            }
            for (int i = 0; i < 6; i++)
                Tappable(sky, "Targets/Plane" + i, "Clean", "Hitted", "BulletHole").AddComponent<SkyGuardiansTarget>();

            GameObject house = Game("HouseOfWonders", "ForeGround/Selector/PlateGlow", "ForeGround/OpenedBox/Light");
            Tappable(house, "ForeGround/Selector");
            foreach (string part in new[] { "Selector/ArrowContainer", "OpenedBox/Girl", "Man/ManInit", "Man/ManSuccess", "Man/ManFail" })
                Node(house, "ForeGround/" + part);
            for (int i = 0; i < 4; i++)
            {
                Node(house, "ForeGround/Boxes/Box_" + i + "/ResultHint/Breaker");
                Text(house, "ForeGround/Boxes/Box_" + i + "/ResultHint/Points").AddComponent<ScalingTextMesh>();
            }

            GameObject ice = Game("IceCreamTruck");
            Text(ice, "FlyingText").AddComponent<ScalingTextMesh>();
            for (int i = 0; i < 7; i++)
            {
                if (i < 5)
                    Tappable(ice, "ForeGround/IceCreams/IceCream_" + i, "Glow", "IceCreamTemplate");
                Tappable(ice, "ForeGround/Kids/Kid_" + i, "Glow", "IceCream", "Kid", "KidHappy");
            }

            GameObject stamps = Game("StampCollector");
            Text(stamps, "WinText");
            for (int i = 0; i < 5; i++)
            {
                Tappable(stamps, "Piles/Pile" + i, "Glow");
                Tappable(stamps, "Stamps/Stamp" + i, "Glow");
                Node(stamps, "3DStamps/Stamp" + i, typeof(tk2dSprite));
            }

            GameObject santa = Game("Santa", "Elf/handleStatic", "Handle/MovedHandle/FingerLeft", "Handle/MovedHandle/FingerRight");
            Node(santa, "BackgroundObject/Cabin", typeof(tk2dSprite), typeof(Renderer));
            Node(santa, "RollerLine/Conveyer/LineSample", typeof(tk2dSprite), typeof(Renderer));
            Tappable(santa, "IntroPopup/PlayGameButton");
            foreach (string elf in new[] { "in", "out", "waiting", "lamp" })
                Node(santa, "Elf/" + elf, typeof(tk2dSpriteAnimator));
            for (int i = 0; i < 9; i++)
            {
                Node(santa, "RollerLine/Rollers/Roller" + i);
                if (i < 3)
                {
                    Node(santa, "WinTexts/Text" + i, typeof(tk2dTextMesh));
                    Tappable(santa, "MovingDollParts/Part" + i).AddComponent<Renderer>();
                    Node(santa, "BackgroundObject/BgGearRotator" + i);
                }
            }
            return alice;
        }

        // Something to tap through its UI item, with its sprite and its other sprites.
        static GameObject Tappable(GameObject parent, string path, params string[] sprites)
        {
            GameObject go = Node(parent, path, typeof(BoxCollider), typeof(tk2dUIItem), typeof(tk2dSprite));
            foreach (string sprite in sprites)
                Node(go, sprite, typeof(tk2dSprite));
            return go;
        }

        // A text mesh with its renderer.
        static GameObject Text(GameObject parent, string path)
        {
            // Renderer is abstract in Unity, where AddComponent cannot add it; this placeholder
            // adds it directly beside the text mesh.
            return Node(parent, path, typeof(tk2dTextMesh), typeof(Renderer));
        }

        // The jackpot family: the jackpot and breaker, 11 picks with their reward, and the parts the theme finds.
        static GameObject Jackpot(string slot, Type item, params string[] parts)
        {
            GameObject game = Game(slot, parts);
            Node(game, "jackpot");
            Node(game, "breaker");
            if (item != null)
                for (int i = 0; i < 11; i++)
                    Reward(Pick(game, "cup" + i, item));
            return game;
        }

        // A theme's root with its sprites at the paths given, registered as the slot's bundle's BonusGame.
        static GameObject Game(string slot, params string[] sprites)
        {
            GameObject game = Node(null, "BonusGame");
            foreach (string path in sprites)
                Node(game, path, typeof(tk2dSprite));
            EngineHost.RegisterBundleAsset("BonusGame", game, slot);
            game.SetActive(true);
            return game;
        }

        // Something to tap, with its sprite.
        static GameObject Pick(GameObject parent, string path, params Type[] components)
        {
            GameObject go = Node(parent, path, typeof(BoxCollider2D), typeof(tk2dSprite));
            foreach (Type type in components)
                go.AddComponent(type);
            return go;
        }

        // The reward text under go (an AutoScaleTextMesh over its text and area), and go's other sprites.
        static GameObject Reward(GameObject go, params string[] sprites)
        {
            Node(go, "reward/text", typeof(tk2dTextMesh));
            Node(go, "reward/area", typeof(tk2dSprite));
            Node(go, "reward", typeof(AutoScaleTextMesh));
            foreach (string path in sprites)
                Node(go, path, typeof(tk2dSprite));
            return go;
        }

        // An object whose animator's state plays for a second and then calls the script's event.
        static GameObject Animated(GameObject parent, string path, string state, string method, Type script)
        {
            GameObject go = Node(parent, path, typeof(tk2dSprite), script, typeof(Animator));
            go.GetComponent<Animator>().states = new[] { new AnimatorState { name = state, events = new[] { method } } };
            return go;
        }
    }
}
