// The engine's part for scenes: which components each scene holds, blank placeholders for the object
// fields a scene leaves unset, and the prefabs (the Factory's tanks, weapons and interactors made from
// the static data). It holds no game logic.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Core.Weapon;
using LevelObjects;
using UI;
using UI.Battle;
using UI.MechSetup;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds the scene of a name (EngineHost.BuildScene) and places single components.
    /// </summary>
    public static class Scenes
    {
        /// <summary>
        /// Fields a scene leaves null on purpose: a weapon has a targeting module only where Prefabs gives it one.
        /// </summary>
        static readonly HashSet<string> s_keepNull = new HashSet<string>() { "m_targetingPref", "m_endFireEffect" };
        /// <summary>
        /// Placeholders that start hidden besides dialogs: the pages and frames the code shows.
        /// </summary>
        static readonly HashSet<string> s_hidden = new HashSet<string>() { "m_garagePage", "m_castomizePage", "m_googleOk" };
        /// <summary>
        /// Element counts of placeholder arrays; any other array gets two.
        /// </summary>
        static readonly Dictionary<string, int> s_counts = new Dictionary<string, int>()
        {
            { "m_itemsTop5", 5 }, { "m_itemsMyPos", 3 }, { "m_arSlides", 3 }, { "m_pivots", 3 }, { "m_thimble", 3 }, { "m_particles", 1 }, { "m_bullets", 1 }, { "m_randomClips", 1 }
        };
        /// <summary>
        /// Components a placeholder of the type needs beside it.
        /// </summary>
        static readonly Dictionary<Type, Type> s_with = new Dictionary<Type, Type>() { { typeof(Utils.SoundLooper), typeof(AudioSource) }, { typeof(SharedBtn), typeof(Button) },
            { typeof(Player), typeof(Rigidbody) }, { typeof(ForeignPlayer), typeof(Rigidbody) }
        };
        /// <summary>
        /// Text keys of the captions of the buttons made for handlers.
        /// </summary>
        static readonly Dictionary<string, string> s_captions = new Dictionary<string, string>()
        {
            { "OnPressStartBtn", "menu_play" }, { "OnPressStartReady", "menu_ready" }, { "OnOpenGarage", "menu_garage" }, { "OnOpenCastomize", "menu_customize" },
            { "OnShowOptionsDlg", "menu_options" }, { "OnPressShowSocialBtn", "menu_social" }, { "OnPressShowAchievements", "menu_achievements" },
            { "OnPressShowBuyGoldsDlg", "menu_buy_gold" }, { "OnOpenChangeNameDlg", "menu_change_name" }, { "OnPressBack", "back" }, { "OnPressExit", "exit" },
            { "OnPressBuy", "buy" }, { "OnStartBuy", "buy" }, { "OnPressSave", "save" }, { "OnPressCancel", "cancel" }, { "OnPressNextMech", "customize_next" },
            { "OnPressPrevMech", "customize_prev" }, { "OnPressSpawn", "garage_spawn" }, { "OnPressGetReward", "reward_get" }, { "OnPressHowRewardedAds", "reward_watch_ad" },
            { "OnPressBuyVip", "profile_buy_vip" }, { "OnPressSynchGooglePlay", "profile_sync_google_play" }, { "OnPressClose", "close" }
        };
        /// <summary>
        /// Handlers wired to a button that their dialog shows and hides itself, with that button's field: the button carries
        /// the handler, as the dialog's prefab wires it, and no second button is made.
        /// </summary>
        static readonly Dictionary<string, string> s_ownButtons = new Dictionary<string, string>()
        {
            { "OnStartBuy", "m_buyBtn" }, { "OnPressGetReward", "m_rewardBtn" }, { "OnPressHowRewardedAds", "m_rewardAdsBtn" }
        };
        /// <summary>
        /// Engine messages, which get no button.
        /// </summary>
        static readonly HashSet<string> s_messages = new HashSet<string>()
        {
            "OnEnable", "OnDisable", "OnDestroy", "OnMouseDown", "OnMouseUp", "OnApplicationPause", "OnApplicationQuit", "OnGUI", "OnValidate", "OnBecameVisible", "OnBecameInvisible"
        };

        /// <summary>
        /// Maps each named scene to its builder; both "SelectCharacter" and "MechAngar" get the
        /// same menu. A name missing here reaches Build's prefix test for battle levels.
        /// </summary>
        static readonly Dictionary<string, Action> s_scenes = new Dictionary<string, Action>()
        {
            { "Start", BuildStart }, { "SelectCharacter", BuildMenu }, { "MechAngar", BuildMenu }, { "Lobby", BuildLobby }, { "SaleRoom", BuildSaleRoom }
        };

        /// <summary>
        /// Components that Put placed in the current Build or Place call. Blank searches this list
        /// so that a field of a placed type points at that component and does not get a new blank
        /// one.
        /// </summary>
        static readonly List<Component> s_placed = new List<Component>();
        /// <summary>
        /// Game components waiting to be filled, each paired with its depth. AddTo adds to the
        /// back, and Blank calls AddTo with depth + 1, so filling can queue more work. FillAll
        /// drops entries at depth 8 or deeper, which ends chains of blanks that keep creating one
        /// another's types.
        /// </summary>
        static readonly Queue<KeyValuePair<Component, int>> s_toFill = new Queue<KeyValuePair<Component, int>>();
        /// <summary>
        /// Prefab blanks, keyed by the declaring type's full name plus "." plus the field name, and
        /// also by "BuyCoinsDlg". The list is never cleared, so every later scene reuses the same
        /// prefab for the same type and field.
        /// </summary>
        static readonly Dictionary<string, UnityEngine.Object> s_prefabs = new Dictionary<string, UnityEngine.Object>();
        /// <summary>
        /// The canvas most recently made by Canvas(). The lobby and sale room put their labels on
        /// it.
        /// </summary>
        static Transform s_sceneRoot;
        /// <summary>
        /// True only while Place runs. It lets Blank fall back to Host.Get for a live component of
        /// the scene.
        /// </summary>
        static bool s_bPlacing;

        /// <summary>
        /// EngineHost.BuildScene: the battle levels are the names starting with "Level" or "Domination".
        /// </summary>
        public static void Build(string strName)
        {
            // Clearing the list stops a field in the new scene from resolving to a component of
            // the previous scene.
            s_placed.Clear();
            Action build;
            // The exact table names are checked first, so they win over the "Level"/"Domination"
            // prefixes.
            if (s_scenes.TryGetValue(strName, out build))
            {
                build();
            }
            else if (strName.StartsWith("Level") || strName.StartsWith("Domination"))
            {
                // A "Domination…" scene also gets capture points and team scores; a "Level…" scene
                // gets the plain battle.
                BuildBattle(strName.StartsWith("Domination"));
            }
            else
            {
                // Nothing was built for an unknown name, so FillAll is skipped.
                Debug.LogError("Scene '" + strName + "' is not in the build.");
                return;
            }
            // Filling waits until the whole builder has run. Blank's lookup in s_placed then sees
            // every component the builder placed, including those placed after the one being
            // filled.
            FillAll();
        }

        /// <summary>
        /// Places one component on a new object (a UI one on the canvas), its fields set from "name=value" pairs and the
        /// rest filled with placeholders; it wakes once complete.
        /// </summary>
        public static Component Place(Type type, IEnumerable<string> arFields)
        {
            // Only the new component counts as placed here; during Place, Blank finds any other
            // component it needs through Host.Get.
            s_placed.Clear();
            s_bPlacing = true;
            // A UI component goes on the scene's canvas.
            bool bUi = type.Namespace != null && (type.Namespace.StartsWith("UI") || type.Namespace.StartsWith("Utils.UiAnim"));
            GameObject canvas = bUi ? Host.Find("Canvas") : null;
            // The object starts inactive and is switched on only at the end. Unity defers Awake
            // and OnEnable for components added to an inactive object, so these run after the
            // fields are set and filled.
            GameObject go = Obj(type.Name, canvas != null ? canvas.transform : null, false, bUi);
            // AddTo queues the component at depth 0 and adds its s_with companion, so a
            // Utils.SoundLooper also gets the AudioSource that the next loop gives a clip.
            Component c = AddTo(go, type);
            foreach (AudioSource source in go.GetComponents<AudioSource>())
            {
                // A source with no clip gets a blank clip named after the type: 44100 samples,
                // mono, at 44100 Hz, which is one second.
                source.clip = source.clip ?? (AudioClip)Asset(typeof(AudioClip), type.Name);
            }
            foreach (string str in arFields)
            {
                // Each entry is split at its first '='. For example, "m_range=30" sets the field
                // m_range from the text "30". An entry with no '=' makes Substring throw.
                int iEq = str.IndexOf('=');
                FieldInfo f = type.GetField(str.Substring(0, iEq));
                // Explicit values go in before FillAll, so Fill leaves those fields alone when
                // they are non-null. Fill still fills the inside of a given serializable object,
                // and it replaces a LayerMask of 0.
                f.SetValue(c, Host.Parse(str.Substring(iEq + 1), f.FieldType));
            }
            FillAll();
            // The flag is reset before activation, so Awake code that ends up in Scenes does not
            // take the Host.Get path.
            s_bPlacing = false;
            go.SetActive(true);
            return c;
        }

        // ---------- the scene table ----------

        static void BuildStart()
        {
            Camera();
            // The name/value pairs are passed straight to Set: the address and the application
            // come from the host's settings.
            Put<EntryPoint.AppEntry>(null, "AppEntry", true, "m_rcAddress", Host.Setting("appentry.rcAddress"), "m_rcApplication", Host.Setting("reception.application"));
            PutFactory();
        }

        /// <summary>
        /// Used by both menu scenes. The pages are placed with Put, so they join s_placed, and Set
        /// then wires them into the screen's fields explicitly.
        /// </summary>
        static void BuildMenu()
        {
            Camera();
            PutFactory();
            Transform canvas = Canvas();
            // The buy-coins dialog prefab is built once and cached, and it is shared with the sale
            // room.
            var screen = Put<SelectCharacterScreen>(canvas, "SelectCharacterScreen", true, "m_buyGoldsDlgPref", BuyCoinsPrefab());
            Transform main = Obj("m_mainPage", screen.transform, true).transform;
            // The pages and dialogs start hidden (bActive false). A child's name does not link it
            // to a field; only Set does that.
            var garage = Put<UI.Garage.GarageView>(screen.transform, "m_garagePage", false);
            var customize = Put<Customize>(screen.transform, "m_castomizePage", false);
            var social = Put<UI.Social.SocialDlg>(screen.transform, "m_social", false);
            var changeName = Put<ChangeNameDlg>(screen.transform, "m_changeNameDlg", false);
            // These fields are already set when Fill runs, so the screen gets no second set of
            // pages.
            Set(screen, "m_mainPage", main, "m_garagePage", garage.transform, "m_castomizePage", customize.transform, "m_social", social, "m_changeNameDlg", changeName.transform);

            // The main page: banners, top list, rewards, profile, briefing, VIP mark, share, unread badge.
            var banners = Put<PromoBannersManager>(main, "PromoBanners", true, "m_bg", Obj("m_bg", main, false).transform);
            // Each banner is built hidden and has a close button.
            Set(banners, "m_banners", new[] { Banner(banners.transform, "promo_strider", 5), Banner(banners.transform, "promo_bastion", 3) });
            // The CanvasGroup sits on its own active sibling object, not on the banner's object.
            Put<StarterPackBanner>(main, "StarterPackBanner", true, "m_canvasGroup", Obj("StarterPackBanner.View", main, true).AddComponent<CanvasGroup>());
            Put<TopPlayerView>(main, "TopPlayerView", true);
            Put<RewardEndGameDlg>(main, "RewardEndGameDlg", true);
            // The profile dialog sits on the canvas, not on the main page. It is shown by the main
            // page's button and hidden by its own Close button.
            var profile = Put<UserProfileDlg>(canvas, "UserProfileDlg", false);
            Btn(main, "ProfileBtn", () => profile.gameObject.SetActive(true), "profile_title");
            Btn(profile.transform, "Close", () => profile.gameObject.SetActive(false), "close");
            var briefing = Put<BrifingScreen>(main, "BrifingScreen", true);
            // Three slides, of which only the first is active. Because the field is set here, Fill
            // does not make its own three from s_counts.
            Set(briefing, "m_arSlides", new[] { Obj("Slide1", briefing.transform, true).transform, Obj("Slide2", briefing.transform, false).transform, Obj("Slide3", briefing.transform, false).transform });
            Put<ShowIfVip>(main, "ShowIfVip", true);
            Put<SharedBtn>(main, "SharedBtn", true);
            Put<UI.Social.Chat.ActiveIfNotReadMsg>(main, "UnreadBadge", true);
            Put<UI.Social.Chat.ChannelItemView>(social.transform, "Channel", true);
            Put<UI.Social.Chat.ChatBanHammerDlg>(social.transform, "ChatBanHammerDlg", false);

            // The garage: the mystery box with its three thimbles.
            var box = Put<BuyVehicleDlg>(garage.transform, "BuyVehicleDlg", true, "m_selectionEffect", Prefab("SelectionEffect", false).transform);
            // One slot per thimble; the array is assigned to m_thimble below, so Fill does not add
            // blank thimbles.
            var thimbles = new Transform[3];
            for (int i = 0; i < 3; i++)
            {
                // A fresh copy is made on each pass. In a C# for loop the lambdas would share i
                // and all of them would see 3; with the copy they call OnSelect with 1, 2 and 3.
                int iId = i + 1;
                var thimble = Put<Thimble>(box.transform, "Thimble" + iId, true);
                thimble.gameObject.AddComponent<BoxCollider>();
                // The event is created here because Fill only runs after the builder, and
                // AddListener needs a non-null event now.
                thimble.onClick = new UnityEvent();
                thimble.onClick.AddListener(() => box.OnSelect(iId));
                thimbles[i] = thimble.transform;
            }
            Set(box, "m_thimble", thimbles);
            Label(customize.transform, "customize_primary_color");
            Label(customize.transform, "customize_secondary_color");
        }

        /// <summary>
        /// Canvas() runs as an argument before Put, so s_sceneRoot already holds this canvas when
        /// Label runs.
        /// </summary>
        static void BuildLobby()
        {
            Camera();
            PutFactory();
            Put<Lobby>(Canvas(), "Lobby", true);
            Label(s_sceneRoot, "lobby_searching");
        }

        static void BuildSaleRoom()
        {
            Camera();
            PutFactory();
            // The same cached dialog as the menu's, passed here as its Transform, which the
            // SaleRoomScreen field takes.
            Put<SaleRoomScreen>(Canvas(), "SaleRoomScreen", true, "m_buyMoneyDlgPref", BuyCoinsPrefab().transform);
            Label(s_sceneRoot, "sale_title");
        }

        static void BuildBattle(bool bDomination)
        {
            Camera().gameObject.AddComponent<TacticsCameraSwitcher>();
            PutFactory();
            Put<Utils.UpdateQueue>(null, "UpdateQueue", true);
            Transform canvas = Canvas();
            // The team pivots mirror each other: team 1 at (0,25,-20) pitched 50° facing +z, and
            // team 2 at (0,25,20) turned 180° to face -z. Both look toward the origin.
            Put<Core.GameRules>(null, "GameRules", true, "m_canvas", canvas, "m_haveEnamyTeam", true,
                "m_cameraPivotTeam1", Pose(Obj("CameraPivotTeam1", null, true).transform, 0, 25, -20, 50, 0),
                "m_cameraPivotTeam2", Pose(Obj("CameraPivotTeam2", null, true).transform, 0, 25, 20, 50, 180));
            // The level: walls on the "MapCell" layer (the bots' line of sight) and a static cannon the server owns.
            for (int i = 0; i < 4; i++)
            {
                // For i = 0..3 the walls sit at z = -50, z = +50, x = -50 and x = +50. The first
                // two are 100 × 4 × 1, the last two 1 × 4 × 100, which closes a 100 × 100 square.
                // The centre at y = 2 puts the bottom at 0.
                var wall = Obj("Wall" + i, null, true).AddComponent<BoxCollider>();
                wall.gameObject.layer = 8;
                wall.size = i < 2 ? new Vector3(100, 4, 1) : new Vector3(1, 4, 100);
                Pose(wall.transform, i == 2 ? -50 : i == 3 ? 50 : 0, 2, i == 0 ? -50 : i == 1 ? 50 : 0, 0, 0);
            }
            // Its UniqueId CANNON_ID is the key under which SetUpLevel gives the server this
            // cannon's record. The named fields are set through reflection by Set.
            SceneObject<MMO.Client.Unity.World.Objects.StaticCannon>("StaticCannon", CANNON_ID, 0, 0, 25, "teamId", 0, "radius", 25f, "weaponId", 14, "vehicleId", 3);

            var ui = Put<BattleUi>(canvas, "BattleUi", true);
            var setup = Put<SetupWeapons>(ui.transform, "m_setupDlg", false);
            var slotRoot = Put<Utils.UiAnim.AnimFade>(setup.transform, "m_slotRoot", true);
            var select = Put<SelectSlotWeapon>(setup.transform, "m_selectWeapon", false);
            var info = Put<WeaponInfo>(select.transform, "m_infoView", true);
            // One ParamInfo per EParamType value, in enum order.
            Set(info, "m_params", Enum.GetValues(typeof(ParamInfo.EParamType)).Cast<ParamInfo.EParamType>().Select(e => new ParamInfo() { m_type = e }).ToArray());
            // The slot root, the weapon picker and the mech view are wired explicitly, so Fill
            // gives the setup dialog no blanks for them.
            Set(setup, "m_slotRoot", slotRoot, "m_selectWeapon", select, "m_mechView", Put<Utils.UiAnim.AnimPos>(setup.transform, "m_mechView", true, "m_target", Obj("MechViewTarget", setup.transform, true).transform));
            Set(ui, "m_setupDlg", setup);
            var emoji = Put<EmojiDlg>(ui.transform, "EmojiDlg", true, "m_openBtnColor", Color.white, "m_closeBtnColor", Color.gray, "m_lockBtnColor", Color.red);
            Transform emojiView = Obj("m_dialogView", emoji.transform, true).transform;
            // Each emoji item is a child of the dialog view, with m_name set to the emoji's key.
            foreach (string strEmoji in new[] { "smile", "angry", "cry", "cool" })
            {
                Put<EmojiItemView>(emojiView, strEmoji, true, "m_name", strEmoji);
            }
            Set(emoji, "m_dialogView", emojiView);
            foreach (ESlotType e in Enum.GetValues(typeof(ESlotType)))
            {
                // Only the two top slots are marked alt.
                bool bAlt = e == ESlotType.TOP_LEFT || e == ESlotType.TOP_RIGHT;
                var slot = Put<UI.MechSetup.WeaponSlot>(slotRoot.transform, "Slot " + e, true, "m_slotType", e, "m_isAlt", bAlt);
                // slot is declared inside the loop body, so each button's lambda passes its own
                // slot.
                Btn(slot.transform, "OnPressChangeSlot", () => setup.OnPressChangeSlot(slot), "garage_select_weapon");
                // The in-battle HUD slot is separate from the setup slot and is placed directly on
                // the battle UI.
                Put<LocalPlayerWeaponSlot>(ui.transform, "WeaponSlot " + e, true, "m_type", e, "m_isAlt", bAlt);
            }
            Put<LocalPlayerHpBar>(ui.transform, "LocalPlayerHpBar", true);
            if (bDomination)
            {
                Put<TeamScoreProgressView>(ui.transform, "FriendScore", true, "m_isFriend", true);
                Put<TeamScoreProgressView>(ui.transform, "EnemyScore", true, "m_isFriend", false);
                // The points use the same ids and x positions that SetUpLevel sends to the server:
                // A, B and C get ids 2, 3 and 4 at x = -30, 0 and 30.
                for (int i = 0; i < s_arPoints.Length; i++)
                {
                    var point = SceneObject<MMO.Server.World.Objects.DominationPoint>("DominationPoint " + s_arPoints[i], POINT_ID + i, s_arPointX[i], 0, 0, "m_name", s_arPoints[i]);
                    Set(point, "m_view", Put<DominationPointView>(ui.transform, "DominationPointView " + s_arPoints[i], true,
                        "m_friendColor", Color.green, "m_enamyColor", Color.red, "m_neutralColor", Color.gray, "m_rad", 40f));
                }
            }
        }

        // ---------- the battle levels' layout, which the game server stand-in shares ----------

        const int CANNON_ID = 1;
        /// <summary>
        /// Point ids follow the cannon's id 1, so every scene object's id differs.
        /// </summary>
        const int POINT_ID = 2;
        /// <summary>
        /// These two arrays run in parallel, index by index, and so must keep the same length.
        /// </summary>
        static readonly string[] s_arPoints = { "A", "B", "C" };
        static readonly float[] s_arPointX = { -30, 0, 30 };

        /// <summary>
        /// Tells the game server stand-in the level's scene objects: the cannon's team, and in a domination
        /// level the capture points.
        /// </summary>
        public static void SetUpLevel(global::Server.Game.GameServer server, string strLevel)
        {
            // Keyed by the cannon's UniqueId. This entry replaces any earlier record for that id.
            server.SceneObjects[CANNON_ID] = new Dictionary<string, object>() { { "teamId", 2 } };
            // The same prefix test as Build, so the server has points exactly when the scene
            // placed them.
            if (strLevel.StartsWith("Domination"))
            {
                for (int i = 0; i < s_arPoints.Length; i++)
                {
                    server.DominationPoints.Add(new global::Server.Game.DominationPointSettings() { m_id = POINT_ID + i, m_pos = new Vector3(s_arPointX[i], 0, 0) });
                }
            }
        }

        // ---------- scene pieces ----------

        static Camera Camera()
        {
            GameObject go = Obj("Main Camera", null, true);
            // The MainCamera tag is what Unity's Camera.main looks for.
            go.tag = "MainCamera";
            // The same pose as team 1's camera pivot.
            Pose(go.transform, 0, 25, -20, 50, 0);
            return go.AddComponent<UnityEngine.Camera>();
        }

        static Transform Canvas()
        {
            // Each call makes a new object and makes it the current root; the object has a
            // RectTransform, so UI children under it do too.
            s_sceneRoot = Obj("Canvas", null, true, true).transform;
            return s_sceneRoot;
        }

        static void PutFactory()
        {
            // The Factory is made only once; later scenes keep the first one, and Prefabs.Build
            // also returns early once it has run.
            if (Factory.Instance == null)
            {
                Prefabs.Build();
                Put<Factory>(null, "Factory", true, "m_tanks", Prefabs.s_tanks, "m_weapons", Prefabs.s_weapons, "m_interactors", Prefabs.s_interactors,
                    "m_audioButton", Asset(typeof(AudioClip), "Click"), "m_respShieldEffect", Prefabs.Effect("RespShieldEffect"));
            }
        }

        static BuyCoinsDlg BuyCoinsPrefab()
        {
            string key = "BuyCoinsDlg";
            UnityEngine.Object o;
            // Unity's != treats a destroyed object as null, so a destroyed dialog is rebuilt.
            if (s_prefabs.TryGetValue(key, out o) && o != null)
            {
                return (BuyCoinsDlg)o;
            }
            // AddTo only queues the dialog; it is filled by the FillAll of the scene that asked
            // for it.
            var dlg = AddTo(Prefab(key, true), typeof(BuyCoinsDlg));
            foreach (string str in new[] { "gold_small", "gold_medium", "gold_large" })
            {
                // Three shop items, each with storeId equal to its own name.
                Put<BuyDlgElement>(dlg.transform, str, true, "storeId", str);
            }
            Label(dlg.transform, "buy_coins_title");
            s_prefabs[key] = dlg;
            return (BuyCoinsDlg)dlg;
        }

        static PromoBanner Banner(Transform parent, string strKey, int iTankId)
        {
            // Hidden at the start, with at most one showing and no delay.
            var banner = Put<PromoBanner>(parent, strKey, false, "m_enableKey", strKey, "m_tankId", iTankId, "m_maxShowCount", 1, "m_maxShowDelay", 0);
            // The close button has a caption but no listener.
            Btn(banner.transform, "Close", null, "close");
            return banner;
        }

        static T SceneObject<T>(string strName, int iId, float x, float y, float z, params object[] arFields) where T : Component
        {
            GameObject go = Obj(strName, null, true);
            // Pitch and yaw are 0, so only the position is set.
            Pose(go.transform, x, y, z, 0, 0);
            go.AddComponent<BoxCollider>();
            // The UniqueId is set before T is added, so T finds it already present when it starts.
            go.AddComponent<MMO.Common.World.UniqueId>().id = iId;
            // With a null name, Put adds T to this object itself instead of to a child.
            return Put<T>(go.transform, null, true, arFields);
        }

        // ---------- building blocks ----------

        /// <summary>
        /// A new object under parent (a RectTransform one under a RectTransform, or when asked).
        /// </summary>
        internal static GameObject Obj(string strName, Transform parent, bool bActive, bool bRect = false)
        {
            // Children of a UI object inherit RectTransforms without being asked.
            bool bUi = bRect || parent is RectTransform;
            GameObject go = bUi ? new GameObject(strName, typeof(RectTransform)) : new GameObject(strName);
            // The active state is set before parenting. A bActive of false therefore hides the
            // object even under an active parent.
            go.SetActive(bActive);
            if (parent != null)
            {
                // worldPositionStays is false, so the child keeps a zero local pose instead of
                // canceling out the parent's world pose.
                go.transform.SetParent(parent, false);
            }
            return go;
        }

        /// <summary>
        /// A prefab root: kept aside, Instantiate makes live copies.
        /// </summary>
        internal static GameObject Prefab(string strName, bool bRect)
        {
            // Built active, then passed to EngineHost.MakePrefab.
            return EngineHost.MakePrefab(Obj(strName, null, true, bRect));
        }

        /// <summary>
        /// Adds a component the table places (on a new child named strName, or on parent itself when strName is null)
        /// and sets fields from name/value pairs.
        /// </summary>
        static T Put<T>(Transform parent, string strName, bool bActive, params object[] arFields) where T : Component
        {
            // A null strName needs a non-null parent.
            GameObject go = strName == null ? parent.gameObject : Obj(strName, parent, bActive);
            // AddTo returns any component of the type already on the object, so putting the same
            // type twice on one object gives back the first.
            T c = (T)AddTo(go, typeof(T));
            Set(c, arFields);
            // Registering the component lets Blank give it to any field of a compatible type in
            // another component.
            s_placed.Add(c);
            return c;
        }

        static void Set(object target, params object[] arFields)
        {
            // Arguments come in pairs: even indexes hold public field names, odd indexes hold
            // values. An odd count fails on the last name, and a value must be assignable to its
            // field.
            for (int i = 0; i < arFields.Length; i += 2)
            {
                target.GetType().GetField((string)arFields[i]).SetValue(target, arFields[i + 1]);
            }
        }

        static Transform Pose(Transform t, float x, float y, float z, float rx, float ry)
        {
            t.localPosition = new Vector3(x, y, z);
            // The rotations are Euler(rx, ry, 0). For example, (50, 0) looks down 50° toward +z.
            t.localRotation = Quaternion.Euler(rx, ry, 0);
            return t;
        }

        /// <summary>
        /// A button with a caption; the action (if any) is its onClick listener.
        /// </summary>
        static Button Btn(Transform parent, string strName, UnityAction action, string strKey)
        {
            GameObject go = Obj(strName, parent, true, true);
            // The components are added directly, not through AddTo, so this button and its Image
            // are never queued, filled or given a sprite.
            var btn = go.AddComponent<Button>();
            btn.targetGraphic = go.AddComponent<Image>();
            Label(go.transform, strKey);
            if (action != null)
            {
                // With a null action the button has a caption but does nothing.
                btn.onClick.AddListener(action);
            }
            return btn;
        }

        /// <summary>
        /// A text localized by its key.
        /// </summary>
        static Text Label(Transform parent, string strKey)
        {
            // A null key gives a plain "Text" caption with no LocalizedText; AddTo uses this for
            // every button it creates.
            GameObject go = Obj(strKey == null ? "Text" : "Text " + strKey, parent, true, true);
            var text = go.AddComponent<Text>();
            if (strKey != null)
            {
                go.AddComponent<LocalizedText>().m_strKey = strKey;
            }
            return text;
        }

        /// <summary>
        /// Adds (or finds) a component of type t; a game component is queued to be filled at iDepth.
        /// </summary>
        static Component AddTo(GameObject go, Type t, int iDepth = 0)
        {
            if (t == typeof(Transform) || t == typeof(RectTransform))
            {
                // A Transform request returns the object's own transform; a RectTransform is added
                // only when the object lacks one.
                return t == typeof(RectTransform) && !(go.transform is RectTransform) ? go.AddComponent<RectTransform>() : go.transform;
            }
            // AddComponent needs a concrete type, so abstract ones are mapped: a Collider field
            // gets a BoxCollider, and a Graphic or MaskableGraphic field gets an Image.
            t = t == typeof(Renderer) ? typeof(MeshRenderer) : t == typeof(Collider) ? typeof(BoxCollider) : t == typeof(Graphic) || t == typeof(MaskableGraphic) ? typeof(Image) : t;
            // An existing component is reused, so asking twice returns the same one instead of
            // adding a second.
            Component c = go.GetComponent(t) ?? go.AddComponent(t);
            Type with;
            // The lookup uses the exact type: a subclass of Player gets no Rigidbody from this
            // table.
            if (s_with.TryGetValue(t, out with) && go.GetComponent(with) == null)
            {
                go.AddComponent(with);
            }
            if (c is Image)
            {
                ((Image)c).sprite = (Sprite)Asset(typeof(Sprite), go.name);
            }
            else if (c is Button)
            {
                ((Button)c).targetGraphic = (Graphic)AddTo(go, typeof(Image));
                // The button's caption gets no key and stays unlocalized.
                Label(go.transform, null);
            }
            else if (c is ScrollRect)
            {
                ((ScrollRect)c).content = (RectTransform)AddTo(Obj("Content", go.transform, true, true), typeof(RectTransform));
            }
            // The test uses the runtime type after mapping, and the depth is carried into the
            // queue for FillAll's limit.
            if (IsGame(c.GetType()))
            {
                s_toFill.Enqueue(new KeyValuePair<Component, int>(c, iDepth));
            }
            return c;
        }

        /// <summary>
        /// Assets get blank contents named after their field.
        /// </summary>
        internal static object Asset(Type t, string strName)
        {
            UnityEngine.Object o;
            if (t == typeof(Material))
            {
                // A new material on the "Standard" shader.
                o = new Material(Shader.Find("Standard"));
            }
            else if (t == typeof(AudioClip))
            {
                // A blank clip: 44100 samples, mono, at 44100 Hz, which is one second.
                o = AudioClip.Create(strName, 44100, 1, 44100, false);
            }
            else
            {
                // Other assets are created through their constructor, including a non-public one.
                o = (UnityEngine.Object)Activator.CreateInstance(t, true);
            }
            o.name = strName;
            return o;
        }

        // ---------- placeholders ----------

        static bool IsGame(Type t)
        {
            // Any type outside the assembly that holds GameObject and outside the core library
            // counts as a game type.
            return t.Assembly != typeof(GameObject).Assembly && t.Assembly != typeof(object).Assembly;
        }

        static bool IsBlank(Type t)
        {
            // Concrete Unity objects, plus the three abstract engine types that AddTo maps to
            // concrete ones.
            return typeof(UnityEngine.Object).IsAssignableFrom(t) && !t.IsAbstract || t == typeof(Renderer) || t == typeof(Collider) || t == typeof(Graphic);
        }

        static bool IsSerializable(Type t)
        {
            // Game classes marked [Serializable] count here; they are plain data objects that Fill
            // creates and fills recursively.
            return IsGame(t) && t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }

        /// <summary>
        /// Fields that name a prefab: their placeholder is kept aside, not placed in the scene.
        /// </summary>
        static bool IsPrefabField(string strField)
        {
            // For example, "m_viewPref", "m_dialogPrefab" and "m_deathEffect" all count as prefab
            // fields.
            return strField.EndsWith("Pref") || strField.EndsWith("Prefab") || strField.Contains("Effect");
        }

        /// <summary>
        /// Fills the components added so far (and those their placeholders add), then gives each game
        /// component's handlers a button.
        /// </summary>
        static void FillAll()
        {
            // Filling can queue more components, so the loop runs until the queue is empty.
            while (s_toFill.Count > 0)
            {
                var kv = s_toFill.Dequeue();
                // Entries at depth 8 or deeper leave the queue unfilled and get no handler
                // buttons.
                if (kv.Value < 8)
                {
                    Fill(kv.Key, kv.Key.transform, kv.Value);
                    // Buttons come after filling, so a button field read through s_ownButtons
                    // already holds its blank Button.
                    HandlerButtons(kv.Key);
                }
            }
        }

        static void Fill(object target, Transform owner, int iDepth)
        {
            // GetFields also returns inherited public fields; the check below skips those declared
            // by engine types.
            foreach (FieldInfo f in target.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                Type t = f.FieldType;
                object v = f.GetValue(target);
                // Readonly fields cannot be set, and the names in s_keepNull must stay null.
                if (!IsGame(f.DeclaringType) || s_keepNull.Contains(f.Name) || f.IsInitOnly)
                {
                    continue;
                }
                if (t.IsArray && v == null && (IsBlank(t.GetElementType()) || IsSerializable(t.GetElementType())))
                {
                    int iCount;
                    // Element counts come from s_counts, else 2. For example, a null m_itemsTop5
                    // gets five blank elements named m_itemsTop50 to m_itemsTop54.
                    var a = Array.CreateInstance(t.GetElementType(), s_counts.TryGetValue(f.Name, out iCount) ? iCount : 2);
                    for (int i = 0; i < a.Length; i++)
                    {
                        a.SetValue(IsBlank(t.GetElementType()) ? Blank(owner, target, f.Name + i, t.GetElementType(), iDepth) : Activator.CreateInstance(t.GetElementType()), i);
                    }
                    // v is updated too, so the next step fills the elements of the new array.
                    f.SetValue(target, v = a);
                }
                if (t.IsArray && v != null && IsSerializable(t.GetElementType()))
                {
                    var a = (Array)v;
                    for (int i = 0; i < a.Length; i++)
                    {
                        // Each serializable element is filled under its own child, one level
                        // deeper. This covers arrays given by the scene as well as arrays made
                        // here.
                        Fill(a.GetValue(i), Obj(f.Name + i, owner, true).transform, iDepth + 1);
                    }
                }
                else if (IsBlank(t) && (v == null || !(UnityEngine.Object)v))
                {
                    f.SetValue(target, Blank(owner, target, f.Name, t, iDepth));
                }
                else if (IsSerializable(t))
                {
                    // A given object is kept and has its inside filled; a null one is created
                    // first.
                    f.SetValue(target, v = v ?? Activator.CreateInstance(t));
                    Fill(v, Obj(f.Name, owner, true).transform, iDepth + 1);
                }
                else if (t == typeof(LayerMask) && ((LayerMask)v).value == 0)
                {
                    f.SetValue(target, Prefabs.s_mask);
                }
                else if (typeof(UnityEventBase).IsAssignableFrom(t) && v == null)
                {
                    // The event is created with its parameterless constructor, so AddListener
                    // calls on the field do not meet null.
                    f.SetValue(target, Activator.CreateInstance(t));
                }
            }
        }

        /// <summary>
        /// The placeholder of one field: the component the table placed of that type, a new prefab for a prefab
        /// field, a rigidbody on the owner itself, an asset, or a new child holding the component (hidden for dialogs).
        /// </summary>
        static object Blank(Transform owner, object target, string strField, Type t, int iDepth)
        {
            // Prefab fields always get their own prefab and never point at a live scene component.
            if (IsGame(t) && !IsPrefabField(strField))
            {
                // A component placed alone refers to the scene's live one.
                Component placed = s_placed.Find(c => c != null && t.IsInstanceOfType(c) && !ReferenceEquals(c, target)) ?? (s_bPlacing ? Host.Get(t) : null);
                if (placed != null)
                {
                    return placed;
                }
            }
            // Rigidbodies and character controllers go on the owner's own object, and an existing
            // one is reused.
            if (t == typeof(Rigidbody) || t == typeof(CharacterController))
            {
                return AddTo(owner.gameObject, t);
            }
            // Non-components such as materials, clips and sprites become named assets.
            if (!typeof(Component).IsAssignableFrom(t) && t != typeof(GameObject) && t != typeof(Renderer) && t != typeof(Collider) && t != typeof(Graphic))
            {
                return Asset(t, strField);
            }
            string key = target.GetType().FullName + "." + strField;
            UnityEngine.Object prefab;
            // The key includes the target's type, so every component of that type shares one
            // prefab per field, across scenes as well.
            if (IsPrefabField(strField) && s_prefabs.TryGetValue(key, out prefab) && prefab != null)
            {
                return prefab;
            }
            // For example, a field named "m_changeNameDlg" or a field of type ChatBanHammerDlg
            // starts hidden.
            bool bHidden = s_hidden.Contains(strField) || strField.Contains("Dlg") || t.Name.Contains("Dlg");
            bool bUi = owner is RectTransform || t.Namespace != null && t.Namespace.StartsWith("UI") || typeof(UIBehaviour).IsAssignableFrom(t);
            // A prefab field gets its own root object outside the scene tree, while any other
            // field gets a child of the owner.
            GameObject go = IsPrefabField(strField) ? Prefab(strField, bUi) : Obj(strField, owner, !bHidden, bUi);
            // The new component fills one level deeper.
            object res = t == typeof(GameObject) ? go : (object)AddTo(go, t, iDepth + 1);
            if (IsPrefabField(strField))
            {
                // Cached so the next component of this type reuses the prefab.
                s_prefabs[key] = (UnityEngine.Object)res;
            }
            return res;
        }

        /// <summary>
        /// A button per handler of a game UI component (a public method "On..." the scene wires to a control,
        /// callable without arguments), named after it.
        /// </summary>
        static void HandlerButtons(Component c)
        {
            // Only MonoBehaviours on UI objects get handler buttons.
            if (!(c is MonoBehaviour) || !(c.transform is RectTransform))
            {
                return;
            }
            // The walk goes from the runtime type up through each game base type, with
            // DeclaredOnly so each type lists only its own methods.
            for (Type t = c.GetType(); IsGame(t); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    // A method with no parameters passes the default-value test. An existing child
                    // named after the handler, whether one the table made or one made on an
                    // earlier pass, stops a second button.
                    if (m.Name.StartsWith("On") && !s_messages.Contains(m.Name) && m.ReturnType == typeof(void) && m.GetParameters().All(p => p.HasDefaultValue)
                        && c.transform.Find(m.Name) == null)
                    {
                        string strKey, strField;
                        // Without a caption entry the key stays null, and the caption is left
                        // unlocalized.
                        s_captions.TryGetValue(m.Name, out strKey);
                        // Each handler is called with its parameters' default values.
                        UnityAction action = () => m.Invoke(c, m.GetParameters().Select(p => p.DefaultValue).ToArray());
                        // The own-button field is looked up on the type that declares the handler.
                        // If it is null or not a Button, a new button is made instead.
                        Button own = s_ownButtons.TryGetValue(m.Name, out strField) ? t.GetField(strField).GetValue(c) as Button : null;
                        if (own != null)
                        {
                            // The rename lets the Find check recognize this button on later
                            // passes.
                            own.gameObject.name = m.Name;
                            own.onClick.AddListener(action);
                            Label(own.transform, strKey);
                        }
                        else
                        {
                            // A new child button, named after the handler, on the component's own
                            // object.
                            Btn(c.transform, m.Name, action, strKey);
                        }
                    }
                }
            }
        }
    }
}
