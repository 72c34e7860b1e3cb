// The console player's part of Unity's scene and prefab files: the objects, components and
// inspector references that the game's scripts read. Built inactive, wired, then activated.
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Zensator;
using Zensator.DreamHistory;

namespace DreamHistory.Example
{
    public static class Scene
    {
        /// <summary>Parents first, then adds the components, so nothing wakes under an inactive parent or a prefab.</summary>
        static GameObject Go(string name, Transform parent, params Type[] components)
        {
            // RectTransform is the only type given to the constructor. Every other component is
            // added after SetParent, and parenting with worldPositionStays false keeps local
            // values.
            var go = new GameObject(name, Array.FindAll(components, c => c == typeof(RectTransform)));
            go.transform.SetParent(parent, false);
            foreach (var c in components)
                if (c != typeof(RectTransform)) go.AddComponent(c);
            return go;
        }

        static GameObject Panel(string name, Transform parent, bool active = true, params Type[] components)
        {
            // A panel with no component types still gets a RectTransform. Build keeps DhRoot
            // inactive meanwhile, so the active flag only decides what shows once it is activated.
            var go = Go(name, parent, components.Length > 0 ? components : new[] { typeof(RectTransform) });
            go.SetActive(active);
            return go;
        }

        /// <summary>A prefab asset, registered for Resources.Load before anything is added to it.</summary>
        static GameObject Prefab(string path, params Type[] components)
        {
            // The object is named after the last path segment, so "01. Gui/BookEntry" becomes
            // BookEntry. Registering it before its components are added lets Resources.Load with
            // the same path return it.
            var root = new GameObject(path.Substring(path.LastIndexOf('/') + 1), Array.FindAll(components, c => c == typeof(RectTransform)));
            Resources.Register(path, root);
            foreach (var c in components)
                if (c != typeof(RectTransform)) root.AddComponent(c);
            return root;
        }

        static T Ui<T>(string name, Transform parent) where T : Component
            => Go(name, parent, typeof(RectTransform), typeof(T)).GetComponent<T>();

        static Text Label(string name, Transform parent, string text = "")
        {
            var label = Ui<Text>(name, parent);
            label.text = text;
            return label;
        }

        /// <summary>A full-screen panel, which takes the pointer while it is shown.</summary>
        static GameObject Cover(string name, Transform parent)
        {
            var image = Ui<Image>(name, parent);
            // The cover is centred on the screen and sized to it, and it starts hidden.
            image.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
            ((RectTransform)image.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            image.gameObject.SetActive(false);
            return image.gameObject;
        }

        /// <summary>Builds the game and activates its root, which opens the lobby on the first frame.</summary>
        public static DhRoot Build()
        {
            // Prefabs come first because BuildMainWindow loads BookEntry and HelpEntry, and every
            // level prefab must exist before play starts.
            BuildPrefabs();
            var rootObject = new GameObject("DhRoot");
            // The root is inactive before any component is added, so DhRoot's Awake and Start run
            // only after all the wiring, when it is activated below.
            rootObject.SetActive(false);
            var root = rootObject.AddComponent<DhRoot>();
            var sceneManager = rootObject.AddComponent<JSceneManager>();
            EventSystem.current = rootObject.AddComponent<EventSystem>();
            var canvas = Ui<Canvas>("Canvas", rootObject.transform);
            // Player.Show prints the UI tree from this canvas and reads its camera.
            root.Manager.MainCanvas = canvas;

            // The scenes are added inactive, and JSceneManager gets them in the Scenes array
            // below.
            var lobbyScene = Panel("DhScene_Lobby", rootObject.transform, false, typeof(DhScene_Lobby)).GetComponent<DhScene_Lobby>();
            lobbyScene.SceneCamera = Go("LobbyCamera", lobbyScene.transform, typeof(Camera)).GetComponent<Camera>();
            lobbyScene.Window_Lobby = BuildLobbyWindow(canvas.transform, lobbyScene).gameObject;

            var camera = Go("MainCamera", rootObject.transform, typeof(Camera), typeof(DhCameraController));
            // The main camera sits at z -10 with an orthographic size of 10.
            camera.transform.position = new Vector3(0, 0, -10);
            var controller = camera.GetComponent<DhCameraController>();
            controller.UnityCamera = camera.GetComponent<Camera>();
            controller.UnityCamera.orthographicSize = 10;

            var mainScene = Panel("DhScene_MainGame", rootObject.transform, false, typeof(DhScene_MainGame)).GetComponent<DhScene_MainGame>();
            // Player.Show lists stage objects only while the canvas camera equals this camera.
            mainScene.Camera = controller.UnityCamera;
            mainScene.Setting.CameraController = controller;
            mainScene.Setting.Window_MainGame = BuildMainWindow(canvas.transform, controller.UnityCamera);

            root.Scene_Lobby = lobbyScene;
            root.Scene_MainGame = mainScene;
            sceneManager.Scenes = new JScene[] { lobbyScene, mainScene };
            // Activation wakes every component at once. DhRoot.Awake loads the data table, and its
            // Start changes to the lobby.
            rootObject.SetActive(true);
            return root;
        }

        static InputField Input(string name, Transform parent) => Ui<InputField>(name, parent);

        static DhWindow_Lobby BuildLobbyWindow(Transform canvas, DhScene_Lobby scene)
        {
            // The window starts hidden, and its popup settings are filled in field by field.
            // Player's paths reach them by these field names, as in "type
            // DhWindow_Lobby.LoginPopup.UserID name".
            var lobby = Panel("Window_Lobby", canvas, false, typeof(RectTransform), typeof(DhWindow_Lobby)).GetComponent<DhWindow_Lobby>();
            lobby._sceneLobby = scene;
            var t = lobby.transform;

            var login = lobby.LoginPopup;
            login.Root = Panel("LoginPopup", t);
            login.UserID = Input("UserID", login.Root.transform);
            login.UserPassword = Input("UserPassword", login.Root.transform);

            lobby.GuestLoginPopup.Root = Panel("GuestLoginPopup", t);
            // The guest and rank menus start hidden under their visible popups.
            lobby.GuestLoginPopup.Open = Panel("GuestMenu", lobby.GuestLoginPopup.Root.transform, false);

            var signUp = lobby.SignUpPopup;
            signUp.Root = Panel("SignUpPopup", t);
            signUp.SingupPanel = Panel("SignUpPanel", signUp.Root.transform);
            signUp.UserID = Input("UserID", signUp.SingupPanel.transform);
            signUp.NickName = Input("NickName", signUp.SingupPanel.transform);
            signUp.Password = Input("Password", signUp.SingupPanel.transform);
            signUp.CheckPassword = Input("CheckPassword", signUp.SingupPanel.transform);
            signUp.EMail = Input("EMail", signUp.SingupPanel.transform);

            lobby.LobbySelectPopup.Root = Panel("LobbySelectPopup", t);
            lobby.StagePopup.Root = Panel("StagePopup", t);
            // The stage popup shows only the label "1 2", matching the two level prefabs.
            Label("Stages", lobby.StagePopup.Root.transform, "1 2");
            lobby.RankPopup.Root = Panel("RankPopup", t);
            lobby.RankPopup.ListViewRoot = Panel("ListView", lobby.RankPopup.Root.transform).transform;
            lobby.RankPopup.Open = Panel("RankMenu", lobby.RankPopup.Root.transform, false);
            lobby.InfoPopup.Root = Panel("InfoPopup", t);
            return lobby;
        }

        static DhWindow_MainGame BuildMainWindow(Transform canvas, Camera camera)
        {
            // The window and its three handlers share one object, so go.GetComponent below reaches
            // each handler's Setting.
            var go = Panel("Window_MainGame", canvas, false, typeof(RectTransform), typeof(DhWindow_MainGame),
                typeof(Dh_UI_BookHandler), typeof(Dh_UI_HelpHandler), typeof(Dh_UI_DescriptionHandler));
            var window = go.GetComponent<DhWindow_MainGame>();
            var t = go.transform;

            var view = window.UI_View_Handler;
            view.Union_Interface = Panel("Union_Interface", t);
            view.GameMode_Normal = Panel("GameMode_Normal", t);
            view.Popups = Panel("Popups", t);
            view.View_On = Panel("View_On", t);
            // View_Off starts hidden while the other view panels start shown.
            view.View_Off = Panel("View_Off", t, false);

            var info = Panel("Information", view.Union_Interface.transform).transform;
            window.Information.Level = Label("Level", info);
            window.Information.Timer = Label("Timer", info);
            window.Information.Score = Label("Score", info, "0");
            // ScroePoint points at the same object as the score label.
            view.ScroePoint = window.Information.Score.gameObject;

            var slots = Panel("ItemWindow", view.Union_Interface.transform).transform;
            // Three slot objects are built in the scene and stored as ListItemPrefabs. Each has an
            // icon, a count, a shown Check panel and a hidden Name label.
            window.ItemWindow.ListItemPrefabs = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                var slot = Panel($"Slot{i}", slots, true, typeof(RectTransform), typeof(DhListItem_Item));
                var s = slot.GetComponent<DhListItem_Item>().Setting;
                s.Icon = Ui<Image>("Icon", slot.transform);
                s.Count = Label("Count", slot.transform);
                s.Check = Panel("Check", slot.transform);
                Label("Name", slot.transform).gameObject.SetActive(false);
                window.ItemWindow.ListItemPrefabs[i] = slot;
            }

            var popups = view.Popups.transform;
            // Every popup root is a full-screen cover, so all of them start hidden.
            window.RetryPopup.Root = Cover("RetryPopup", popups);
            window.RetryPopup.Score = Label("Score", window.RetryPopup.Root.transform);
            window.RetryPopup.Timer = Label("Timer", window.RetryPopup.Root.transform);
            window.ResultPopup.Root = Cover("ResultPopup", popups);
            window.ResultPopup.Score = Label("Score", window.ResultPopup.Root.transform);
            window.ResultPopup.Timer = Label("Timer", window.ResultPopup.Root.transform);
            window.PausePopup.Root = Cover("PausePopup", popups);
            window.RankPopup.Root = Cover("RankPopup", popups);
            window.HelpPopup.Root = Cover("HelpPopup", popups);
            window.BookPopup.Root = Cover("BookPopup", popups);
            window.DescriptPopup.Root = Cover("DescriptPopup", popups);

            var book = go.GetComponent<Dh_UI_BookHandler>().Setting;
            var bookRoot = window.BookPopup.Root.transform;
            book.Content = Panel("Content", bookRoot);
            // This loads the BookEntry that BuildPrefabs registered.
            book.ListItemPrefab = Resources.Load<GameObject>("01. Gui/BookEntry");
            book.Title = Label("Title", bookRoot);
            book.Descript = Label("Descript", bookRoot);
            book.DescIconImage = Ui<Image>("DescIconImage", bookRoot);
            book.DescRealImage = Ui<Image>("DescRealImage", bookRoot);
            // The notice starts hidden and holds the text "No real image".
            book.NoticePopup = Panel("NoticePopup", bookRoot, false);
            Label("Notice", book.NoticePopup.transform, "No real image");

            var help = go.GetComponent<Dh_UI_HelpHandler>().Setting;
            help.Content = Panel("Content", window.HelpPopup.Root.transform);
            help.ListItemPrefab = Resources.Load<GameObject>("01. Gui/HelpEntry");

            var desc = go.GetComponent<Dh_UI_DescriptionHandler>().Setting;
            var descRoot = window.DescriptPopup.Root.transform;
            desc.Title = Label("Title", descRoot);
            desc.SubTitle = Label("SubTitle", descRoot);
            desc.Descript = Label("Descript", descRoot);
            desc.Image = Ui<Image>("Image", descRoot);

            // The guide panel starts hidden and carries a CanvasGroup.
            window.StageGuid.GuidPanel = Panel("GuidPanel", t, false, typeof(RectTransform), typeof(CanvasGroup));
            Label("Text", window.StageGuid.GuidPanel.transform);
            window.ZoomSlider.Slider = Ui<Slider>("ZoomSlider", t);
            // Each slider change passes the main camera to the window's zoom handler. Player
            // reaches this slider as DhWindow_MainGame.ZoomSlider.Slider.
            window.ZoomSlider.Slider.onValueChanged.AddListener(_ => window.OnValueChanged_CameraZoomInOut(camera));
            // Both click blocks are full-screen covers that start hidden.
            window.ClickBlockWindow = Cover("ClickBlockWindow", t);
            window.ClickBlockWindow_ResultPopup = Cover("ClickBlockWindow_ResultPopup", t);
            return window;
        }

        static void BuildPrefabs()
        {
            // The entry's root Image also serves as its RealImage.
            var entry = Prefab("01. Gui/BookEntry", typeof(RectTransform), typeof(Image), typeof(DhBook_ListItem));
            var e = entry.GetComponent<DhBook_ListItem>().Setting;
            e.RealImage = entry.GetComponent<Image>();
            e.Icon = Ui<Image>("Icon", entry.transform);
            e.Name = Label("Name", entry.transform);
            e.Desc = Label("Desc", entry.transform);
            e.OutLine = Panel("OutLine", entry.transform, false);

            // The help entry gets only children named Title, Image and Desc, and no references to
            // them are stored here.
            var helpEntry = Prefab("01. Gui/HelpEntry", typeof(RectTransform));
            Label("Title", helpEntry.transform);
            Ui<Image>("Image", helpEntry.transform);
            Label("Desc", helpEntry.transform);

            // Two label prefabs are built, Label_O with text "O" and Label_X with text "X", each
            // with a JHeadUpDisplay.
            foreach (var mark in new[] { "O", "X" })
                Prefab("01. Gui/Label_" + mark, typeof(RectTransform), typeof(Text), typeof(JHeadUpDisplay)).GetComponent<Text>().text = mark;

            // Stage 1 lasts 90 seconds, has a zoom limit of 20 and two levels. Paired objects such
            // as Gat_A and Gat_B share one item key, and each level has one decoy.
            var stage1 = Level("02. Levels/GameLevel01", 90, 20, 2);
            Target(stage1[0], "Gat_A", -8, 4, 101);
            Target(stage1[0], "Gat_B", 10, -6, 101);
            Target(stage1[0], "Jige", 4, 7, 102);
            Decoy(stage1[0], "Bottle", -5, -7, 901);
            Target(stage1[1], "Yeopjeon_A", -30, 5, 111);
            Target(stage1[1], "Yeopjeon_B", 30, -5, 111);
            var jangdok = Target(stage1[1], "Jangdok", 28, 16, 112);
            // Jangdok keeps the Shed's x and y but sits at z 1, while Shed stays at z 0.
            jangdok.transform.localPosition = new Vector3(28, 16, 1);
            var shed = StageObject(stage1[1], "Shed", 28, 16, new DhStageObject.NSetting { ToFindObject = false, ItemType = eItemType.Structure });
            // Shed is a structure that is not to be found. Its settings name level 2 and list
            // Jangdok as the object it hides.
            shed.InteractiveSetting.ActiveGameLevel = 2;
            shed.InteractiveSetting.HideObjects = new[] { jangdok };
            var deungjan = Target(stage1[1], "Deungjan", -28, -16, 113);
            // Deungjan is switched to ChangeImage after Target sets it, with two sprites loaded by
            // path.
            deungjan.Setting.ItemType = eItemType.ChangeImage;
            deungjan.InteractiveSetting.TextureInfo = new[] { Resources.Load<Sprite>("04. Images/Item/Deungjan_On1"), Resources.Load<Sprite>("04. Images/Item/Deungjan_On2") };
            Decoy(stage1[1], "Bicycle", 0, 17.5f, 902);

            // Stage 2 lasts 60 seconds, has a zoom limit of 12 and one level.
            var stage2 = Level("02. Levels/GameLevel02", 60, 12, 1);
            Target(stage2[0], "Togi_A", -6, 3, 201);
            Target(stage2[0], "Togi_B", 8, -2, 201);
            Target(stage2[0], "Kal", 3, 6, 202);
            Decoy(stage2[0], "Phone", -4, -6, 903);
        }

        /// <summary>A level prefab; gives the roots of its levels.</summary>
        static Transform[] Level(string path, float gameTime, float maxZoomLimit, int levelCount)
        {
            // The stage root is named after the path, for example GameLevel01, and its levels are
            // children Level1, Level2 and so on. The returned transforms keep that order, so
            // stage1[0] is Level1.
            var stage = Prefab(path, typeof(DhStageGameLevel)).GetComponent<DhStageGameLevel>();
            stage.Setting.GameTime = gameTime;
            stage.CameraSetting.MaxZoomLimit = maxZoomLimit;
            stage.Setting.GameLevels = new GameObject[levelCount];
            for (int i = 0; i < levelCount; i++)
                stage.Setting.GameLevels[i] = Go($"Level{i + 1}", stage.transform);
            return Array.ConvertAll(stage.Setting.GameLevels, l => l.transform);
        }

        /// <summary>A stage object: collider, sprite, a child for the HUD label to follow, and its settings.</summary>
        static DhStageObject StageObject(Transform level, string name, float x, float y, DhStageObject.NSetting setting)
        {
            // Each object gets a 3 by 3 box collider, and a child "Label" two units above it for
            // the HUD label to follow.
            var go = Go(name, level, typeof(BoxCollider), typeof(SpriteRenderer), typeof(DhStageObject));
            go.transform.localPosition = new Vector3(x, y, 0);
            go.GetComponent<BoxCollider>().size = new Vector3(3, 3, 1);
            Go("Label", go.transform).transform.localPosition = new Vector3(0, 2, 0);
            var obj = go.GetComponent<DhStageObject>();
            obj.Setting = setting;
            // The interactive arrays start empty rather than null, and Shed and Deungjan overwrite
            // them.
            obj.InteractiveSetting = new DhStageObject.NInteractive { HideObjects = new DhStageObject[0], TextureInfo = new Sprite[0] };
            return obj;
        }

        static DhStageObject Target(Transform level, string name, float x, float y, int itemKey)
            => StageObject(level, name, x, y, new DhStageObject.NSetting { ItemKey = itemKey, ItemType = eItemType.Item });

        static DhStageObject Decoy(Transform level, string name, float x, float y, int wrongKey)
            => StageObject(level, name, x, y, new DhStageObject.NSetting { ToFindObject = false, WrongKey = wrongKey, ItemType = eItemType.Item });
    }
}
