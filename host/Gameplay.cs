/*
 * Builds the gameplay scene in code. Register must run before Build, because BuildPlayer copies
 * the sound lists and takes the gloves material that Register fills. Build creates the player
 * under the in-game panel first, then the HUD, which wires its sticks, crosshair arms and weapon
 * readouts into the player's Agent_Human and CharacterMoveAndLook. Next come the pause and
 * settings screens, and the settings screen takes the HUD's right fire button and the radar
 * camera. The UIManager on the canvas receives the panels, and each end screen is handed to both
 * that manager and the agent. The managers and the dialogue box are separate scene roots, and
 * PointerTrigger turns pointer down and up on the fire buttons into UnityEvents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Host.Ui;

namespace Host
{
    /// <summary>
    /// _MainGameplay, the scene every level loads additively (LoadGameplayComponent): the player rig, the HUD, the
    /// pause, settings and end screens, the message, interaction and objective managers, and the dialogue box.
    /// </summary>
    public static class Gameplay
    {
        /// <summary>
        /// Filled by Register and read by BuildPlayer, which copies each list with ToList so a
        /// rig's components never hold the shared lists; the gloves material is one instance shared
        /// by every rig built.
        /// </summary>
        static List<AudioClip> s_PlayerClips, s_Steps;
        static Material s_Gloves;

        /// <summary>The assets the scene refers to: the player's named sounds, footsteps, the gloves material.</summary>
        internal static void Register()
        {
            // The player's clips keep this order: the three named sounds, then clips named 1
            // through 10, so 13 in all, with Medkit_use at index 0 and clip "1" at index 3.
            var names = new List<string> { "Medkit_use", "Bell", "Dialogue" };
            for (int i = 1; i <= 10; i++) names.Add(i.ToString());
            s_PlayerClips = names.Select(n => Assets.Clip(n, 1f)).ToList();
            // Footsteps are loaded with 0.3 as the second argument to Assets.Clip, while the
            // player's other sounds use 1.
            s_Steps = new List<AudioClip> { Assets.Clip("Step1", 0.3f), Assets.Clip("Step2", 0.3f), Assets.Clip("Step3", 0.3f) };
            s_Gloves = new Material(Shader.Find("Standard")) { name = "Gloves" };
        }

        /// <summary>The scene builder: the HUD canvas "GameUI" with the player inside it, the end screens "EndUI", the managers, "Dialogue".</summary>
        public static void Build()
        {
            // A null parent makes Panel create a scene root; this canvas holds the in-game panel,
            // radar, pause and settings screens and the death and damage overlays.
            var canvas = Panel("GameUI", null);
            var inGame = Panel("InGameUI", canvas.transform);
            // The player comes first because BuildHud needs the Agent_Human and
            // CharacterMoveAndLook it returns, and BuildSettings needs the radar camera it puts
            // out.
            var agent = BuildPlayer(inGame.transform, out var move, out var radarCamera);
            var hud = BuildHud(inGame.transform, agent, move);
            var radar = Panel("RadarUI", canvas.transform);
            Img("Radar", radar.transform);
            // Pause starts hidden. Its buttons only raise signals, so what resume, settings and
            // exit do is up to whatever handles those signals.
            var pause = Panel("Pause", canvas.transform, false);
            Label("Title", pause.transform, "<Pause>");
            SignalButton("Resume", pause.transform, "<Resume>", Signal.P_Release);
            SignalButton("Settings", pause.transform, "<Settings>", Signal.P_Settings);
            SignalButton("Exit", pause.transform, "<Exit>", Signal.G_PlayerAbortGame);
            var settings = BuildSettings(canvas.transform, hud, radarCamera);
            // The death and damage overlays start hidden, and the agent keeps them as GameObjects
            // to switch on.
            agent.DieUI = Img("DieUI", canvas.transform, false).gameObject;
            var damage = Img("DamageUI", canvas.transform, false);
            // The damage image gets a material instance of its own, so changes made to it touch
            // only this overlay.
            damage.material = new Material(Shader.Find("UI/Default")) { name = "Damage" };
            agent.DamageUI = damage.gameObject;

            // UIManager is added only once all these panels exist; BuildEndScreens fills its
            // end-screen fields afterwards.
            var manager = canvas.AddComponent<UIManager>();
            manager.InGameUI = inGame;
            manager.RadarUI = radar;
            manager.Pause = pause;
            manager.Settings = settings;
            BuildEndScreens(agent, manager);
            BuildManagers(inGame.transform);
            BuildDialogue();
        }

        /// <summary>
        /// The body (tag Player) that CharacterMoveAndLook moves, with the camera (tag MainCamera) that carries the
        /// player's Agent_Human; fall damage sent to the body reaches it through DamageRedirect. The untagged Body
        /// collider, shaped as the controller, is what the Rigidbody lands with once death disables the controller.
        /// </summary>
        static Agent_Human BuildPlayer(Transform hud, out CharacterMoveAndLook move, out GameObject radarCamera)
        {
            // Spawn height worked out: with the centre at -0.7 and height 1.8, the capsule spans
            // from 1.6 m below the root to 0.2 m above it, so a root at 1.6 puts the capsule's
            // bottom at y 0.
            var root = Node("Player", null);
            root.tag = "Player";
            root.layer = 16;
            root.transform.position = new Vector3(0f, 1.6f, 0f);
            var cc = root.AddComponent<CharacterController>();
            cc.height = 1.8f;
            cc.radius = 0.4f;
            cc.center = new Vector3(0f, -0.7f, 0f);
            // Kinematic, so the Rigidbody does not move the root while the CharacterController
            // drives it.
            root.AddComponent<Rigidbody>().isKinematic = true;
            // The Body collider copies the controller's shape as set above; change both together
            // or they stop matching.
            var body = Node("Body", root.transform, true, typeof(CapsuleCollider)).GetComponent<CapsuleCollider>();
            body.height = cc.height;
            body.radius = cc.radius;
            body.center = cc.center;
            move = root.AddComponent<CharacterMoveAndLook>();
            move.Speed = 4f;
            move.VerticalClamp = 80f;
            // The redirect's Receiver can only be set once the camera exists, a few lines below.
            var redirect = root.AddComponent<DamageRedirect>();

            // The camera sits at the root's origin as its child, and the player's Agent_Human goes
            // on this camera, not on the tagged body.
            var camera = Node("Camera", root.transform, true, typeof(Camera), typeof(ZoomControl), typeof(CameraSettings));
            camera.tag = "MainCamera";
            redirect.Receiver = camera;
            var audio = camera.AddComponent<AudioPlayer>();
            audio.Spread = AudioPlayer.AudioSpread._2D;
            audio.MixerLayer = "Effects";
            // Each list is a fresh copy, so changes a component makes to its Clips do not reach
            // s_PlayerClips or s_Steps.
            audio.Clips = s_PlayerClips.ToList();
            var steps = camera.AddComponent<Footsteps>();
            steps.Spread = Footsteps.AudioSpread._2D;
            steps.Clips = s_Steps.ToList();
            var bob = camera.AddComponent<HandBobbing>();
            bob.Amplitude = 0.005f;
            bob.Frequency = 10f;
            bob.fs = steps;
            var agent = camera.AddComponent<Agent_Human>();
            agent.Collected = new List<string>();
            agent.Gloves = s_Gloves;
            // Two weapon slots in this order, light then heavy, both created with only a name.
            agent.WeaponSlots = new List<Agent_Human.WeaponSlot>
            {
                new Agent_Human.WeaponSlot { SlotName = "LightWeapon" }, new Agent_Human.WeaponSlot { SlotName = "HeavyWeapon" },
            };
            // A second camera under the main one, tagged GunCamera, becomes the agent's weapon
            // camera.
            var gun = Node("WeaponCamera", camera.transform, true, typeof(Camera));
            gun.tag = "GunCamera";
            agent.WeaponCamera = gun.GetComponent<Camera>();
            agent.GrenadeFromLauncher = WeaponPrefabs.Material("LauncherGrenade");

            // The flashlight is a scene object under the camera; its battery bar is on the HUD.
            var flash = Node("Flashlight", camera.transform);
            var light = Node("Light", flash.transform, true, typeof(Light)).GetComponent<Light>();
            light.enabled = false;
            var flashlight = flash.AddComponent<Weapon_Flashlight>();
            flashlight.Flashlight = light;
            // An empty array rather than null: the flashlight has no shot sounds.
            flashlight.ShotSound = new AudioClip[0];
            // Here hud is the in-game panel from Build, so this battery panel is created before
            // anything BuildHud adds to it.
            flashlight.Progressbar = Img("Bar", Panel("Battery", hud).transform);
            agent.Flashlight = flashlight;

            // Placed 20 m above the root and pitched 90 degrees, so it looks straight down on the
            // player and follows the root as its child.
            radarCamera = Node("RadarCamera", root.transform, true, typeof(Camera));
            radarCamera.tag = "RadarCamera";
            radarCamera.transform.localPosition = new Vector3(0f, 20f, 0f);
            radarCamera.transform.localRotation = Quaternion.Euler(90f, 0f, 0f);
            var navigator = Node("Navigator", root.transform).AddComponent<Navigator>();
            navigator.Arrow = Node("Arrow", navigator.transform, true, typeof(MeshRenderer));
            navigator.speed = 5f;
            var mark = Node("RadarMark", root.transform, true, typeof(MeshRenderer));
            // The radar mark gets its own unlit transparent material instance.
            mark.GetComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Transparent")) { name = "RadarMark" };
            mark.AddComponent<RadarMark>();
            return agent;
        }

        /// <summary>The in-game HUD: sticks, crosshair, weapon panel, action and fire buttons, health and XP.</summary>
        static UIData BuildHud(Transform hud, Agent_Human agent, CharacterMoveAndLook move)
        {
            // Only the movement stick gets images: a 160 by 160 base with a knob inside it, both
            // hidden at first. The view stick has none.
            var moveStick = Stick("MoveStick", hud, Joystick._ControllerType.Movement);
            moveStick.ShowPointer = true;
            moveStick.Joystick_Image = Rect(Img("Base", moveStick.transform, false));
            moveStick.Joystick_Image.sizeDelta = new Vector2(160f, 160f);
            moveStick.Pointer = Rect(Img("Knob", moveStick.Joystick_Image, false));
            Stick("ViewStick", hud, Joystick._ControllerType.View);

            var crosshair = Panel("Crosshair", hud);
            // The four crosshair arms belong to CharacterMoveAndLook, not to the agent.
            move.Up = Rect(Img("Up", crosshair.transform));
            move.Down = Rect(Img("Down", crosshair.transform));
            move.Left = Rect(Img("Left", crosshair.transform));
            move.Right = Rect(Img("Right", crosshair.transform));

            var weapon = Panel("Weapon", hud);
            agent.WeaponIcon = Add<SVGImporter.SVGImage>(Panel("Icon", weapon.transform));
            Label("Name", agent.WeaponIcon.transform, "");
            agent.Clip = Label("Clip", weapon.transform, "");
            agent.Ammo = Label("Ammo", weapon.transform, "");
            agent.ClipSlider = Slider("ClipSlider", weapon.transform, 0f, 1f, 0f);
            SignalButton("Next", weapon.transform, null, Signal.G_Weapon_Next);
            SignalButton("Prev", weapon.transform, null, Signal.G_Weapon_Prev);
            SignalButton("Reload", weapon.transform, null, Signal.G_Weapon_Reload);

            // UIData sits on the in-game panel and points at the agent's own readouts. Its
            // ClipSize field gets the label the agent calls Clip, and its Clip field gets the
            // slider.
            var data = hud.gameObject.AddComponent<UIData>();
            data.Player = agent;
            data.ClipSize = agent.Clip;
            data.Ammo = agent.Ammo;
            data.Clip = agent.ClipSlider;
            agent.GrenadeThrow = SignalButton("Grenade", hud, null, Signal.G_PlayerThrowGrenade);
            // The grenade icon starts shown and the launcher icon hidden; both sit under the
            // grenade button, as does its count label.
            agent.GrenadeIcon = Img("GrenadeIcon", agent.GrenadeThrow.transform).gameObject;
            agent.GrenadeLauncherIcon = Img("LauncherIcon", agent.GrenadeThrow.transform, false).gameObject;
            data.Grenades = Label("Count", agent.GrenadeThrow.transform, "");
            agent.MedkitUse = SignalButton("Medkit", hud, null, Signal.G_PlayerUseMedkit);
            data.Medkit = Label("Count", agent.MedkitUse.transform, "");
            SignalButton("Flashlight", hud, null, Signal.G_PlayerFlashlight_Toggle);
            SignalButton("PauseButton", hud, null, Signal.P_Pause);
            // Both fire buttons start and end the agent's fire, but only the right one is kept in
            // UIData, where the settings screen reads it.
            FireButton("FireButton_Left", hud, agent);
            data.FireButton_Right = FireButton("FireButton_Right", hud, agent);

            data.Health = Label("Health", hud, "");
            data.XPSlider = Slider("XP", hud, 0f, 1f, 0f);
            data.Level = Label("Level", hud, "");
            return data;
        }

        /// <summary>
        /// An Image is a UI graphic and so carries a RectTransform; this returns it.
        /// </summary>
        static RectTransform Rect(Image image) { return image.GetComponent<RectTransform>(); }

        static Joystick Stick(string name, Transform parent, Joystick._ControllerType type)
        {
            var stick = Add<Joystick>(Img(name, parent).gameObject);
            stick.ControllerType = type;
            // Each stick is a 640 by 720 image area.
            stick.GetComponent<RectTransform>().sizeDelta = new Vector2(640f, 720f);
            return stick;
        }

        /// <summary>A fire button: pressing starts the player's fire and lifting ends it, as its EventTrigger does.</summary>
        static GameObject FireButton(string name, Transform parent, Agent_Human agent)
        {
            // The listeners name the agent's methods by string, so renaming StartFire or EndFire
            // on Agent_Human breaks them without a compile error.
            var trigger = Img(name, parent).gameObject.AddComponent<PointerTrigger>();
            trigger.Down.AddPersistentListener(agent, "StartFire");
            trigger.Up.AddPersistentListener(agent, "EndFire");
            return trigger.gameObject;
        }

        /// <summary>The settings screen: Settings clones the row and divider templates into the list when first shown.</summary>
        static GameObject BuildSettings(Transform canvas, UIData hud, GameObject radarCamera)
        {
            // The settings screen starts hidden. Its list panel's UpdatePanelSize is set to 0 by
            // 60.
            var screen = Panel("Settings", canvas, false);
            var settings = screen.AddComponent<Settings>();
            var list = Panel("List", screen.transform);
            settings.panel = list.AddComponent<UpdatePanelSize>();
            settings.panel.size = new Vector2(0f, 60f);
            var row = Panel("Row", list.transform);
            Label("Label", row.transform, "");
            Slider("Slider", row.transform, 0f, 1f, 0f);
            Toggle("Toggle", row.transform, false);
            settings.RowTemplate = row;
            settings.DividerTemplate = Panel("Divider", list.transform);
            Label("Label", settings.DividerTemplate.transform, "");
            // The settings screen keeps the HUD's right fire button and the radar camera so it can
            // act on them.
            settings.FireButton_Right = hud.FireButton_Right;
            settings.RadarCamera = radarCamera;
            SignalButton("Close", screen.transform, "<Back>", Signal.P_Settings_Close);
            return screen;
        }

        /// <summary>
        /// The end screens live under their own root: Agent_Human hides the HUD's root and shows this one
        /// (ChangeUI). Each screen's buttons call EndGame; the statistics panel counts the run up when shown.
        /// </summary>
        static void BuildEndScreens(Agent_Human agent, UIManager manager)
        {
            // EndUI is a hidden scene root, and one EndGame component on it serves the buttons of
            // all three screens.
            var root = Panel("EndUI", null, false);
            var end = root.AddComponent<EndGame>();
            // Each chained assignment gives the manager and the agent the same screen object. Game
            // over and game ended offer Replay and the menu; level complete adds Next.
            manager.GameOver = agent.GameOverUI = EndScreen("GameOver", root.transform, "<GameOver>", end, "Replay", "toMenu");
            manager.EndGame = agent.EndGameUI = EndScreen("EndGame", root.transform, "<EndGame>", end, "Replay", "toMenu");
            manager.LevelComplete = agent.LevelCompleteUI = EndScreen("LevelComplete", root.transform, "<LevelCompleted>", end, "Next", "Replay", "toMenu");

            var stats = Panel("Statistics", root.transform, false);
            var loader = stats.AddComponent<Statistic_Loader>();
            // Each line and the two captions are shown in turn once the panel opens.
            foreach (var field in new[] { "Time", "Shots", "Accuracy", "Kills", "Headshots", "Legshots", "Armshots", "XP", "TopText", "BottomText" })
            {
                // Every label starts hidden and is named after the loader field that Set assigns
                // it to.
                var text = Label(field, stats.transform, "");
                text.gameObject.SetActive(false);
                Set(loader, field, text);
            }
            var stars = Panel("Stars", stats.transform, false);
            Set(loader, "StarsHolder", stars);
            // Three star slots, each with a black star shown and a yellow star and explosion
            // hidden.
            for (int i = 1; i <= 3; i++)
            {
                Set(loader, "BlackStar" + i, Img("BlackStar" + i, stars.transform).gameObject);
                Set(loader, "YellowStar" + i, Img("YellowStar" + i, stars.transform, false).gameObject);
                Set(loader, "Explosion" + i, Img("Explosion" + i, stars.transform, false).gameObject);
            }
            manager.Statistics = agent.Statistics = stats;
        }

        /// <summary>
        /// Each method name doubles as the button name and text key, except toMenu, which becomes
        /// Menu and &lt;Menu&gt;. For example, Replay gives a button named Replay with text
        /// &lt;Replay&gt; that calls end's Replay.
        /// </summary>
        static GameObject EndScreen(string name, Transform parent, string title, EndGame end, params string[] buttons)
        {
            var screen = Img(name, parent, false).gameObject;
            Label("Title", screen.transform, title);
            foreach (var method in buttons)
                Button(method == "toMenu" ? "Menu" : method, screen.transform, method == "toMenu" ? "<Menu>" : "<" + method + ">", end, method);
            return screen;
        }

        /// <summary>The scene's message queue, interaction prompt and objectives, with their HUD parts.</summary>
        static void BuildManagers(Transform hud)
        {
            // Each manager is its own scene root, while its visible parts go under the in-game
            // panel passed in.
            var messages = Node("MessageBox", null).AddComponent<MessageBox>();
            var ui = Panel("Messages", hud);
            messages.Handler = Panel("Handler", ui.transform, false);
            messages.UI = Label("Text", messages.Handler.transform, "");
            messages.Info = Img("Info", messages.Handler.transform).gameObject;
            messages.Warning = Img("Warning", messages.Handler.transform).gameObject;
            messages.Done = Img("Done", messages.Handler.transform).gameObject;
            messages.BigMessage = Panel("BigMessage", ui.transform, false);
            messages.BigMessageText = Label("Text", messages.BigMessage.transform, "");

            // As HideUI leaves it: no target, nothing to press.
            var interaction = Node("InteractionManager", null).AddComponent<InteractionManager>();
            interaction.button = SignalButton("Interact", hud, null, Signal.G_PlayerInteract);
            interaction.button.interactable = false;
            interaction.Cog = Img("Cog", interaction.button.transform, false);
            interaction.Hand = Img("Hand", interaction.button.transform, false);
            interaction.Progress = Img("Progress", interaction.button.transform, false);
            interaction.Description = Label("Description", interaction.button.transform, "");

            var objectives = Node("ObjectiveManager", null).AddComponent<ObjectiveManager>();
            var goals = Panel("Goals", hud);
            objectives.TimeIcon = Img("TimeIcon", goals.transform, false).gameObject;
            objectives.TimeText = Label("TimeText", goals.transform, "");
            objectives.KillIcon = Img("KillIcon", goals.transform, false).gameObject;
            objectives.KillText = Label("KillText", goals.transform, "");
            // The timer and kill texts start hidden, as do their icons.
            objectives.TimeText.gameObject.SetActive(false);
            objectives.KillText.gameObject.SetActive(false);
            // TriggerSign is a hidden root holding three sign meshes.
            objectives.TriggerSign = Node("TriggerSign", null, false);
            for (int i = 1; i <= 3; i++) Node("Sign" + i, objectives.TriggerSign.transform, true, typeof(MeshRenderer));
        }

        /// <summary>The dialogue box: a root of its own, since Dialogue is kept across scene loads with its root.</summary>
        static void BuildDialogue()
        {
            var root = Panel("Dialogue", null);
            var dialogue = root.AddComponent<Dialogue>();
            var box = Panel("DialogueBox", root.transform, false);
            dialogue.DualogueObject = box;
            dialogue.ActorIamge = Img("Actor", box.transform);
            dialogue.ActorName = Label("Name", box.transform, "");
            dialogue.Message = Label("Message", box.transform, "");
            dialogue.OkButton = Button("OK", box.transform, "<OK>", dialogue, "OK").gameObject;
            // Next calls the same OK method as the OK button.
            dialogue.NextButton = Button("Next", box.transform, "<Next>", dialogue, "OK").gameObject;
            dialogue.SkipButton = Button("Skip", box.transform, "<Skip>", dialogue, "Skip").gameObject;
            // Indexed by each Actors value cast to int, so there must be one entry per value, in
            // value order; a value of 8 or more would throw IndexOutOfRangeException. The empty
            // entry gives that actor a blank name.
            var names = new[] { "Sarah", "Sarah", "Sarah", "Sarah", "Dr. Higgs", "Koby Parker", "", "Brian Jones" };
            foreach (Dialogue.Actors actor in Enum.GetValues(typeof(Dialogue.Actors)))
                dialogue.ActorList.Add(new Dialogue.Actor { ActorID = actor, ActorName = names[(int)actor] });
        }
    }

    /// <summary>
    /// What an EventTrigger with Pointer Down and Pointer Up entries does on a HUD control: runs the calls wired to
    /// each when the finger goes down and when it lifts.
    /// </summary>
    public class PointerTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        /// <summary>
        /// Created inline, so Invoke works even before any listener is added.
        /// </summary>
        public UnityEvent Down = new UnityEvent();
        public UnityEvent Up = new UnityEvent();

        public void OnPointerDown(PointerEventData eventData) { Down.Invoke(); }
        public void OnPointerUp(PointerEventData eventData) { Up.Invoke(); }
    }
}
