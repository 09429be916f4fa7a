// The scene the engine would load: roots found by name, the scene singletons and managers that carry inspector
// data, the player ball with its EncoreSubs, the cameras and the UI panels with their UISubs.
using System.Collections.Generic;
using System.Linq;
using Cinemachine;
using ETModel;
using ETModel.Common;
using ETModel.Common.Utls;
using ETModel.Encore;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

namespace Example
{
    static class Scene
    {
        /// <summary>
        /// Holds the roots in the order they were created. Build activates them in this order, and
        /// Player looks up PoolParent in this list by name.
        /// </summary>
        static readonly List<GameObject> roots = new List<GameObject>();

        /// <summary>Roots start inactive and are made live in order once built, as a scene load wakes them.</summary>
        static GameObject Root(string name, Vector3 pos = default)
        {
            var go = new GameObject(name);
            // Deactivated before anything else is added, so no component on this root wakes until
            // the final loop in Build.
            go.SetActive(false);
            go.transform.position = pos;
            roots.Add(go);
            return go;
        }

        /// <summary>
        /// Assets.Register must already have run, since Player reads Assets.EatScore and
        /// Assets.PoolCube.
        /// </summary>
        public static void Build()
        {
            // Game first: its Awake opens the event bus that the other Awakes subscribe to.
            Make.Add<Game>(Root("Game"));
            Root("EnvParent");
            Root("FragParent");
            Root("Col");
            // PoolParent must be created before Player is called, because Player finds it with
            // First, which throws if no root has that name.
            Root("PoolParent");
            Helpers(Root("Helpers"));
            var cam = Root("Main Camera");
            // The MainCamera tag is what Camera.main looks for.
            cam.tag = "MainCamera";
            Make.Add<Camera>(cam, c => c.fieldOfView = 60);
            // The rig's height of 0.35 matches the ball's, and it starts four units behind it
            // along x.
            var rig = Root("CameraRig", new Vector3(-4, 0.35f, 0));
            var vcams = Root("CM");
            var vcam1 = Make.Add<CinemachineVirtualCamera>(Make.Child(vcams, "CM vcam1"));
            var vcam2 = Make.Add<CinemachineVirtualCamera>(Make.Child(vcams, "CM vcam2"));
            // Only vcam1 starts live; both cameras are passed on to CameraMgrComp.
            vcam2.gameObject.SetActive(false);
            // Player returns the ball's EncoreSub_Move, so the rig can be linked to it through
            // FollowMove.
            var move = Player(Root("Player"), rig.transform, vcam1);
            Make.Add<FollowMove>(rig, f => f.encoreMove = move);
            // The brain puts the camera behind and above the rig.
            Make.Add<FollowOthers>(cam, f => { f.follow = rig.transform; f.offseet = new Vector3(-6, 7, 0); f.eType = FollowOthers.EType.lateupdate; f.always = true; });
            // A yaw of 90 looks along +x, the axis on which the pieces extend, and a pitch of 35
            // tilts the view down onto the ball from the offset (-6, 7, 0).
            cam.transform.rotation = Quaternion.Euler(35, 90, 0);
            Managers(Root("Managers"), vcam1, vcam2);
            SkinPreview(Root("SkinPreview", new Vector3(0, 0, 20)));
            UI(Root("UI"));
            // SceneParts.Attach receives every root while all of them are still inactive.
            SceneParts.Attach(roots);
            // Activation follows creation order, so Game's root wakes first.
            foreach (var r in roots) r.SetActive(true);
        }

        static void Helpers(GameObject root)
        {
            Make.Add<LevelTestHelper>(Make.Child(root, "LevelTestHelper"), h => { h.maxBig = 2f; h.feverTime = 4.2f; });
            Make.Add<GizmoHelper>(Make.Child(root, "GizmoHelper"));
            Make.Add<ColorSet>(Make.Child(root, "ColorSet"), c =>
            {
                // Only the sky and building materials are in hueMat.
                c.hueMat = new List<Material> { Art.SkyBox, Art.Building };
                c.player = Art.Player; c.playerBlocked = Art.PlayerBlocked; c.canEat = Art.CanEat; c.enemy = Art.Enemy;
                c.ground = Art.Ground; c.end = Art.End; c.start = Art.Start; c.gold = Art.Gold; c.gold2 = Art.Gold2;
                c.skyBox = Art.SkyBox; c.building = Art.Building;
                // Two palettes for the levels, the last one for fever.
                c.objectColors = new List<ObjectColorPair>
                {
                    Palette(new Color(0.2f, 0.6f, 1f), new Color(1f, 0.85f, 0.2f), new Color(1f, 0.25f, 0.3f), new Color(0.35f, 0.35f, 0.45f)),
                    Palette(new Color(1f, 0.5f, 0.2f), new Color(0.3f, 0.9f, 0.5f), new Color(0.6f, 0.2f, 0.8f), new Color(0.4f, 0.3f, 0.3f)),
                    Palette(new Color(1f, 0.8f, 0.1f), new Color(1f, 0.9f, 0.4f), new Color(1f, 0.6f, 0.1f), new Color(0.5f, 0.4f, 0.2f)),
                };
            });
            // One material per block type: C吃, B变色 and T推.
            var mats = new List<(EBlockType, Material)> { (EBlockType.C吃, Art.CanEat), (EBlockType.B变色, Art.Enemy), (EBlockType.T推, Art.Player) };
            // KVPair is a non-public type nested in MatSet, so the List<KVPair> is built with
            // MakeGenericType and filled through IList. If the nested type is renamed,
            // GetNestedType returns null and the next line throws.
            var kv = typeof(MatSet).GetNestedType("KVPair", System.Reflection.BindingFlags.NonPublic);
            var list = (System.Collections.IList)System.Activator.CreateInstance(typeof(List<>).MakeGenericType(kv));
            foreach (var (type, mat) in mats)
            {
                var pair = System.Activator.CreateInstance(kv);
                // GetField without flags finds only public instance fields, so blockType and
                // material must be public on KVPair.
                kv.GetField("blockType").SetValue(pair, type);
                kv.GetField("material").SetValue(pair, mat);
                list.Add(pair);
            }
            // The list is written into MatSet's private "list" field, whose type must accept a
            // List<KVPair>.
            Make.Field(Make.Add<MatSet>(Make.Child(root, "MatSet")), "list", list);
        }

        /// <summary>
        /// The env colours are derived from ground. With ground (0.35, 0.35, 0.45), dark is (0.175,
        /// 0.175, 0.225) and building is (0.28, 0.28, 0.36). Color times float also scales alpha,
        /// so dark has an alpha of 0.5 and darkEdge an alpha of 0.3.
        /// </summary>
        static ObjectColorPair Palette(Color player, Color canEat, Color enemy, Color ground) => new ObjectColorPair
        {
            playerColor = player, canEatColor = canEat, enemyColor = enemy, groundColor = ground,
            envColor = new EnvColorPair { dark = ground * 0.5f, darkEdge = ground * 0.3f, light = Color.white, lightEdge = canEat, building = ground * 0.8f },
        };

        /// <summary>
        /// The ball (tag Player) with EncoreMain and its subs; its skin and carried blocks follow it as siblings,
        /// the runner is placed by EncoreSub_ManMove.
        /// </summary>
        static EncoreSub_Move Player(GameObject root, Transform rig, CinemachineVirtualCamera vcam)
        {
            // The ball sits 0.35 up under the Player root, at the same height as the camera rig.
            var ball = Make.Child(root, "Ball", new Vector3(0, 0.35f, 0));
            ball.tag = "Player";
            // A kinematic body is moved by code, not by forces.
            var rb = Make.Add<Rigidbody>(ball, b => b.isKinematic = true);
            var col = Make.Add<SphereCollider>(ball, c => c.radius = 0.5f);
            // The trigger at radius 0.6 is slightly larger than the solid sphere at 0.5, so it
            // reports an overlap before the solid contact happens.
            var trigger = Make.Add<SphereCollider>(ball, c => { c.radius = 0.6f; c.isTrigger = true; c.sharedMaterial = new PhysicMaterial("Ball"); });
            // Followers are siblings of the ball, not children, so they do not inherit its
            // transform. They start at the ball's local position and are kept on it by
            // FollowOthers in LateUpdate.
            GameObject Follower(string name)
            {
                var go = Make.Child(root, name, ball.transform.localPosition);
                Make.Add<FollowOthers>(go, f => { f.follow = ball.transform; f.eType = FollowOthers.EType.lateupdate; f.always = true; });
                return go;
            }
            var skin = Follower("SkinMesh");
            Make.Mesh(skin, Art.Player);
            var comp = Follower("CompGroup");
            var man = Make.Child(root, "Man");
            // The runner uses RunnerSkin, so the overrides set through EncoreSkinMgrComp reach it.
            Make.Animator(Make.Child(man, "Model"), Art.RunnerSkin);
            Make.Add<EncoreMain>(ball, m =>
            {
                m.isRecordEncore = false; m.rb = rb; m.sphereCol = col; m.sphereTrigger = trigger;
                m.skinMesh = skin.transform; m.compGroup = comp.transform; m.player = man.transform;
                m.encoreSettings = new EncoreSettings();
            });
            // bp is the camera rig that FollowMove links back to this component.
            var move = Make.Add<EncoreSub_Move>(ball, m => m.bp = rig);
            Make.Add<EncoreSub_Composite>(ball);
            Make.Add<EncoreSub_Expansion>(ball, e => e.cmv = vcam);
            Make.Add<EncoreSub_Fever>(ball);
            Make.Add<EncoreSub_ManMove>(ball);
            Make.Add<EncoreSub_Throw>(ball);
            Make.Add<EncoreSub_Wudi>(ball);
            // Both EatScore pools use the one prefab component and parent their instances under
            // PoolParent.
            var eat = Assets.EatScore.GetComponent<UI_EatScoreWorld>();
            var pool = roots.First(r => r.name == "PoolParent");
            Make.Add<EncoreSub_EatScore>(ball, e =>
            {
                e.pool = new EncoreSub_EatScore.Pool { prefab = eat, parent = pool.transform };
                e.poolGold = new EncoreSub_EatScore.Pool { prefab = eat, parent = pool.transform };
            });
            Make.Add<EncoreSub_CollectorFeedBack>(ball);
            Make.Add<EncroreSub_RecordPosition>(ball);
            // poolCubePrefab is private, so it is set by reflection, and it takes the GameObject,
            // not a component.
            Make.Add<EncoreSub_Explosion>(ball, e => Make.Field(e, "poolCubePrefab", Assets.PoolCube));
            return move;
        }

        /// <summary>Managers with inspector data; AddMgr in Game.Start returns these.</summary>
        static void Managers(GameObject root, CinemachineVirtualCamera cam1, CinemachineVirtualCamera cam2)
        {
            Make.Add<LevelFragMgrComp>(root);
            Make.Add<BlockMainMgr>(root);
            Make.Add<CameraMgrComp>(Make.Child(root, "Cameras"), c => { c.cam1 = cam1; c.cam2 = cam2; });
            // The GetOne result is cast to SkinData. Its counts fix the number of dance clips and
            // the size of each unlock array.
            var counts = (SkinData)Resources.Load<SkinData_ConfigSO>("_Configs/SkinData").GetOne();
            // boArr gets one false entry per item, and the coin values are the same for dances,
            // skins and ends.
            UnLock Unlock(string key, int count) => new UnLock { playerPrefsKey = key, boArr = new bool[count], baseCoin = 2, incCoin = 2, maxCoin = 10 };
            Make.Add<EncoreSkinMgrComp>(Make.Child(root, "Skins"), s =>
            {
                s.ov = Art.RunnerSkin;
                // dance1 to danceN last 2 seconds each, as long as the Runner's p_win clip.
                s.danceList = Enumerable.Range(1, counts.danceCount).Select(i => Art.Clip("dance" + i, 2f)).ToArray();
                // The sprites dance1 to danceN line up index for index with the clips above.
                s.danceImgArr = Art.Sprites("dance", counts.danceCount).ToList();
                s.dance = Unlock("dance", counts.danceCount);
                s.skin = Unlock("skin", counts.skinCount);
                s.end = Unlock("end", counts.endCount);
                s.unlocked = Art.Sprite("slot_unlocked"); s.selected = Art.Sprite("slot_selected"); s.locked = Art.Sprite("slot_locked");
                s.unlockedOuter = Art.Sprite("slot_unlockedOuter"); s.lockedOuter = Art.Sprite("slot_lockedOuter");
            });
        }

        /// <summary>The runner shown in the skin shop.</summary>
        static void SkinPreview(GameObject root)
        {
            var model = Make.Child(root, "Model");
            var anim = Make.Animator(model, Art.RunnerSkin);
            // The preview renderer starts disabled.
            var render = Make.Add<SkinnedMeshRenderer>(model, r => { r.sharedMaterial = Art.Player; r.enabled = false; });
            Make.Add<PlayerSkin>(root, p => { p.anim = anim; p.render = render; });
        }

        /// <summary>UI with its layers (UIMgr.layersList is indexed by EWindowLayer; the hidden layer is inactive).</summary>
        static void UI(GameObject ui)
        {
            Make.Add<Canvas>(ui);
            // The list order Hiden, Still, Dynamic, Pop must match the EWindowLayer values,
            // because Panel and UIMgr index layers by the enum.
            var layers = new[] { "Hiden", "Still", "Dynamic", "Pop" }.Select(n => Make.Child(ui, n, true)).ToList();
            layers[0].SetActive(false);
            // Only the Pop layer gets its own Canvas, with sorting order 10.
            Make.Add<Canvas>(layers[3], c => c.sortingOrder = 10);
            Make.Add<UIMgr>(ui, m => m.layersList = layers);

            GameObject Panel(EWindowLayer layer, string name, bool hidden)
            {
                // The layer's enum value is the index into layers. A panel's default and current
                // layer are the same, and uiType is set to the panel's name.
                var go = Make.Child(layers[(int)layer], name, true);
                var main = Make.Add<UIMain>(go, m => { m.defaultLayer = m.currentLayer = layer; m.awakeHideen = hidden; });
                Make.Field(main, "uiType", name);
                return go;
            }

            var fps = Panel(EWindowLayer.Still, "UI_Fps", false);
            Make.Add<UISub_Fps>(fps, s => s.text = Make.Text(fps, "Fps"));

            var stats = Panel(EWindowLayer.Still, "UI_Stats", false);
            Make.Add<UISub_EncoreStats>(stats, s => s.volumeText = Make.Text(stats, "Volume"));

            // The input area covers the screen; the main-menu panel finds it under the same layer.
            var input = Panel(EWindowLayer.Dynamic, "UI_Input", false);
            // The input image is fully transparent but still a graphic covering its object, so it
            // can take pointer input without being seen.
            Make.Add<UISub_Input>(input, s => s.img = Make.Add<Image>(input, i => { i.sprite = Art.Sprite("input"); i.color = Color.clear; }));

            var process = Panel(EWindowLayer.Dynamic, "UI_Process", false);
            Make.Add<UISub_ProcessPanel>(process, p =>
            {
                p.anim = Make.Animator(process, Art.ProcessPanel());
                p.title_Text = Make.Text(process, "Title");
                p.title_msg = Make.Text(process, "TitleMsg");
                p.mid_Text = Make.Text(process, "Mid");
                p.slideImg = Make.Image(process, "SlideImg");
                p.slideText = Make.Text(p.slideImg.gameObject, "SlideText");
                p.slideAnim = Make.Animator(p.slideImg.gameObject);
                p.settingsBtn = Make.Button(process, "Settings");
                p.skinBtn = Make.Button(process, "Skins");
                p.audioBtn = Make.Button(Make.Child(process, "AudioGroup", true), "Audio");
                p.shakeBtn = Make.Button(Make.Child(process, "ShakeGroup", true), "Shake");
                p.restoreBtn = Make.Button(process, "Restore");
                p.removeAdsBtn = Make.Button(process, "RemoveAds");
                Make.Add<IAPButton>(p.removeAdsBtn.gameObject, b => b.productId = "remove_ads");
                p.reviveBtn = Make.Button(process, "Revive");
                Make.Animator(p.reviveBtn.gameObject);
                p.reviveText = Make.Text(p.reviveBtn.gameObject, "ReviveText");
                p.audioOn = Art.Sprite("audioOn"); p.audioOff = Art.Sprite("audioOff");
                p.shakeOn = Art.Sprite("shakeOn"); p.shakeOff = Art.Sprite("shakeOff");
            });

            // The gaming, score and fever panels are made with awakeHideen set to true.
            var gaming = Panel(EWindowLayer.Dynamic, "UI_Gaming", true);
            Make.Add<UISub_Gaming>(gaming, g =>
            {
                g.anim = Make.Animator(gaming);
                g.s = Make.Slider(gaming, "Exp");
                g.bottom_numL = Make.Text(gaming, "NeedL"); g.bottom_numR = Make.Text(gaming, "NeedR");
                g.top_numL = Make.Text(gaming, "LevelL"); g.top_numR = Make.Text(gaming, "LevelR");
                g.lvlL = Make.Text(gaming, "TierL"); g.lvlR = Make.Text(gaming, "TierR");
                // The distance fill starts empty, while the fever timer below starts full.
                g.distanceSlider = Make.Filled(gaming, "Distance", 0);
                g.iconImgL = Make.Image(gaming, "IconL"); g.iconImgR = Make.Image(gaming, "IconR");
            });

            var score = Panel(EWindowLayer.Dynamic, "UI_Score", true);
            Make.Add<UISub_InGameScorePanel>(score, s => { s.slider1 = Make.Slider(score, "Score"); s.slider2 = Make.Slider(score, "Bonus"); });

            var fever = Panel(EWindowLayer.Dynamic, "UI_Fever", true);
            Make.Add<UISub_Fever>(fever, f =>
            {
                var group = Make.Child(fever, "Pickups", true);
                f.imgGroup = (RectTransform)group.transform;
                // There are three pickup images, one per fever pickup that a fragment places.
                f.img = Enumerable.Range(1, 3).Select(i => Make.Image(group, "Pickup" + i)).ToArray();
                f.imgSprite = new[] { Art.Sprite("fever_on"), Art.Sprite("fever_off") };
                var bar = Make.Child(fever, "Timer", true);
                f.sliderGroup = (RectTransform)bar.transform;
                f.slider = Make.Filled(bar, "Fill", 1);
            });

            var feverFx = Panel(EWindowLayer.Pop, "UI_FeverFx", true);
            Make.Add<UISub_FeverFx>(feverFx);
            Make.Image(feverFx, "Glow");

            // Last, so it covers the others while the game loads.
            var loading = Panel(EWindowLayer.Pop, "UI_Loading", false);
            Make.Add<UISub_LoadingScreen>(loading, l =>
            {
                // group is private, so the CanvasGroup on the loading panel is written by
                // reflection.
                Make.Field(l, "group", Make.Add<CanvasGroup>(loading));
                l.loadingText = Make.Text(loading, "Loading");
                l.img = Make.Image(loading, "Emoji");
                var row = Make.Child(loading, "Emojis", true);
                l.g = row.transform;
                l.imgArr = Enumerable.Range(1, 3).Select(i => Make.Image(row, "Emoji" + i)).ToArray();
                var strip = Make.Child(loading, "Strip", true);
                l.imgs = Enumerable.Range(1, 5).Select(i => Make.Image(strip, "Strip" + i)).ToList();
                // Eight emoji sprites, emoji1 to emoji8, are available to the loading screen.
                l.emojisAll = Art.Sprites("emoji", 8);
            });
        }
    }
}
