/*
 * Builds the main menu scene in code. Build adds UI_Control first but fills its references last,
 * after the level select, sign-in panels and the shop that ShopScene builds all exist. The loader
 * overlay is built under its own PlayServices root before the canvas. BuildLogin ties the sign-in
 * buttons, player info and leaderboard to a LoginManager, which is created inactive, given every
 * field, and only then switched on.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using static Host.Ui;

namespace Host
{
    /// <summary>
    /// Scene 0, the main menu, as the Unity scene holds it: the managers the menu scripts find, the canvas with the
    /// menu layers, level select, sign-in and leaderboard panels, and the loader overlay.
    /// </summary>
    public static class MenuScene
    {
        public static void Build()
        {
            // First in the scene, so its Awake clones the level template before the template's texts are localized.
            var control = Add<UI_Control>(Node("UI_Control", null));
            var camera = Node("Main Camera", null, true, typeof(Camera), typeof(CaptureGameScreen));
            camera.tag = "MainCamera";
            camera.GetComponent<CaptureGameScreen>().Effects = new MonoBehaviour[0]; // the menu camera has no image effects

            // Levels_Manager gets its level dictionary while the scene is built, before any of its
            // scripts run.
            Add<Levels_Manager>(Node("Levels_Manager", null)).LevelDictionary = Levels.Dictionary();
            Node("LocalizationManager", null, true, typeof(LocalizationManager));
            Node("GraphicsOptimizer", null, true, typeof(GraphicsOptimizer));
            Add<TimeController>(Node("TimeController", null)).Master = Assets.Mixer;
            var music = Add<BackgroundMusicPlayer>(Node("BackgroundMusicPlayer", null));
            // Resources.Load returns null if there is no clip at Audio/Menu.
            music.Music = Resources.Load<AudioClip>("Audio/Menu");
            music.FadeIn = true;
            Node("CheatingProtection", null, true, typeof(CheatingProtection));
            // The loader is built before the canvas, under its own PlayServices root.
            BuildLoader();

            var canvas = Panel("Canvas", null);
            var main = Panel("MainUI", canvas.transform);
            var background = Img("Background", main.transform).gameObject;
            var buttons = BuildMenuButtons(main.transform);
            var levelSelect = BuildLevelSelect(main.transform, out var template);
            var gpgButtons = Panel("GPG_Buttons", main.transform);
            var gpgInfo = Panel("GPG_Info", main.transform);
            Label("Text", gpgInfo.transform, "<SignInInfo>");
            // Close hides the info panel by calling SetActive(false) on it.
            Button("Close", gpgInfo.transform, null, gpgInfo, "SetActive", false);
            BuildLogin(main.transform, gpgButtons);

            var store = Panel("StoreUI", canvas.transform);
            var shopBackground = Panel("ShopBackground", canvas.transform);
            var showroom = Node("Weapon", null);
            // ShopScene fills the store panel, its background and the showroom root named Weapon.
            ShopScene.Build(store, shopBackground, showroom);

            var logoBack = Img("LogoBack", canvas.transform);
            var logo = Img("Logo", logoBack.transform);
            // Intro sits on the canvas and holds the logo and its backing image, both created
            // shown.
            var intro = canvas.AddComponent<Intro>();
            intro.Logo = logo;
            intro.LogoBack = logoBack;

            // UI_Control's fields are set last because the panels they point to are built above; l
            // receives the level template.
            control.l = template;
            control.MainUI = main;
            control.Background = background;
            control.MenuButtons = buttons;
            control.LevelSelect = levelSelect;
            control.GPG_Buttons = gpgButtons;
            control.GPG_Info = gpgInfo;
            control.StoreUI = store;
            control.ShopBackground = shopBackground;
            control.Weapon = showroom;
        }

        /// <summary>The loading overlay: "Loader" keeps it as child 0 with "Text", "Slider" and "Tips" (PlayServices).</summary>
        static void BuildLoader()
        {
            var services = Node("PlayServices", null);
            var loader = Panel("Loader", services.transform);
            // Overlay has to stay Loader's first child, since child 0 is where it is looked up.
            var overlay = Img("Overlay", loader.transform, false);
            Label("Text", overlay.transform, "<Loading>");
            Slider("Slider", overlay.transform, 0f, 1f, 0f);
            Label("Tips", overlay.transform, "<TipLoading>");
            services.AddComponent<PlayServices>();
        }

        static GameObject BuildMenuButtons(Transform main)
        {
            var panel = Panel("MenuButtons", main);
            var newGame = SignalButton("NewGame", panel.transform, "<NewGame>", Signal.MM_NewGame);
            var cont = SignalButton("Continue", panel.transform, "<Continue>", Signal.MM_Continue);
            SignalButton("Levels", panel.transform, "<Levels>", Signal.MM_LevelSelect);
            SignalButton("Arenas", panel.transform, "<Arenas>", Signal.MM_ArenaSelect);
            var shop = SignalButton("Shop", panel.transform, "<Shop>", Signal.MM_Shop);
            // BounceIcon is given the shop button's own LayoutElement.
            Add<BounceIcon>(shop.gameObject).LE = Add<LayoutElement>(shop.gameObject);
            SignalButton("OtherGames", panel.transform, "<OtherGames>", Signal.MM_OtherGames);
            var site = Button("Website", panel.transform, "<Website>");
            // The Website button opens its link through OpenUrl's openURL, which is wired by name.
            var url = site.gameObject.AddComponent<OpenUrl>();
            url.url = "https://studio.example/";
            site.onClick.AddPersistentListener(url, "openURL");
            SignalButton("Exit", panel.transform, "<Exit>", Signal.MM_Exit);
            var ngc = panel.AddComponent<NewGameContinue>();
            ngc.NewGame = newGame.gameObject;
            ngc.Continue = cont.gameObject;
            return panel;
        }

        /// <summary>Level select: UI_Control clones the "Level" template once per LevelDictionary entry.</summary>
        static GameObject BuildLevelSelect(Transform main, out Level template)
        {
            var select = Panel("LevelSelect", main);
            var list = Panel("Levels", select.transform);
            var entry = Panel("Level", list.transform);
            entry.AddComponent<Image>();
            template = entry.AddComponent<Level>();
            template.button = entry.AddComponent<Button>();
            template.image = Img("Icon", entry.transform);
            template.text = Label("Name", entry.transform, "");
            // The lock lies over the entry's button and takes the press while it is shown.
            var locked = Img("Lock", entry.transform).gameObject;
            // It cannot be clicked, so while the lock is shown, pressing over it does nothing.
            locked.AddComponent<Button>().interactable = false;
            Label("Text", locked.transform, "<Locked>");
            template.Lock = locked;
            var stars = Panel("Stars", entry.transform);
            // The three star objects, in order from first to third.
            template.Stars = new[] { Img("Star1", stars.transform).gameObject, Img("Star2", stars.transform).gameObject, Img("Star3", stars.transform).gameObject };
            SignalButton("Back", select.transform, "<Back>", Signal.MM_HideLevelSelect);
            return select;
        }

        /// <summary>Sign-in buttons, the player's info with the rank icon, and the leaderboard table (LoginManager, Leaderboard_Manager).</summary>
        static void BuildLogin(Transform main, GameObject gpgButtons)
        {
            // The button panel's UpdatePanelSize, set to 0 by 80, goes to LoginManager as
            // SizeUpdater.
            var size = gpgButtons.AddComponent<UpdatePanelSize>();
            size.size = new Vector2(0f, 80f);
            var login = SignalButton("Login", gpgButtons.transform, null, Signal.GPG_LoginLogout);
            var loginTip = Label("LoginTip", login.transform, "<SignIn>").gameObject;
            var logoutTip = Label("LogoutTip", login.transform, "<SignOut>").gameObject;
            // The sign-in tip starts shown and the sign-out tip hidden.
            logoutTip.SetActive(false);
            // Shown only while signed in.
            var achievements = SignalButton("Achievements", gpgButtons.transform, "<Achievements>", Signal.GPG_AchievementsShow);
            var playersTop = Button("PlayersTop", gpgButtons.transform, "<PlayersTop>");
            var arenaTop = Button("ArenaTop", gpgButtons.transform, "<ArenaTop>");
            foreach (var b in new[] { achievements, playersTop, arenaTop }) b.gameObject.SetActive(false);
            SignalButton("Info", gpgButtons.transform, "<Info>", Signal.GPG_ShowInfo);

            var userInfo = Panel("UserInfo", main);
            var playerName = Label("PlayerName", userInfo.transform, "");
            var rank = Panel("Rank", userInfo.transform);
            rank.AddComponent<VerticalLayoutGroup>();
            var icon = rank.AddComponent<RankIcon>();
            // Five icon slots under the rank panel, for RankIcon.
            for (int i = 1; i <= 5; i++) Panel("Icon" + i, rank.transform).AddComponent<SVGImporter.SVGImage>();

            var board = Panel("Leaderboard", main, false);
            var manager = board.AddComponent<Leaderboard_Manager>();
            var table = Panel("Table", board.transform);
            // Five leaderboard rows, each with a position, a five-icon rank, a name and a score.
            for (int i = 0; i < 5; i++)
            {
                var row = Panel("Row", table.transform);
                row.AddComponent<GPGRow>();
                Label("Position", row.transform, "");
                var rowRank = Panel("Rank", row.transform);
                rowRank.AddComponent<VerticalLayoutGroup>();
                rowRank.AddComponent<RankIcon>();
                for (int k = 1; k <= 5; k++) Panel("Icon" + k, rowRank.transform).AddComponent<SVGImporter.SVGImage>();
                Label("Name", row.transform, "");
                Label("Score", row.transform, "");
            }
            Set(manager, "Table", table);
            Set(manager, "TopPlayersTitle", Label("TopPlayersTitle", board.transform, "<PlayersTop>").gameObject);
            Set(manager, "TopArenaTitle", Label("TopArenaTitle", board.transform, "<ArenaTop>").gameObject);
            foreach (var pick in new[] { "Today", "Week", "AllTime", "Friends", "Global" })
            {
                // Each pick calls Set plus its own name on the manager, except Global, which calls
                // SetAllUsers; Week, for example, calls SetWeek. The button is also stored under
                // that name.
                var b = Button(pick, board.transform, "<" + pick + ">", manager, pick == "Global" ? "SetAllUsers" : "Set" + pick);
                b.gameObject.AddComponent<SetUIColor>();
                Set(manager, pick, b);
            }
            Button("Close", board.transform, "<Close>", board, "SetActive", false);
            // Each top button first opens the board, then asks the manager to refresh the matching
            // table.
            playersTop.onClick.AddPersistentListener(board, "SetActive", true);
            playersTop.onClick.AddPersistentListener(manager, "UpdatePlayersLeaderboard");
            arenaTop.onClick.AddPersistentListener(board, "SetActive", true);
            arenaTop.onClick.AddPersistentListener(manager, "UpdateArenaLeaderboard");

            // LoginManager is created inactive and switched on only after every field is set, so
            // when its scripts first run they find all of them filled.
            var lm = Node("LoginManager", null, false).AddComponent<LoginManager>();
            Set(lm, "AchievementsButton", achievements.gameObject);
            Set(lm, "ArenaTop", arenaTop.gameObject);
            Set(lm, "PlayersTop", playersTop.gameObject);
            Set(lm, "UserInfo", userInfo);
            Set(lm, "Leaderboard", board);
            Set(lm, "Login", login.gameObject);
            Set(lm, "LoginTip", loginTip);
            Set(lm, "LogoutTip", logoutTip);
            Set(lm, "Icon", icon);
            Set(lm, "PlayerName", playerName);
            Set(lm, "SizeUpdater", size);
            lm.gameObject.SetActive(true);
        }

        internal static readonly string[] Texts =
        {
            "<Loading>", "Loading...", "<TipLoading>", "Tip: headshots kill at once.",
            "<NewGame>", "New game", "<Continue>", "Continue", "<Levels>", "Levels", "<Arenas>", "Arenas", "<Shop>", "Shop",
            "<OtherGames>", "Other games", "<Website>", "Website", "<Exit>", "Exit", "<Back>", "Back", "<Locked>", "Locked",
            "<SignIn>", "Sign in", "<SignOut>", "Sign out", "<Achievements>", "Achievements", "<PlayersTop>", "Top players",
            "<ArenaTop>", "Top arena", "<Info>", "Info", "<SignInInfo>", "Sign in to keep your progress and compare your scores.",
            "<Today>", "Today", "<Week>", "Week", "<AllTime>", "All time", "<Friends>", "Friends", "<Global>", "Global", "<Close>", "Close",
        };
    }
}
