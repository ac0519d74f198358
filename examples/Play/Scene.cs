// The host's part of Unity: it registers the Android shell stand-in under the Java class name
// MySentManager calls, the AudioCtrl prefab, and the builder of scene "OneScene" (the objects the
// scripts look up, the panels with their scripts, the array lengths, the layout the scripts
// assume: masks over their buttons, dialog buttons in their groups). Every other reference is a
// blank placeholder made by the engine stand-in.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

namespace Play
{
    /// <summary>
    /// Builds the world the game's scripts expect before "OneScene" loads. Setup resets the engine
    /// and registers an AndroidShell, backed by a GameServer, under the bridge class name. It also
    /// registers the AudioCtrl prefab and hands Build to the engine as the scene's builder. When
    /// the scene loads, Build creates the canvas and main menu, then GameMain's root, then every
    /// panel, and fills the public fields the scripts read. Dialogs start inactive, so only the
    /// main menu is on screen at first.
    /// </summary>
    public static class Scene
    {
        /// <summary>
        /// Register keys the shell on this exact string, so it must match the name passed to
        /// AndroidJavaClass.
        /// </summary>
        public const string BridgeClass = "com.evvotro.brigde.UnityBridge";

        /// <summary>A fresh engine with the shell (settings file) in front of a fresh server (seed file).</summary>
        public static AndroidShell Setup(string settingsFile = null, string seedFile = null)
        {
            // Runs before every registration below, so they all land in the freshly reset engine.
            Engine.Reset();
            // Both files default to the program's directory (shell.json and server.json), which is
            // what Main gets when --host or --server is missing.
            var shell = new AndroidShell(settingsFile ?? Path.Combine(AppContext.BaseDirectory, "shell.json"),
                new GameServer(seedFile ?? Path.Combine(AppContext.BaseDirectory, "server.json")));
            AndroidJavaClass.Register(BridgeClass, shell);
            GameObject audio = Resources.Register("Prefabs/Audio/AudioCtrl", new GameObject("AudioCtrl") { tag = "AudioCtrl" });
            // Added to the same object that was registered, so the registered prefab carries the
            // AudioCtrl script.
            audio.AddComponent<AudioCtrl>();
            // Build is only stored here and runs when LoadScene("OneScene") is called.
            Engine.RegisterScene("OneScene", Build);
            return shell;
        }

        /// <summary>
        /// Parents without keeping world position, then sets the active state; an inactive child
        /// hides its whole subtree from Click and Show.
        /// </summary>
        private static GameObject Child(GameObject parent, string name, bool active = true)
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent.transform, false);
            go.SetActive(active);
            return go;
        }

        private static T Child<T>(GameObject parent, string name, bool active = true) where T : Component =>
            Child(parent, name, active).AddComponent<T>();

        /// <summary>A cooldown mask laid over its button: drawn after it, on the same rect at this place.</summary>
        private static Image Over(Button button, Vector3 at, string name, bool active = true)
        {
            // The mask becomes a sibling created after the button, so it follows the button in the
            // depth-first listing and Program.CoverOf sees it as drawn on top.
            Image mask = Child<Image>(button.transform.parent.gameObject, name, active);
            foreach (RectTransform rect in new[] { (RectTransform)button.transform, (RectTransform)mask.transform })
            {
                // Button and mask get the same local position and a 160 by 160 size, so the mask's
                // rect always holds the button's centre.
                rect.localPosition = at;
                rect.sizeDelta = new Vector2(160, 160);
            }
            return mask;
        }

        private static void Build()
        {
            // The canvas first, so the main screen wakes before GameMain.
            var canvas = new GameObject("MainCanvas");
            canvas.AddComponent<Canvas>();
            // MainUIGroup only nests GameMenu; GameMenu carries MainUI and HorseRaceLamp and is
            // later handed to GameCtrl as mainUI.
            GameObject menu = Child(Child(canvas, "MainUIGroup"), "GameMenu");
            MainUI mainUI = menu.AddComponent<MainUI>();
            menu.AddComponent<HorseRaceLamp>();
            mainUI.redpacketText = Child<Text>(menu, "redpacketText");
            mainUI.redpacketText.text = "0";
            mainUI.accelerateBtn = Child<AccButtonClickInterval>(menu, "accelerateBtn").GetComponent<Button>();
            mainUI.receiveObj = Child(menu, "receiveObj");
            mainUI.receiveBtn = Child<AccButtonClickInterval>(mainUI.receiveObj, "receiveBtn").GetComponent<Button>();
            // Active at (0, -600), so accelerateBtn starts covered and "click accelerateBtn"
            // reports "covered by" until the game hides this mask.
            mainUI.accelerateIntervalMask = Over(mainUI.accelerateBtn, new Vector3(0, -600), "accelerateIntervalMask");
            mainUI.accelerateIntervalText = Child<Text>(mainUI.accelerateIntervalMask.gameObject, "accelerateIntervalText");
            mainUI.onLineRewardBtn = Child<Button>(menu, "onLineRewardBtn");
            // This mask starts inactive, so onLineRewardBtn is clickable from the start.
            mainUI.onlineRewardIntervalMask = Over(mainUI.onLineRewardBtn, new Vector3(-400, 300), "onlineRewardIntervalMask", false);
            mainUI.onlineRewardIntervalText = Child<Text>(mainUI.onlineRewardIntervalMask.gameObject, "onlineRewardIntervalText");
            mainUI.bubbleArr = new RandomRewardBtn[3];
            // Three bubble slots, all inactive at load.
            for (int i = 0; i < mainUI.bubbleArr.Length; i++) mainUI.bubbleArr[i] = Child<RandomRewardBtn>(menu, "bubble" + i, false);

            var sent = new GameObject("MySentManager");
            sent.AddComponent<MySentManager>();

            // GameCtrl, GameMain, ObjectPool and EffectsManager share this one root object.
            var root = new GameObject("GameMain");
            GameCtrl ctrl = root.AddComponent<GameCtrl>();
            GameMain game = root.AddComponent<GameMain>();
            root.AddComponent<ObjectPool>();
            root.AddComponent<EffectsManager>();
            // MainUI and GameMain hold the same Text, which EffectsManager also uses as the target
            // for flying coins and eggs.
            game.redPacketText = mainUI.redpacketText;
            game.eggArrObj = Child(menu, "eggArray");
            game.eggArray = new Egg[6];
            for (int i = 0; i < game.eggArray.Length; i++) game.eggArray[i] = Child<Egg>(game.eggArrObj, "egg" + i);
            game.lines = new RectTransform[6];
            game.accelerateLayEggObj = Child(menu, "accelerateLay");
            // The one accelerateLay object is both GameMain's accelerateLayEggObj and the holder
            // of GameCtrl's AccelerateUI.
            ctrl.accelerateUI = game.accelerateLayEggObj.AddComponent<AccelerateUI>();
            game.layProgressText = Child<Text>(game.accelerateLayEggObj, "layProgressText");
            game.energySlider = Child<Slider>(game.accelerateLayEggObj, "energySlider");
            // The guide hand and guide buttons start hidden.
            game.guideHand = Child(menu, "guideHand", false);
            game.accelerateVideoGuideBtn = Child(menu, "accelerateVideoGuideBtn", false);
            game.multipleGetRewardGuideBtn = Child(menu, "multipleGetRewardGuideBtn", false);
            game.redPacketSureGuideBtn = Child(menu, "redPacketSureGuideBtn", false);

            ctrl.mainUI = menu;
            // The Slider is needed because GameCtrl reads and writes loadingUI's progress through
            // it.
            ctrl.loadingUI = Child<Slider>(canvas, "loadingUI", false).gameObject;
            ctrl.homeUI = Child<UIHomePage>(canvas, "homeUI", false).gameObject;
            ctrl.homeUI.GetComponent<Text>().text = "母鸡下蛋，蛋换红包，天天都能领！";
            foreach (string name in new[] { "wXLoadingUI", "taskUI", "withdrawUI", "withdrawalsRecordUI", "signInUI", "luckyTurntableUI",
                "clockInUI", "friendUI", "stealUI", "eggCollectUI", "redPacketUI", "userAgreementUI" })
            {
                // Fields are set by reflection from these exact names, so each must match a public
                // GameCtrl field; a misspelt name makes GetField return null and the call throw.
                typeof(GameCtrl).GetField(name).SetValue(ctrl, Child(canvas, name, false));
            }
            ReceiveUI receiveUI = Child<ReceiveUI>(canvas, "receiveUI", false);
            receiveUI.objReceiveInfo = Child<ContentSizeFitter>(receiveUI.gameObject, "objReceiveInfo").gameObject;
            receiveUI.spRates = new Sprite[3];
            ctrl.receiveUI = receiveUI.gameObject;
            ctrl.receiveCompleteUI = Child<ReceiveCompleteUI>(canvas, "receiveCompleteUI", false).gameObject;
            AccelerateTipsUI tips = Child<AccelerateTipsUI>(canvas, "accelerateTipsUI", false);
            // Each dialog button sits inside its own group: sureGetBtn under redOrProObj, sureBtn
            // under tipObj.
            tips.redOrProObj = Child(tips.gameObject, "redOrProObj");
            tips.tipsTypeValueText = Child<Text>(tips.redOrProObj, "tipsTypeValueText");
            tips.sureGetBtn = Child<Button>(tips.redOrProObj, "sureGetBtn");
            tips.tipObj = Child(tips.gameObject, "tipObj");
            tips.sureBtn = Child<Button>(tips.tipObj, "sureBtn");
            tips.contentSp = new Sprite[2];
            ctrl.accelerateTipsUI = tips.gameObject;
            PiggyBankUI piggyBank = Child<PiggyBankUI>(canvas, "piggyBankUI", false);
            piggyBank.cashOutItems = new CashOutItem[3];
            ctrl.piggyBankUI = piggyBank.gameObject;
            HenHouseUI henHouse = Child<HenHouseUI>(canvas, "henHouseUI", false);
            // The same object is registered as the "Prefabs/HenHouseItem" resource and assigned to
            // the panel directly.
            henHouse.henHouseItem = Resources.Register("Prefabs/HenHouseItem", new GameObject("henHouseItem")).AddComponent<HenHouseItem>();
            henHouse.henHouseItem.stateSp = new Sprite[3];
            ctrl.henHouseUI = henHouse.gameObject;
            RedPackeGratefulUI grateful = Child<RedPackeGratefulUI>(canvas, "redpacketGratefulUI", false);
            grateful.goldEggSprite = new Sprite[3];
            ctrl.redpacketGratefulUI = grateful.gameObject;
            ctrl.privacyPolicyUI = Child<PrivacyPolicyUI>(canvas, "privacyPolicyUI", false).gameObject;
            ctrl.protectionGuidelinesUI = Child<ProtectionGuidelinesUI>(canvas, "protectionGuidelinesUI", false).gameObject;
            // The toast starts hidden; GameCtrl.OpenToastUI shows it for two seconds.
            ctrl.toastText = Child<Text>(canvas, "toast", false);
        }
    }
}
