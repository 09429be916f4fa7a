/*
 * Checks the example game's scene components in two ways: by starting Example.Program and feeding
 * it text commands such as "frames n", "click path" and "pause", or by building bare GameObjects
 * and stepping EngineLoop by hand. Every test except the first hands a static body to
 * FreshWorld.Run by name. The first drives whole program runs through ExampleRunner and reads
 * their printed screens. Components whose fields must be set before they wake are added to an
 * inactive object that is activated afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using ETModel;
using ETModel.Encore;
using ETModel.Encore.Evt;
using ETModel.Rensato;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Rendering;
using UnityEngine.Rendering.LWRP;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;
using Program = Example.Program;

namespace Encore.Tests
{
    public class SceneComponentTests
    {
        /// <summary>
        /// Runs a named static body of this class through FreshWorld.Run.
        /// </summary>
        static void Fresh(string body) => FreshWorld.Run(typeof(SceneComponentTests), body);
        /// <summary>
        /// Swaps console output for a StringWriter that nothing reads, so the program's logging
        /// stays out of the test output.
        /// </summary>
        static void Quiet() => Console.SetOut(new StringWriter());
        static void Play(params string[] lines)
        {
            Quiet();
            Program.Start();
            foreach (var l in lines) Program.Run(l);
        }
        static void Frames(int n) => Program.Run("frames " + n);
        /// <summary>
        /// The current render pipeline asset, cast to the Lightweight type whose renderScale and
        /// shadowDistance the frame-rate tests read. The cast throws if another pipeline is set.
        /// </summary>
        static LightweightRenderPipelineAsset Lwrp => (LightweightRenderPipelineAsset)GraphicsSettings.renderPipelineAsset;
        /// <summary>
        /// Makes a RectTransform object under the object found at the parent path; SetParent with
        /// false keeps its local values rather than its world position.
        /// </summary>
        static GameObject Ui(string name, string parent)
        {
            var go = new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(GameObject.Find(parent).transform, false);
            return go;
        }
        /// <summary>
        /// Sets a private instance field by reflection. A wrong name makes GetField return null,
        /// and the call then throws NullReferenceException.
        /// </summary>
        static void SetField(object o, string name, object v) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, v);
        /// <summary>
        /// Vectors match when they are within 0.01 of each other; Vector2 arguments convert to
        /// Vector3 with z 0.
        /// </summary>
        static void Near(Vector3 want, Vector3 got) => Assert.True((want - got).magnitude < 0.01f, $"{want} != {got}");
        /// <summary>
        /// Colours match when the summed absolute differences of the four channels stay under 0.01.
        /// </summary>
        static void Near(Color want, Color got) => Assert.True(Mathf.Abs(want.r - got.r) + Mathf.Abs(want.g - got.g) + Mathf.Abs(want.b - got.b) + Mathf.Abs(want.a - got.a) < 0.01f, $"{want} != {got}");

        // ---- 1 Frame-rate meter and quality ----

        [Fact]
        public void FrameRateMeterShowsSavesItsAverageAndTunesTheRenderQuality()
        {
            // One data folder serves both runs, so the second starts with what the first saved at
            // its pause.
            var data = ExampleRunner.NewDataFolder();
            var first = ExampleRunner.Run(data, "frames 120", "screen", "frames 300", "screen", "frames 1600", "pause", "quit");
            // Splitting on the screen header makes screens[1] the dump taken after 120 frames and
            // screens[2] the one taken after 420.
            var screens = first.Split("== screen at frame");
            // No stored rate yet (45) at start; the meter's first average (60) raises the quality.
            Assert.Contains("renderScale 0.84 shadowDistance 40.00", screens[1]);
            // By the second dump the meter shows 60, and the quality has been raised to
            // renderScale 1.00 and shadowDistance 18.00.
            Assert.Contains("Text UI/Still/UI_Fps/Fps \" 60\\n l-1\"", screens[2]);
            Assert.Contains("renderScale 1.00 shadowDistance 18.00", screens[2]);
            // The next start tunes from the average saved at the pause.
            var second = ExampleRunner.Run(data, "frames 30", "screen", "quit");
            Directory.Delete(data, true);
            // The second run does not start from the default 45; after 30 frames it already has
            // the settings that came from the saved average.
            Assert.DoesNotContain("change lwrp ： 45", second);
            Assert.Contains("renderScale 1.00 shadowDistance 18.00", second);
        }

        [Fact] public void FpsMeterRunsHiddenWithoutLogsAndLwrpSetFollowsTheRateTable() => Fresh(nameof(RateBody));
        static void RateBody()
        {
            // Logging is off for the whole body. The meter still updates its text even though its
            // object is inactive.
            Log.useLog = false;
            Play("frames 420");
            var fps = UISub_Fps.instance;
            Assert.False(fps.gameObject.activeSelf);
            Assert.Equal(" 60\n l-1", fps.text.text);
            // Too few samples: no average, nothing saved at a pause.
            int samples = fps.fpsList.Count;
            // Over 420 frames there is still no average (-1), and lastFps over all the samples
            // gives 40. The pause then saves no Fps key and leaves the sample list as it was.
            Assert.Equal((-1, 40), (fps.averageFpsSinceStart, fps.lastFps(samples)));
            Program.Run("pause");
            Assert.Equal((false, samples), (PlayerPrefs.HasKey("Fps"), fps.fpsList.Count));
            // Middle rates keep the shadow distance, low rates turn shadows off.
            Game.delegateMgr.Fire((fps, 50));
            Assert.Equal((0.92f, 18f), (Lwrp.renderScale, Lwrp.shadowDistance));
            Game.delegateMgr.Fire((fps, 30));
            Assert.Equal((0.62f, 0f), (Lwrp.renderScale, Lwrp.shadowDistance));
            // Focus reapplies the stored rate; a negative one counts as 45.
            PlayerPrefs.SetInt("Fps", -3);
            Application.SetFocus(true);
            Assert.Equal((0.84f, 0f), (Lwrp.renderScale, Lwrp.shadowDistance));
        }

        // ---- 2 Level test helper ----

        [Fact] public void LevelTestHelperClearsItsFlagsAtStartAndObsModeReadsItsValues() => Fresh(nameof(HelperBody));
        static void HelperBody()
        {
            // The click on SlideImg starts the run before the helper is added.
            Play("frames 300", "click UI/Dynamic/UI_Process/SlideImg", "frames 30");
            // A helper waking with the test flags set and values below its minimums.
            var go = new GameObject("LevelTestHelper");
            // The object is inactive while the component is added, so the fields below are set
            // before it wakes on activation.
            go.SetActive(false);
            var h = go.AddComponent<LevelTestHelper>();
            h.isObs = h.isLevelTesting = true; h.maxBig = 0.5f; h.feverTime = 1f;
            go.SetActive(true);
            Assert.Same(h, LevelTestHelper.instance);
            // On waking, the helper raised maxBig to 1.2 and feverTime to 2, cleared both test
            // flags and turned logging off.
            Assert.Equal((1.2f, 2f, false, false, false), (h.maxBig, h.feverTime, h.isObs, h.isLevelTesting, Log.useLog));
            // In obs mode the growth is capped by maxBig and a fever lasts feverTime.
            h.isObs = true; h.maxBig = 1.5f; h.feverTime = 3f;
            var sg = Game.SingletonMgrComp;
            // A huge experience value would grow the level far past maxBig; in obs mode the
            // expansion stops at maxBig, 1.5.
            sg.currentLevelDt.exp = 100000;
            sg.LevelDt_AddExp(Object.FindObjectOfType<BlockMain>());
            Assert.Equal(1.5f, sg.currentLevelDt.expansion);
            EncoreMain.instance.TryGetSub<EncoreSub_Fever>(out var fever);
            // Three collected fever items start a fever, which in obs mode lasts feverTime, 3.
            for (int i = 0; i < 3; i++) fever.OnCollectFever();
            Assert.Equal((true, 3f), (fever.isOnFever, fever.duration));
        }

        // ---- 3 Colour themes ----

        [Fact] public void ColorSetDressesTheCourseInTheLevelsPalette() => Fresh(nameof(PaletteBody));
        static void PaletteBody()
        {
            Play("frames 300");
            var cs = ColorSet.instance;
            // The level's palette comes from a Random seeded with 1 and drawn from 0 to Count - 2,
            // because Next's upper bound is exclusive and the last palette is the fever one. Seed
            // 1 matches level 1 in ShakeBody's formula, ceil(1 / 3).
            int pick = new System.Random(1).Next(0, cs.objectColors.Count - 1);
            var p = cs.objectColors[pick];
            Assert.Equal(pick, cs.objectColorIndex);
            Near(p.canEatColor, cs.canEat.GetColor("_BaseColor"));
            // The blocks wear the shared materials MatSet hands out by type, so the palette reaches them.
            var blocks = Object.FindObjectsOfType<BlockMain>();
            Assert.NotEmpty(blocks);
            // Blocks of type C吃 must hold the canEat material itself, and every other block the
            // enemy material, by reference.
            Assert.All(blocks, b => Assert.Same(b.blockType == EBlockType.C吃 ? cs.canEat : cs.enemy, b.meshRenderer.sharedMaterial));
            // Fever wears the last palette and gives the level's back when it ends.
            EncoreMain.instance.TryGetSub<EncoreSub_Fever>(out var fever);
            // After Fever(1f), the last palette is in use 30 frames later, and 90 frames after
            // that the level's index and canEat colour are back.
            fever.Fever(1f);
            Frames(30);
            Assert.Equal(cs.objectColors.Count - 1, cs.objectColorIndex);
            Frames(90);
            Assert.Equal(pick, cs.objectColorIndex);
            Near(p.canEatColor, cs.canEat.GetColor("_BaseColor"));
        }

        [Fact] public void PaletteChangesOnAShakeByLevelAndStaysAfterALoss() => Fresh(nameof(ShakeBody));
        static void ShakeBody()
        {
            Play("frames 300");
            var cs = ColorSet.instance;
            // Levels share a seed in threes: ceil(level / 3) gives seed 2 for levels 4, 5 and 6.
            int Pick(int level) => new System.Random(Mathf.CeilToInt(level / 3f)).Next(0, cs.objectColors.Count - 1);
            // The first level from 4 upward whose pick differs from the current palette, so the
            // shake visibly changes it.
            int before = cs.objectColorIndex, level = Enumerable.Range(4, 60).First(l => Pick(l) != before);
            var player = Game.SingletonMgrComp.m_playerDt;
            player.currentLevel = level;
            AllDelegate.OnShakePhone();
            // 61 frames after the shake, the index matches that level's pick. A lost game
            // restarted at level 1 still keeps it 200 frames later.
            Frames(61);
            Assert.Equal(Pick(level), cs.objectColorIndex);
            Near(cs.objectColors[Pick(level)].canEatColor, cs.canEat.GetColor("_BaseColor"));
            player.currentLevel = 1;
            Game.delegateMgr.Fire(new AllDelegate.GameStartNew { lastIsWin = false, currentLevel = 1 });
            Frames(200);
            Assert.Equal(Pick(level), cs.objectColorIndex);
        }

        [Fact] public void HueReachesEveryHueMaterialAndNoUiModeKeepsTheOnlyLevelPalette() => Fresh(nameof(HueBody));
        static void HueBody()
        {
            Play("frames 300");
            var cs = ColorSet.instance;
            // SetHue writes the value to _Hue on every material in hueMat.
            cs.SetHue(120);
            Assert.All(cs.hueMat, m => Assert.Equal(120f, m.GetFloat("_Hue")));
            // One level palette and the fever one: a shake in no-UI mode keeps the level palette.
            cs.objectColors.RemoveAt(1);
            LevelTestHelper.instance.isNoUIMode = true;
            AllDelegate.OnShakePhone();
            Assert.Equal(0, cs.objectColorIndex);
        }

        [Fact] public void ChangeColorFlipsABlockAroundTheBallsTier() => Fresh(nameof(FlipBody));
        static void FlipBody()
        {
            Play("frames 300");
            var cs = ColorSet.instance;
            var block = Object.FindObjectsOfType<BlockMain>().First(b => b.blockType == EBlockType.C吃);
            block.TryGetSub<BlockSub_ChangeColor>(out var cc);
            int tier = Game.SingletonMgrComp.currentLevelDt.compTier;
            // A tier one above the ball's compTier turns the block into B变色 with the enemy
            // material. An equal tier turns it back into C吃 with canEat.
            block.tier = tier + 1;
            cc.ChangeColor();
            Assert.Equal((EBlockType.B变色, cs.enemy), (block.blockType, block.meshRenderer.sharedMaterial));
            block.tier = tier;
            cc.ChangeColor();
            Assert.Equal((EBlockType.C吃, cs.canEat), (block.blockType, block.meshRenderer.sharedMaterial));
            // MatSet has no material for EBlockType.None: TryGetMat returns false with a null out
            // value.
            Assert.False(MatSet.instance.TryGetMat(EBlockType.None, out var none));
            Assert.Null(none);
        }

        // ---- 4 Scene components ----

        [Fact] public void SceneComponentsWorkWhereTheExampleSceneCarriesThem() => Fresh(nameof(SceneBody));
        static void SceneBody()
        {
            Screen.safeArea = new Rect(0, 60, 1080, 1780); // a 60 px home bar, an 80 px notch
            Play("frames 300");
            var cam = Camera.main;
            Assert.Equal((50f, 1600f, 200f, 200f), (cam.layerCullDistances[0], cam.layerCullDistances[8], cam.layerCullDistances[14], cam.layerCullDistances[21]));
            var rig = GameObject.Find("CameraRig").transform;
            // The sun turned to the level's angle, pitched 110..125 degrees.
            Assert.InRange((GameObject.Find("Directional Light").transform.rotation * Vector3.forward).y, -0.94f, -0.81f);
            var layer = (RectTransform)GameObject.Find("UI/Dynamic").transform;
            // Unbalanced, the layer shrinks by both insets, 60 + 80 = 140, and shifts by half
            // their difference, (60 - 80) / 2 = -10.
            Near(new Vector2(0, -140), layer.sizeDelta);
            Near(new Vector3(0, -10, 0), layer.anchoredPosition3D);
            // Balanced, the larger inset of each pair goes on both sides (80 + 80).
            var safe = layer.GetComponent<SafeAreaScaler>();
            safe.isBalanced = true;
            safe.SetLayoutHorizontal();
            // Balanced, it shrinks by 2 × 80 = 160 and no longer shifts.
            Near(new Vector2(0, -160), layer.sizeDelta);
            Near(Vector3.zero, layer.anchoredPosition3D);
            // Six copies of the building row, 28 wide, 4 apart; the row drifts at 0.6 of the camera.
            var row = GameObject.Find("Buildings").transform;
            Assert.Equal(9, row.childCount);
            Assert.Null(row.GetChild(0).GetComponent<Collider>());
            // Each copy steps 28 + 4 = 32, so the last child sits at 32 × 6 = 192.
            Assert.Equal(32f * 6, row.GetChild(8).localPosition.x, 3);
            Assert.Equal(cam.transform.position.x * 0.6f, row.position.x, 3);
            // The camera at x 194 (0.4 of it is 77.6) puts the row's start two tiles on.
            rig.position = new Vector3(200, rig.position.y, rig.position.z);
            Frames(5);
            Assert.Equal(64f + cam.transform.position.x * 0.6f, row.position.x, 2);
            // The volume readout shows while the ball runs.
            var volume = Object.FindObjectOfType<UISub_EncoreStats>().volumeText.gameObject;
            // Before the run the volume text is hidden. Clicking SlideImg starts the run, and 30
            // frames later the text shows.
            Assert.False(volume.activeSelf);
            Program.Run("click UI/Dynamic/UI_Process/SlideImg");
            Frames(30);
            Assert.True(volume.activeSelf);
        }

        [Fact] public void ParallaxCopiesLineUpBesideALayerAwayFromTheOrigin() => Fresh(nameof(ParallaxBody));
        static void ParallaxBody()
        {
            Quiet();
            var layer = new GameObject("Layer");
            // The layer sits away from the origin to show that the copies are placed in its local
            // space. Each copy is one step of 2 further along x, at the offset's y of 2: (2, 2, 0)
            // and (4, 2, 0).
            layer.transform.position = new Vector3(10, 5, 30);
            new GameObject("Tile").AddComponent<BoxCollider>().transform.SetParent(layer.transform, false);
            var p = layer.AddComponent<Parallax3D>();
            p.count = 2; p.offset = new Vector3(1, 2, 0);
            // One frame is enough for the copies to be made and placed.
            EngineLoop.Frame();
            Near(new Vector3(2, 2, 0), layer.transform.GetChild(1).localPosition);
            Near(new Vector3(4, 2, 0), layer.transform.GetChild(2).localPosition);
        }

        [Fact] public void CameraRigFiresItsEventWithoutTheSingletonManager() => Fresh(nameof(RigBody));
        static void RigBody()
        {
            Quiet();
            int fired = 0;
            _ = Game.Instance;
            Game.delegateMgr.Sub<FollowMove>(new Target(), f => fired++);
            new GameObject("Rig").AddComponent<FollowMove>().encoreMove = new GameObject("Ball").AddComponent<EncoreSub_Move>();
            EngineLoop.Frame();
            // A scene without the game's singleton manager.
            Game.SingletonMgrComp = null;
            int before = fired;
            EngineLoop.Frames(30);
            Assert.True(fired > before);
        }

        [Fact] public void ARemovedSoundIsNoLongerFound() => Fresh(nameof(SoundBody));
        static void SoundBody()
        {
            Play("frames 300");
            var audio = Game.GetMgr<EncoreAudioMgrComp>();
            // Both lookups must fail one frame after RemoveAudioSource. When TryGetAudioSource is
            // false, || still evaluates TryPlay, and the assertion needs both to be false.
            audio.RemoveAudioSource("fx_win");
            Frames(1);
            Assert.False(audio.TryGetAudioSource("fx_win", out _) || audio.TryPlay("fx_win"));
        }

        [Fact] public void FollowersCopyTheirTargetDestorySelfWaitsItsDelayAndTheSliderBlends() => Fresh(nameof(FollowBody));
        static void FollowBody()
        {
            Quiet();
            var target = new GameObject("Target").transform;
            target.position = new Vector3(4, 2, -3);
            target.localScale = Vector3.one * 2;
            var f = new GameObject("Follower").AddComponent<FollowOthers>();
            f.follow = target; f.eType = FollowOthers.EType.update; f.offseet = Vector3.up;
            // With always off, the first frame leaves the follower at the origin. With always on
            // and followY off, it lands at (4, 1, -3): x and z come from the target and y is 1.
            EngineLoop.Frame();
            Near(Vector3.zero, f.transform.position);
            f.always = true; f.followY = false;
            EngineLoop.Frame();
            Near(new Vector3(4, 1, -3), f.transform.position);
            // With folllowByZero and XRatio 0.5, x becomes 2, half of the target's 4, and z
            // becomes 0.
            f.folllowByZero = true; f.XRatio = 0.5f;
            EngineLoop.Frame();
            Near(new Vector3(2, 1, 0), f.transform.position);
            var s = new GameObject("Scaled").AddComponent<FollowScale>();
            s.target = target; s.Modifier = new Vector3(0.5f, 1, 2);
            // FollowScale multiplies the target's scale of 2 by the Modifier on each axis: (2 ×
            // 0.5, 2 × 1, 2 × 2) = (1, 2, 4).
            EngineLoop.Frame();
            Near(new Vector3(1, 2, 4), s.transform.localScale);

            // DestorySelf: no delay goes at once, else after the delay.
            GameObject Fx(float delay)
            {
                var go = new GameObject("Fx");
                // The object is inactive while delayed is set, so DestorySelf sees the value when
                // it wakes.
                go.SetActive(false);
                go.AddComponent<DestorySelf>().delayed = delay;
                go.SetActive(true);
                return go;
            }
            GameObject now = Fx(0), later = Fx(0.5f);
            // After 25 frames the zero-delay object is gone and the 0.5 one remains; after 10 more
            // frames it is gone too. The == null checks use Unity's comparison for destroyed
            // objects.
            EngineLoop.Frames(25);
            Assert.True(now == null && later != null);
            EngineLoop.Frames(10);
            Assert.True(later == null);

            // Misc_RadientSlider blends c1 to c2 over the first half, c2 to c3 over the second.
            var bar = new GameObject("Bar", typeof(RectTransform));
            // The bar stays inactive until the Slider's fillRect and the three colours are set.
            bar.SetActive(false);
            var img = new GameObject("Fill", typeof(RectTransform)).AddComponent<Image>();
            img.transform.SetParent(bar.transform);
            bar.AddComponent<Slider>().fillRect = img.rectTransform;
            var r = bar.AddComponent<Misc_RadientSlider>();
            r.c1 = Color.red; r.c2 = Color.green; r.c3 = Color.blue;
            bar.SetActive(true);
            // At 0.25, halfway through the first half, red and green mix to (0.5, 0.5, 0). At
            // 0.75, green and blue mix to (0, 0.5, 0.5).
            r.SliderColor(0.25f);
            Near(new Color(0.5f, 0.5f, 0, 1), img.color);
            r.SliderColor(0.75f);
            Near(new Color(0, 0.5f, 0.5f, 1), img.color);
        }

        [Fact] public void OpenCloseSelfShowsItsObjectOnlyNearTheBall() => Fresh(nameof(OpenCloseBody));
        static void OpenCloseBody()
        {
            Play("frames 300");
            var marker = Object.FindObjectOfType<OpenCloseSelf>();
            var follow = Object.FindObjectOfType<FollowMove>();
            bool At(float x)
            {
                marker.transform.position = new Vector3(x, 0, 0);
                Frames(10);
                // Moves the marker, runs 10 frames and reports whether it is still alive and
                // shown. The bool conversion is false for a destroyed marker.
                return marker && marker.gameObject.activeSelf;
            }
            // By default the marker shows within 60 past follow.maxTran.x and within 20 before
            // follow.minTran.x: +59 and -19 show it, while +61 and -21 hide it.
            Assert.False(At(follow.maxTran.x + 61));
            Assert.True(At(follow.maxTran.x + 59));
            Assert.False(At(follow.minTran.x - 21));
            Assert.True(At(follow.minTran.x - 19));
            // With distance 5, a marker only 6 past maxTran.x is already hidden.
            marker.distance = 5;
            Assert.False(At(follow.maxTran.x + 6));
            // isRemove is private, so it is set by reflection. Leaving the range then destroys the
            // marker instead of hiding it.
            SetField(marker, "isRemove", true);
            At(follow.minTran.x - 21);
            Assert.True(marker == null);
        }

        [Fact] public void TriggerAreaPointerDownTriggerAndTheUecsEventsFireOnTheirRules() => Fresh(nameof(EventsBody));
        static void EventsBody()
        {
            Play();
            var got = new List<string>();
            var sub = new Target();
            // Three handlers share the key "in": one takes the (object, collider) tuple, one a
            // string, and one is an action.
            Game.delegateMgr.Sub<(GameObject, Collider2D)>(sub, e => got.Add("pair " + e.Item1.name), "in");
            Game.delegateMgr.Sub<string>(sub, s => got.Add("name " + s), "in");
            Game.delegateMgr.SubAcion(sub, () => got.Add("action"), "in");
            var area = new GameObject("Area").AddComponent<TriggerArea>();
            area.进入事件 = "in";
            var kid = new GameObject("Kid") { tag = "child" };
            // Only the collider on the object tagged child fires. The tuple carries the area's own
            // object, the string is the key itself, and then the action runs. The untagged
            // Stranger and the exit add nothing.
            area.OnTriggerEnter2D(kid.AddComponent<Collider2D>());
            area.OnTriggerEnter2D(new GameObject("Stranger").AddComponent<Collider2D>());
            area.OnTriggerExit2D(kid.GetComponent<Collider2D>());
            Assert.Equal(new[] { "pair Area", "name in", "action" }, got);

            PointerEventData down = null;
            var button = Ui("Press", "UI/Pop");
            button.AddComponent<PointerDownTrigger>().OnPointerDown = e => down = e;
            // UIInput.Click reports success, and the handler receives the pointer event data.
            Assert.True(UIInput.Click(button) && down != null);

            int fired = 0;
            var far = new Evt_DistanceEvent { isMore = true, distance = 5, evt = new UnityEvent() };
            far.evt.AddListener(() => fired++);
            // With isMore and distance 5, the event fires exactly once over the calls with 5, 6
            // and 7.
            foreach (var d in new[] { 5, 6, 7 }) far.TryTriggerEvent(d);
            Assert.Equal(1, fired);

            GameObject hit = null;
            var touch = new Evt_ColliderEvent { canTriggerCount = 1, tagList = new List<string> { "Player", "child" }, evt = new Evt_UGoEvent() };
            touch.evt.AddListener(g => hit = g);
            var box = kid.AddComponent<BoxCollider>();
            // A disabled trigger ignores the tagged collider, and an untagged collider is ignored,
            // so nothing fires until the child-tagged box arrives with the trigger on.
            touch.disableTrigger = true;
            touch.TryTriggerEvent(box);
            touch.disableTrigger = false;
            touch.TryTriggerEvent(new GameObject("Other").AddComponent<BoxCollider>());
            Assert.Null(hit);
            touch.TryTriggerEvent(box);
            Assert.Same(kid, hit);
            // Its one firing is used up.
            hit = null;
            touch.TryTriggerEvent(box);
            Assert.Null(hit);
        }

        [Fact] public void EmojiSetPlaysTheRatingsEffectBesideTheBall() => Fresh(nameof(EmojiBody));
        static void EmojiBody()
        {
            Play("frames 60");
            // Each effect list holds one ParticleSystem on a new object named after the list.
            ParticleSystem[] Fx(string name) => new[] { new GameObject(name).AddComponent<ParticleSystem>() };
            var set = new GameObject("EmojiSet").AddComponent<EmojiSet>();
            set.animsVeryGood = Fx("great"); set.animsBad = Fx("bad");
            var ball = EncoreMain.instance.rb.position;
            // Rating 2 picks the very-good list and plays a copy beside the ball: 1.5 further
            // along x, at height 0.1, with the same z.
            set.PlayAnimRnd(2, 1.5f);
            var first = set.currentParticle;
            Assert.StartsWith("great", first.name);
            Assert.True(first.isPlaying);
            Near(new Vector3(ball.x + 1.5f, 0.1f, ball.z), first.transform.position);
            // Rating -1 picks the bad list. One frame later the previous effect has been
            // destroyed.
            set.PlayAnimRnd(-1, 0);
            Frames(1);
            Assert.StartsWith("bad", set.currentParticle.name);
            Assert.True(first == null);
        }

        [Fact] public void AnimatedBlocksWaitForTheBallAndTheirEventTargetsAct() => Fresh(nameof(AnimBody));
        static void AnimBody()
        {
            Play("frames 300");
            var follow = Object.FindObjectOfType<FollowMove>();
            var go = new GameObject("Chicken");
            go.SetActive(false);
            // The object starts inactive, 30 beyond follow.maxTran.x, and gets all its parts
            // before it wakes.
            go.transform.position = new Vector3(follow.maxTran.x + 30, 0.5f, 20);
            var rb = go.AddComponent<Rigidbody>();
            var anim = go.AddComponent<Animator>();
            var block = go.AddComponent<BlockMain>();
            block.rb = rb; block.col = go.AddComponent<BoxCollider>(); block.meshRenderer = go.AddComponent<MeshRenderer>();
            var sub = go.AddComponent<BlockSub_Anim>();
            sub.anim = anim; sub.hasTriggerAnim = true; sub.isIdleDefault = false;
            var fn = go.AddComponent<BlockSub_Anim_Function>();
            go.SetActive(true);
            Frames(2);
            // It waits in physics until the ball is within the config's trigger distance (12), then plays.
            Assert.Equal((false, false, 12), (anim.enabled, rb.isKinematic, sub.triggerDistance));
            // Moved to 5 past maxTran.x, inside the trigger distance of 12. Within 10 frames the
            // animator turns on, the body becomes kinematic and the Trigger state plays.
            go.transform.position = new Vector3(follow.maxTran.x + 5, 0.5f, 20);
            Frames(10);
            Assert.Equal((true, true, true), (anim.enabled, rb.isKinematic, anim.GetCurrentAnimatorStateInfo(0).IsName("Trigger")));
            // Animation events: a fevered block keeps its animation, another is set free.
            block.isFevered = true;
            // The _自由三连 animation event leaves a fevered block animating. For any other block it
            // turns the animator off and hands the body back to gravity.
            fn._自由三连(anim);
            Assert.True(anim.enabled && rb.isKinematic);
            block.isFevered = false;
            fn._自由三连(anim);
            Assert.Equal((false, false, true), (anim.enabled, rb.isKinematic, rb.useGravity));
            // onComposited removes the animation components: after one frame both sub and anim
            // compare equal to null.
            block.onComposited();
            Frames(1);
            Assert.True(sub == null && anim == null);

            var ball = EncoreMain.instance.transform;
            var chaser = new GameObject("Chaser");
            chaser.transform.position = ball.position + new Vector3(10, 0, 0);
            // The chaser starts 10 away, closes in over 60 frames and settles 8 from the ball,
            // compared to one decimal place.
            chaser.AddComponent<BlockSub_Anim_FollowPlayer>()._startFollow();
            Frames(60);
            Assert.Equal(8f, (chaser.transform.position - ball.position).magnitude, 1);
        }

        [Fact] public void UiSubsHideForNoUiModeAndAnimateTheirPanel() => Fresh(nameof(UiBody));
        static void UiBody()
        {
            Play("frames 300");
            // The HUD wakes in no-UI mode, and its CanvasGroup, which the test never adds, is at
            // alpha 0. Turning the mode off afterwards does not restore it.
            LevelTestHelper.instance.isNoUIMode = true;
            var hud = Ui("Hud", "UI");
            hud.AddComponent<UISub_NoUIMode>();
            Frames(1);
            LevelTestHelper.instance.isNoUIMode = false;
            Assert.Equal(0f, hud.GetComponent<CanvasGroup>().alpha);

            var panel = Ui("UI_Anim", "UI/Dynamic");
            panel.SetActive(false);
            var main = panel.AddComponent<UIMain>();
            // The private uiType is set by reflection to the name passed to uiMgr.Close below.
            main.defaultLayer = main.currentLayer = EWindowLayer.Dynamic;
            SetField(main, "uiType", "UI_Anim");
            var sub = panel.AddComponent<UISub_Animator>(); // its Animator comes with it
            sub.anim = panel.GetComponent<Animator>();
            // Activated only after everything is wired, the panel plays Showing within 5 frames;
            // closing it switches it to Closing.
            panel.SetActive(true);
            Frames(5);
            Assert.True(sub.anim.GetCurrentAnimatorStateInfo(0).IsName("Showing"));
            Game.uiMgr.Close("UI_Anim");
            Frames(5);
            Assert.True(sub.anim.GetCurrentAnimatorStateInfo(0).IsName("Closing"));
        }

        [Fact] public void ScenePrefabLoadsTheBootstrapOnceAndLaterCopiesLeave() => Fresh(nameof(BootBody));
        static void BootBody()
        {
            Quiet();
            int loads = 0;
            // Counts scene loads to show that the bootstrap scene is loaded only once.
            SceneManager.sceneLoaded += (s, m) => loads++;
            var first = new GameObject("Scene_Prefab").AddComponent<Scene_Prefab>();
            // The first Scene_Prefab loads BootStrap and destroys itself within one frame.
            EngineLoop.Frame();
            Assert.Equal(("BootStrap", 1), (SceneManager.GetActiveScene().name, loads));
            Assert.True(first == null);
            var again = new GameObject("Scene_Prefab").AddComponent<Scene_Prefab>();
            // Later copies destroy themselves without loading again, except the one with autoTran
            // off, which stays.
            var off = new GameObject("Scene_Prefab").AddComponent<Scene_Prefab>();
            off.autoTran = false;
            EngineLoop.Frame();
            Assert.Equal(1, loads);
            Assert.True(again == null && off != null);
        }
    }
}
