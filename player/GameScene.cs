/*
 * Builds the play scene entirely from code when the engine loads it under Name. Build creates the
 * scene's root objects one after another, wiring each component's fields to prefabs, sounds and UI
 * nodes as it goes. Small private helpers build each subsystem and return the component that Build
 * still needs: the level controller's spawn regions and vehicles, the weapon bar that
 * WeaponManager drives, and the pause menu that the HUD's Pause button toggles. The canvas and its
 * HUD child must exist before the weapon bar and the HUD widgets are made, because those are
 * parented to them.
 */
using System.Collections.Generic;
using ColonialDefense;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace GamePlayer
{
    /// <summary>
    /// Scene "GameScene": camera, level controller with spawn regions and vehicles, the managers,
    /// the nanobot swarm, the weapon bar, and the HUD, end screen, popups, pause menu and fade. The
    /// world is 16 x 10 units around the origin; monsters enter just outside its edges.
    /// </summary>
    public static class GameScene
    {
        /// <summary>
        /// Key under which Player registers Build and the scene MainMenuScene loads after a menu
        /// choice, so every caller must use this constant.
        /// </summary>
        public const string Name = "GameScene";

        /// <summary>
        /// Objects made with a null parent are scene roots, while UI goes under the canvas or the
        /// HUD. MakeVehicle and the nanobot swarm copy prefabs, so LevelPrefabs and MonsterPrefabs
        /// must already be built when this runs.
        /// </summary>
        public static void Build()
        {
            // The camera comes from Settings.CreateCamera, and this scene also adds CameraBounds
            // to it, which the main menu's camera does not get.
            Settings.CreateCamera().gameObject.AddComponent<CameraBounds>();
            Ui.Node("EventSystem", null, typeof(EventSystem));
            BuildLevelController();

            Ui.Node("MonsterManager", null, typeof(MonsterManager));
            // The nanobot swarm waits at the top until the first enemy comes.
            Place(MonsterPrefabs.NanobotSwarm, "NanobotSwarm", 0f, 4f);
            // Splat prefabs are shared from MonsterPrefabs, with one splat sound and a cap of 12
            // splats.
            var blood = Ui.Node("BloodManager", null, typeof(BloodManager)).GetComponent<BloodManager>();
            blood.BloodPrefabs = MonsterPrefabs.BloodSplats;
            blood.SplatSounds = new[] { Ui.Sound("Splat") };
            blood.MaxBloodSplats = 12;

            // The score manager takes both drop prefabs from WeaponPrefabs and gets its own pickup
            // sound.
            var score = Ui.Node("ScoreManager", null, typeof(ScoreManager)).GetComponent<ScoreManager>();
            score.GemPrefab = WeaponPrefabs.GemPrefab;
            score.SpecialWeaponDropPrefab = WeaponPrefabs.PickupPrefab;
            score.GemPickupSound = Ui.Sound("GemPickup");

            // The canvas is a plain RectTransform root. The HUD under it holds the weapon bar,
            // countdown, wave and score readouts and the Pause button, while menus, popups and the
            // fade sit directly on the canvas.
            var canvas = Ui.Node("Canvas", null, typeof(RectTransform)).transform;
            var hud = Ui.Node("HUD", canvas, typeof(RectTransform)).transform;

            // All three weapon sets are created as children of the manager's own transform.
            // DefaultWeapon stores the tap weapon's GameObject rather than its component.
            var weapons = Ui.Node("WeaponManager", null, typeof(WeaponManager)).GetComponent<WeaponManager>();
            weapons.DefaultWeapon = WeaponPrefabs.CreateTapWeapon(weapons.transform).gameObject;
            weapons.SpecialWeapons = WeaponPrefabs.CreateSpecialWeapons(weapons.transform);
            weapons.ComboWeapons = WeaponPrefabs.CreateComboWeapons(weapons.transform);
            weapons.WeaponPurchaseSound = Ui.Sound("WeaponPurchase");
            // The HUD must already exist here, because the bar and its six slots are parented to
            // it.
            weapons.WeaponUI = BuildWeaponBar(hud);

            // The weapon bar covers the bottom of the screen: taps there are UI, not world.
            var blocker = Ui.Node("WeaponBarBlocker", null, typeof(BoxCollider2D)).At(0f, -4.4f);
            // The 9 x 1.2 box centred at (0, -4.4) covers x from -4.5 to 4.5 and y from -5.0 to
            // -3.8, which is the bottom strip of the world that spans y from -5 to 5.
            blocker.layer = Settings.UIBlocking;
            blocker.GetComponent<BoxCollider2D>().size = new Vector2(9f, 1.2f);

            // The countdown text is a child of CountdownRoot, so the root's active state decides
            // whether the text shows at all.
            var countdown = Ui.Node("Countdown", hud, typeof(RectTransform), typeof(Countdown)).GetComponent<Countdown>();
            countdown.CountdownRoot = Ui.Panel("CountdownRoot", countdown.transform, false);
            countdown.CountdownText = Ui.Text("CountdownText", countdown.CountdownRoot.transform);

            var waveUi = Ui.Node("WaveUI", hud, typeof(RectTransform), typeof(WaveUIController)).GetComponent<WaveUIController>();
            waveUi.WaveText = Ui.Text("WaveText", waveUi.transform);
            waveUi.WaveProgressBar = Ui.Image("WaveProgressBar", waveUi.transform);

            var scoreUi = Ui.Node("ScoreUI", hud, typeof(RectTransform), typeof(ScoreUIController)).GetComponent<ScoreUIController>();
            // Score and crystal counts start with the text "0". The crystal-change text exists but
            // starts inactive.
            scoreUi.ScoreText = Ui.Text("ScoreText", scoreUi.transform, "0");
            scoreUi.CrystalsText = Ui.Text("CrystalsText", scoreUi.transform, "0");
            scoreUi.CrystalChangeText = Ui.Text("CrystalChangeText", scoreUi.transform);
            scoreUi.CrystalChangeText.gameObject.SetActive(false);

            // The pause menu is built first because the Pause button's lambda captures it. That
            // button only sets IsPaused to true; unpausing is left to the menu's Resume button.
            var pause = BuildPauseMenu(canvas);
            Ui.Button("Pause", hud, () => pause.IsPaused = true);

            // Both weapon popups come from one builder. Only the second, the combo form, is kept
            // and handed to the weapon manager as ComboTutorial.
            BuildEndOfLevelScreen(canvas);
            BuildWeaponPopup(canvas, "WeaponUnlockedPopup", false);
            weapons.ComboTutorial = BuildWeaponPopup(canvas, "ComboPopup", true);
            BuildTutorialPopup(canvas);
            BuildGemCard(canvas);

            // The fullscreen effect is the last node added to the canvas, and its controller
            // targets the "Fade" image created under it.
            var fade = Ui.Node("FullscreenEffect", canvas, typeof(RectTransform), typeof(FullscreenEffectController));
            fade.GetComponent<FullscreenEffectController>().EffectTarget = Ui.Image("Fade", fade.transform);
        }

        /// <summary>
        /// The spawn lines sit just outside the 16 x 10 world. Left and right are at x = ±8.6,
        /// beyond the ±8 edges, running y -4..4. Top and bottom are at y = ±5.6, beyond ±5, running
        /// x -7..7. The single vehicle sits at the origin and the pair sits at x = ±2.5. The field
        /// name BottomwSpawn is used as the controller spells it.
        /// </summary>
        private static void BuildLevelController()
        {
            var lc = Ui.Node("LevelController", null, typeof(LevelController)).GetComponent<LevelController>();
            lc.LeftSpawn = Region("LeftSpawn", lc.transform, -8.6f, -4f, -8.6f, 4f);
            lc.RightSpawn = Region("RightSpawn", lc.transform, 8.6f, -4f, 8.6f, 4f);
            lc.TopSpawn = Region("TopSpawn", lc.transform, -7f, 5.6f, 7f, 5.6f);
            lc.BottomwSpawn = Region("BottomSpawn", lc.transform, -7f, -5.6f, 7f, -5.6f);
            lc.SingleVehicle = MakeVehicle("Vehicle", 0f, 0f);
            lc.DoubleVehicles = new[] { MakeVehicle("VehicleLeft", -2.5f, 0f), MakeVehicle("VehicleRight", 2.5f, 0f) };
            // Spawn rate multipliers over a wave's progress: up from 1 to 1.5; wisps steady.
            lc.WaveCurve = AnimationCurve.Linear(0f, 1f, 1f, 1.5f);
            lc.WispCurve = AnimationCurve.Linear(0f, 1f, 1f, 1f);
            // At z = 10 the background lies behind the z = 0 plane, where Place puts vehicles and
            // the swarm.
            var background = Ui.Node("Background", null, typeof(SpriteRenderer));
            background.transform.position = new Vector3(0f, 0f, 10f);
            lc.BackgroundSpriteRenderer = background.GetComponent<SpriteRenderer>();
        }

        /// <summary>
        /// A spawn region is a line segment given by two child transforms at its ends. For example,
        /// LeftSpawn runs from (-8.6, -4) to (-8.6, 4).
        /// </summary>
        private static SpawnRegion Region(string name, Transform parent, float x1, float y1, float x2, float y2)
        {
            var region = Ui.Node(name, parent, typeof(SpawnRegion)).GetComponent<SpawnRegion>();
            region.ExtentStart = Ui.Node("ExtentStart", region.transform).At(x1, y1);
            region.ExtentStop = Ui.Node("ExtentStop", region.transform).At(x2, y2);
            return region;
        }

        /// <summary>
        /// This copies LevelPrefabs.Vehicle, so it depends on LevelPrefabs.Build having run
        /// earlier, which Player does before it registers the scenes.
        /// </summary>
        private static Vehicle MakeVehicle(string name, float x, float y)
        {
            return Place(LevelPrefabs.Vehicle, name, x, y).GetComponent<Vehicle>();
        }

        /// <summary>A copy of a prefab placed in the scene under its own name.</summary>
        private static GameObject Place(GameObject prefab, string name, float x, float y)
        {
            // Each copy is placed at z = 0 with no rotation. The cast is needed because this
            // Instantiate overload returns a plain Object.
            var go = (GameObject)Object.Instantiate(prefab, new Vector3(x, y, 0f), Quaternion.identity);
            go.name = name;
            return go;
        }

        /// <summary>
        /// Six slots Slot1..Slot6: container image, click to buy, drop target for combos; the icon
        /// (the object that is dragged) is a direct child, as WeaponDropComponent expects.
        /// </summary>
        private static WeaponBarUIController BuildWeaponBar(Transform hud)
        {
            // Slot names matter here. Player's press command finds buttons by exact name, and its
            // drag command finds WeaponSlot objects named Slot1..Slot6.
            var bar = Ui.Node("WeaponBar", hud, typeof(RectTransform), typeof(WeaponBarUIController)).GetComponent<WeaponBarUIController>();
            bar.NewWeaponSound = Ui.Sound("NewWeapon");
            bar.WeaponSlots = new WeaponSlot[6];
            for (int i = 0; i < 6; i++)
            {
                // The button is created with no callback, and the slot's OnClick is attached once
                // the WeaponSlot component exists. Index i is given the name Slot(i+1).
                var button = Ui.Button("Slot" + (i + 1), bar.transform, null);
                var slot = button.gameObject.AddComponent<WeaponSlot>();
                button.onClick.AddListener(slot.OnClick);
                slot.WeaponIcon = Ui.Image("Icon", slot.transform);
                slot.CooldownOverlay = Ui.Image("CooldownOverlay", slot.transform);
                slot.CostText = Ui.Text("CostText", slot.transform);
                slot.ActiveIndicator = Ui.Panel("ActiveIndicator", slot.transform, false);
                slot.UISpriteLocked = Ui.Art("SlotLocked");
                // The drop target reuses the button's own Image as its ContainerImage, so each
                // slot's container is the button graphic itself.
                var drop = slot.gameObject.AddComponent<WeaponDropComponent>();
                drop.WeaponSlot = slot;
                drop.ContainerImage = button.GetComponent<Image>();
                bar.WeaponSlots[i] = slot;
            }
            return bar;
        }

        /// <summary>
        /// The pause menu has three sibling panels: a blocker, the pause root and the settings
        /// root. Resume sets IsPaused back to false, Settings and SettingsBack switch between the
        /// two roots, and the settings root is filled by the same MenuItems.Settings the main menu
        /// uses.
        /// </summary>
        private static PauseMenuController BuildPauseMenu(Transform canvas)
        {
            var pause = Ui.Node("PauseMenu", canvas, typeof(RectTransform), typeof(PauseMenuController)).GetComponent<PauseMenuController>();
            pause.PauseMenuBlocker = Ui.Panel("PauseMenuBlocker", pause.transform, false);
            pause.PauseMenuRoot = Ui.Panel("PauseMenuRoot", pause.transform, false);
            pause.SettingsMenuRoot = Ui.Panel("SettingsMenuRoot", pause.transform, false);
            Ui.Text("PausedText", pause.PauseMenuRoot.transform, "Paused");
            Ui.Button("Resume", pause.PauseMenuRoot.transform, () => pause.IsPaused = false);
            Ui.Button("Settings", pause.PauseMenuRoot.transform, pause.OpenSettings);
            Ui.Button("Quit", pause.PauseMenuRoot.transform, pause.QuitToMenu);
            MenuItems.Settings(pause.SettingsMenuRoot.transform);
            Ui.Button("SettingsBack", pause.SettingsMenuRoot.transform, pause.CloseSettings);
            return pause;
        }

        /// <summary>
        /// Several panels reuse the button names Restart and Menu. Player's press command picks the
        /// first active, interactable button with that name, so the panels are told apart only by
        /// which one is active.
        /// </summary>
        private static void BuildEndOfLevelScreen(Transform canvas)
        {
            var end = Ui.Node("EndOfLevelScreen", canvas, typeof(RectTransform), typeof(EndOfLevelScreenController))
                .GetComponent<EndOfLevelScreenController>();
            var t = end.transform;
            end.SharedRoot = Ui.Panel("SharedRoot", t, false);

            end.LevelCompleteJourneyPanel = Ui.Panel("LevelCompletePanel", t, false);
            Ui.Text("LevelCompleteText", end.LevelCompleteJourneyPanel.transform, "Level complete");
            Ui.Button("NextLevel", end.LevelCompleteJourneyPanel.transform, end.NextLevel);
            Ui.Button("Restart", end.LevelCompleteJourneyPanel.transform, end.Restart);
            Ui.Button("Menu", end.LevelCompleteJourneyPanel.transform, end.Menu);

            end.LevelFailedJourneyPanel = Ui.Panel("LevelFailedPanel", t, false);
            Ui.Text("LevelFailedText", end.LevelFailedJourneyPanel.transform, "Level failed");
            Ui.Button("Restart", end.LevelFailedJourneyPanel.transform, end.Restart);
            Ui.Button("Menu", end.LevelFailedJourneyPanel.transform, end.Menu);

            end.JourneyScoresPanel = Ui.Panel("JourneyScoresPanel", t, false);
            end.BaseScoreText = Ui.Text("BaseScoreText", end.JourneyScoresPanel.transform);
            end.BonusScoreText = Ui.Text("BonusScoreText", end.JourneyScoresPanel.transform);
            end.TotalScoreText = Ui.Text("TotalScoreText", end.JourneyScoresPanel.transform);

            end.SurvivalPanel = Ui.Panel("SurvivalPanel", t, false);
            Ui.Text("SurvivalOverText", end.SurvivalPanel.transform, "Survival over");
            end.SurvivalScoreText = Ui.Text("SurvivalScoreText", end.SurvivalPanel.transform);
            end.NewBestObject = Ui.Text("NewBestText", end.SurvivalPanel.transform, "New best!").gameObject;
            // Only the survival panel's Restart gets NeedsLife, the same component as the main
            // menu's Survival button, because a survival retry is the run that takes a life.
            Ui.Button("Restart", end.SurvivalPanel.transform, end.Restart).gameObject.AddComponent<NeedsLife>();
            Ui.Button("Menu", end.SurvivalPanel.transform, end.Menu);

            end.EnterNamePanel = Ui.Panel("EnterNamePanel", t, false);
            Ui.Text("EnterNameText", end.EnterNamePanel.transform, "Enter your name");
            // The name field is what Player's "type NameInput TEXT" command submits to.
            end.NameInput = Ui.Input("NameInput", end.EnterNamePanel.transform);
            Ui.Button("SubmitName", end.EnterNamePanel.transform, end.SubmitName);
            Ui.Button("DeclineName", end.EnterNamePanel.transform, end.DeclineName);
        }

        /// <summary>The single form leaves WeaponImage2 unset; the combo form sets it.</summary>
        private static WeaponUnlockedPopup BuildWeaponPopup(Transform canvas, string name, bool combo)
        {
            // Names get the popup's name as a prefix so the two popups' texts and close buttons
            // differ, for example WeaponUnlockedPopupClose and ComboPopupClose. The image names
            // carry no prefix and are the same in both.
            var popup = Ui.Node(name, canvas, typeof(RectTransform), typeof(WeaponUnlockedPopup)).GetComponent<WeaponUnlockedPopup>();
            popup.PopupRoot = Ui.Panel(name + "Root", popup.transform, false);
            var root = popup.PopupRoot.transform;
            popup.NameText = Ui.Text(name + "NameText", root);
            popup.DescriptionText = Ui.Text(name + "DescriptionText", root);
            popup.WeaponImage = Ui.Image("WeaponImage", root);
            if (combo)
            {
                popup.WeaponImage2 = Ui.Image("WeaponImage2", root);
            }
            Ui.Button(name + "Close", root, popup.Close);
            return popup;
        }

        private static void BuildTutorialPopup(Transform canvas)
        {
            // The tutorial popup gets slots for both TutorialArt and TutorialArt2, matching the
            // two art arrays that LevelTutorial prefabs carry.
            var popup = Ui.Node("TutorialPopup", canvas, typeof(RectTransform), typeof(TutorialPopup)).GetComponent<TutorialPopup>();
            popup.PopupRoot = Ui.Panel("TutorialPopupRoot", popup.transform, false);
            var root = popup.PopupRoot.transform;
            popup.TutorialText = Ui.Text("TutorialText", root);
            popup.TutorialArt = Ui.Image("TutorialArt", root);
            popup.TutorialArt2 = Ui.Image("TutorialArt2", root);
            Ui.Button("TutorialClose", root, popup.Close);
        }

        /// <summary>
        /// The first level's walkthrough card, on an active object (FindObjectOfType); its root, the
        /// texts and the arrows open as OpenAt picks them.
        /// </summary>
        private static void BuildGemCard(Transform canvas)
        {
            // The card is identified by TutorialID "Gem" and uses an offset of (200, 150) in
            // screen space.
            var card = Ui.Node("WalkthroughGemCard", canvas, typeof(RectTransform), typeof(WalkthroughGemCard)).GetComponent<WalkthroughGemCard>();
            card.TutorialID = "Gem";
            card.ScreenSpaceOffset = new Vector3(200f, 150f, 0f);
            card.RootObject = Ui.Panel("GemCardRoot", card.transform, false).transform;
            var root = card.RootObject;
            card.TopText = Ui.Text("GemCardTopText", root, "Gems buy special weapons: tap the gem to collect it.").gameObject;
            card.BottomText = Ui.Text("GemCardBottomText", root, "Gems buy special weapons: tap the gem to collect it.").gameObject;
            // Both texts start inactive, so neither shows until one is chosen.
            card.TopText.SetActive(false);
            card.BottomText.SetActive(false);
            // The four arrows are panels under the same root as the texts.
            card.TopLeftArrow = Ui.Panel("TopLeftArrow", root, false);
            card.TopRightArrow = Ui.Panel("TopRightArrow", root, false);
            card.BottomLeftArrow = Ui.Panel("BottomLeftArrow", root, false);
            card.BottomRightArrow = Ui.Panel("BottomRightArrow", root, false);
            Ui.Button("GemCardClose", root, card.Close);
        }
    }
}
