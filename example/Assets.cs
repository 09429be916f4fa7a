// The engine's asset database for the example: blank placeholder art and the prefabs that the game loads by key
// (Resources paths, Addressables addresses and labels), each with just the objects and fields the code looks up.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using ETModel;
using ETModel.Encore;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Hierarchy builders. An object is parented before it gets components, so nothing wakes before its root is
    /// made live (scene roots start inactive; prefab roots are assets).
    /// </summary>
    static class Make
    {
        /// <summary>
        /// Builds a bare child, with a RectTransform when ui is true so that UI components can lay
        /// it out. Every other builder goes through here, so each made object is parented under its
        /// parent before any component is added to it.
        /// </summary>
        public static GameObject Child(GameObject parent, string name, bool ui = false)
        {
            var go = ui ? new GameObject(name, typeof(RectTransform)) : new GameObject(name);
            // With worldPositionStays false, the new object's local position, rotation and scale
            // stay at identity under the parent instead of being adjusted to keep its world pose.
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        /// <summary>
        /// The overload for world objects is never a UI object. pos and scale are local, so a scale
        /// of 0.8 gives (0.8, 0.8, 0.8) relative to the parent.
        /// </summary>
        public static GameObject Child(GameObject parent, string name, Vector3 pos, float scale = 1f)
        {
            var go = Child(parent, name);
            go.transform.localPosition = pos;
            go.transform.localScale = Vector3.one * scale;
            return go;
        }

        /// <summary>
        /// set runs only after AddComponent returns. The fields it assigns are in place before the
        /// component wakes only when the hierarchy is inactive or is a prefab root, which is why
        /// builders parent first.
        /// </summary>
        public static T Add<T>(GameObject go, Action<T> set = null) where T : Component
        {
            var c = go.AddComponent<T>();
            set?.Invoke(c);
            return c;
        }

        /// <summary>A private [SerializeField] value, as the inspector stored it.</summary>
        public static void Field(object target, string name, object value)
        {
            // Walks from the runtime type up through its base types. DeclaredOnly makes each step
            // look at one class only, so a private field declared in a base class is still found.
            // The first match, the most derived one, is the field that gets set.
            for (var t = target.GetType(); t != null; t = t.BaseType)
                if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f)
                {
                    // SetValue throws if value cannot be assigned to the field's type, so the
                    // caller must pass the type the field is declared with.
                    f.SetValue(target, value);
                    return;
                }
            // Reached only after every class up to object has been searched, and it names the
            // runtime type rather than the class that was expected to declare the field.
            throw new MissingFieldException(target.GetType().Name, name);
        }

        /// <summary>
        /// The text defaults to empty.
        /// </summary>
        public static Text Text(GameObject parent, string name, string text = "") => Add<Text>(Child(parent, name, true), t => t.text = text);
        /// <summary>
        /// With no sprite given, it uses the cached placeholder named after the object. All images
        /// named, say, "Preview" share one sprite.
        /// </summary>
        public static Image Image(GameObject parent, string name, Sprite sprite = null) => Add<Image>(Child(parent, name, true), i => i.sprite = sprite ?? Art.Sprite(name));
        /// <summary>
        /// fill becomes the starting fillAmount: 0 gives an empty bar and 1 a full one. The image
        /// is then added to ScreenPrinter.Filled.
        /// </summary>
        public static Image Filled(GameObject parent, string name, float fill)
        {
            var img = Image(parent, name);
            img.fillAmount = fill;
            ScreenPrinter.Filled.Add(img);
            return img;
        }
        /// <summary>
        /// The Image comes first, so the button's object already has a graphic, whose placeholder
        /// sprite is named after the button.
        /// </summary>
        public static Button Button(GameObject parent, string name) => Add<Button>(Image(parent, name).gameObject);
        /// <summary>
        /// The Fill image is made before the Slider is added, so the slider's initializer can point
        /// fillRect at it in the same step.
        /// </summary>
        public static Slider Slider(GameObject parent, string name)
        {
            var go = Child(parent, name, true);
            var fill = Image(go, "Fill");
            return Add<Slider>(go, s => s.fillRect = fill.rectTransform);
        }
        public static MeshRenderer Mesh(GameObject go, Material mat) => Add<MeshRenderer>(go, r => r.sharedMaterial = mat);
        /// <summary>
        /// size is in local units, so on a scaled object the box covers the scaled bounds. With
        /// trigger true it reports overlaps but does not block.
        /// </summary>
        public static BoxCollider Box(GameObject go, Vector3 size, bool trigger = false) => Add<BoxCollider>(go, c => { c.size = size; c.isTrigger = trigger; });
        /// <summary>
        /// With no controller the Animator is added empty.
        /// </summary>
        public static Animator Animator(GameObject go, RuntimeAnimatorController controller = null) => Add<Animator>(go, a => a.runtimeAnimatorController = controller);

        /// <summary>A world-space canvas (floating text over the course).</summary>
        public static GameObject WorldCanvas(GameObject parent, string name, Vector3 pos)
        {
            // WorldSpace makes the canvas's children sit in the world at pos under the parent
            // instead of being laid out on the screen.
            var go = Child(parent, name, pos);
            Add<Canvas>(go, c => c.renderMode = RenderMode.WorldSpace);
            return go;
        }
    }

    /// <summary>Blank placeholder art: one material, sprite, clip or controller per name the code needs.</summary>
    static class Art
    {
        /// <summary>
        /// Holds one sprite per name for the life of the process and is never cleared, so repeated
        /// lookups return the same object.
        /// </summary>
        static readonly Dictionary<string, Sprite> sprites = new Dictionary<string, Sprite>();

        public static Sprite Sprite(string name)
        {
            if (!sprites.TryGetValue(name, out var s))
            {
                // The sprite covers the whole new 64×64 texture and has its pivot at the centre.
                // It is stored before its name is set, and both refer to the same object.
                sprites[name] = s = UnityEngine.Sprite.Create(new Texture2D(64, 64), new Rect(0, 0, 64, 64), new Vector2(0.5f, 0.5f));
                s.name = name;
            }
            return s;
        }

        /// <summary>
        /// Numbering is 1-based: Sprites("dance", 3) yields dance1, dance2 and dance3, each taken
        /// from the same cache as Sprite.
        /// </summary>
        public static Sprite[] Sprites(string name, int count) => Enumerable.Range(1, count).Select(i => Sprite(name + i)).ToArray();

        /// <summary>
        /// Each call returns a new material, unlike Sprite, so a material that should be shared has
        /// to be kept, as the static fields below keep theirs.
        /// </summary>
        public static Material Mat(string name, string shader = "Universal Render Pipeline/Lit") => new Material(Shader.Find(shader)) { name = name };

        // ColorSet's materials; the prefabs share them, so the palette tweens recolour the course.
        public static readonly Material Player = Mat("Player"), PlayerBlocked = Mat("PlayerBlocked"), CanEat = Mat("CanEat"),
            Enemy = Mat("Enemy"), Ground = Mat("Ground"), End = Mat("End", "Custom/Chessboard"), Start = Mat("Start", "Unlit/Color"),
            Gold = Mat("Gold"), Gold2 = Mat("Gold2"), SkyBox = Mat("SkyBox", "Custom/Skybox"), Building = Mat("Building");

        /// <summary>
        /// The length defaults to one second.
        /// </summary>
        public static AnimationClip Clip(string name, float length = 1f) => new AnimationClip { name = name, length = length };

        public static RuntimeAnimatorController.Transition T(string from, string parameter, float value, string to) =>
            new RuntimeAnimatorController.Transition { from = from, parameter = parameter, value = value, to = to };

        /// <summary>
        /// The main-menu panel's controller: "State" (1 menu or result, -1 lose with revive, -2 lose without) shows
        /// the panel, the trigger "Begin" hides it ("LoseBegin" out of a lose screen) and "State" 0 ends the hiding.
        /// </summary>
        public static RuntimeAnimatorController ProcessPanel() => new RuntimeAnimatorController
        {
            name = "ProcessPanel",
            defaultState = "Entry",
            animationClips = new[] { Clip("Entry"), Clip("Main"), Clip("Begin", 0.5f), Clip("LoseBegin", 0.5f), Clip("Gaming"), Clip("Lose"), Clip("LoseEnd") },
            transitions =
            {
                T("Main", "Begin", 1, "Begin"), T(null, "Begin", 1, "LoseBegin"),
                T("Entry", "State", 1, "Main"), T("Begin", "State", 0, "Gaming"), T("LoseBegin", "State", 0, "Gaming"),
                T("Gaming", "State", 1, "Main"), T("Gaming", "State", -1, "Lose"), T("Gaming", "State", -2, "LoseEnd"),
            },
        };

        /// <summary>The runner's controller: its win clip is the one EncoreSkinMgrComp overrides with a dance.</summary>
        public static readonly RuntimeAnimatorController Runner = new RuntimeAnimatorController
        {
            name = "Runner",
            defaultState = "Idle",
            animationClips = new[] { Clip("Idle"), Clip("Run"), Clip("p_win", 2f), Clip("Lose"), Clip("Throw") },
        };

        /// <summary>
        /// Both the player's runner and the skin preview use this single override, and
        /// EncoreSkinMgrComp is handed it as ov. A clip overridden here reaches every animator that
        /// holds it.
        /// </summary>
        public static readonly AnimatorOverrideController RunnerSkin = new AnimatorOverrideController(Runner) { name = "RunnerSkin" };
    }

    static class Assets
    {
        /// <summary>
        /// Used as the z scale of the grounds, as the ±5 position of the finish walls and as the
        /// collector's depth.
        /// </summary>
        public const float RoadWidth = 10f;
        /// <summary>
        /// Kept in fields because Scene.Player reads them. Register must run before Scene.Build, or
        /// the EatScore lookup there fails on null.
        /// </summary>
        public static GameObject PoolCube, EatScore;

        /// <summary>
        /// PoolCube and EatScore are built first so that the fields are set before anything else.
        /// The remaining prefabs are registered under the keys the game loads.
        /// </summary>
        public static void Register()
        {
            PoolCube = PoolCubePrefab();
            EatScore = EatScorePrefab();
            Resources.Register("EndPointPoolCube", PoolCube);
            Resources.Register("StartPointPrefab", StartPoint());
            Resources.Register("EndPointPrefab", EndPoint());
            Resources.Register("FragGround", FragGround());
            Resources.Register("FarGroundTran", FarGround());
            Resources.Register("Baifenbi", Baifenbi());
            Resources.Register("EncoreRecordPrefab", RecordGhost());
            // Each sound is a mono clip of 22050 samples at 44100 Hz, so half a second long, and
            // no sample data is written into it.
            foreach (var clip in new[] { "fx_enter", "fx_lose_1", "fx_win", "fx_oy3", "fx_yo4", "fx_collect", "fx_doh" })
                Resources.Register("_AudioClips/" + clip, AudioClip.Create(clip, 22050, 1, 44100, false));
            // Fragments are registered under a key, an asset path and a label by type. For
            // example, type 2, number 5 gives key Levels/t2/f5, path Assets/Levels/t2/f5.prefab
            // and label Level_t2.
            Addressables.Register("_UI/UI_Money", "Assets/UI/UI_Money.prefab", MoneyPanel());
            Addressables.Register("_UI/UI_Skin", "Assets/UI/UI_Skin.prefab", SkinPanel());
            foreach (var (t, n) in LevelFragments())
                Addressables.Register($"Levels/t{t}/f{n}", $"Assets/Levels/t{t}/f{n}.prefab", Fragment(t, n), $"Level_t{t}");
        }

        /// <summary>Every fragment "T-N" (type T, number N) that the shipped LevelConfig names.</summary>
        static IEnumerable<(int t, int n)> LevelFragments()
        {
            // The config is read from the Resources folder under the program's base directory, so
            // the file must be copied next to the build output.
            var path = Path.Combine(AppContext.BaseDirectory, "Resources", "_Configs", "LevelConfig.json");
            // The SortedSet drops fragments that several rows name and orders the rest by type and
            // then by number, so the order of registration does not depend on the config's row
            // order.
            var set = new SortedSet<(int, int)>();
            // A row may hold lists under fragment_1 to fragment_6; a key that is absent or not an
            // array is skipped.
            foreach (var row in JsonNode.Parse(File.ReadAllText(path))["configs"].AsArray())
                for (int i = 1; i <= 6; i++)
                    if (row[$"fragment_{i}"] is JsonArray list)
                        foreach (var e in list)
                        {
                            // Each entry must be "T-N" with two integers. "3-12" becomes (3, 12),
                            // and anything without a dash or with non-numeric parts throws.
                            var p = e.GetValue<string>().Split('-');
                            set.Add((int.Parse(p[0]), int.Parse(p[1])));
                        }
            return set;
        }

        /// <summary>
        /// The left marker sits at the root's origin and the right marker at x = length, so the
        /// piece's extent is the distance between them. grounds and enemies start as empty arrays
        /// rather than null, and EndPoint replaces them.
        /// </summary>
        static LevelFragMain Piece(GameObject root, float length, bool autoGround = true) => Make.Add<LevelFragMain>(root, f =>
        {
            f.left = Make.Child(root, "Left").transform;
            f.right = Make.Child(root, "Right", new Vector3(length, 0, 0)).transform;
            f.autoGround = autoGround;
            f.grounds = new MeshRenderer[0];
            f.enemies = new MeshRenderer[0];
        });

        /// <summary>
        /// A course piece 24 long with seven rows of blocks across the road. The type sets the difficulty: type 1
        /// holds edible blocks only; from type 2 every third row is a hazard row with gaps; from type 4 three fever
        /// pickups lie at its start; edible blocks grow a tier every two type steps. N shifts the pattern.
        /// </summary>
        static GameObject Fragment(int t, int n)
        {
            var root = GameObject.CreatePrefab($"f{n}");
            var piece = Piece(root, 24);
            // steps is floor(log2 t): t=1 gives 0, t=2–3 give 1, t=4–7 give 2 and t=8 gives 3.
            // tier = min(3, 1 + steps/2), so steps 0–1 give tier 1, steps 2–3 give tier 2 and
            // steps 4 and up give tier 3.
            int steps = (int)Math.Log2(t), tier = Math.Min(3, 1 + steps / 2), edible = 0;
            for (int r = 0; r < 7; r++)
                for (int i = 0; i < 5; i++)
                {
                    // The seven rows lie at x = 3, 6, …, 21 inside the 24-long piece, and the five
                    // lanes at z = -3, -1.5, 0, 1.5, 3, with block centres half a unit up.
                    var pos = new Vector3(3 + r * 3, 0.5f, -3 + i * 1.5f);
                    // A row is a hazard row when (r + n) % 3 == 2. For n = 0 that is rows 2 and 5,
                    // and for n = 2 it is rows 0, 3 and 6. Hazard rows hold no edible blocks.
                    if (steps > 0 && (r + n) % 3 == 2)
                    {
                        // Within a hazard row only the lanes with (i + n) even get a block. For n
                        // = 0 these are lanes 0, 2 and 4, leaving gaps at lanes 1 and 3.
                        if ((i + n) % 2 == 0) Block(root, pos, 4, EBlockType.B变色);
                    }
                    else
                    {
                        // Edible blocks all share the fragment's tier. Hazard blocks are always
                        // placed at tier 4, whatever the type.
                        Block(root, pos, tier, EBlockType.C吃);
                        // Counts the edible blocks only. Type 1 has 35. From type 2 on, n = 0
                        // gives 25, because two rows are hazards, and n = 2 gives 20.
                        edible++;
                    }
                }
            // Three fever pickups (a fever takes three) in the middle lane, between the first rows.
            for (int k = 0; steps >= 2 && k < 3; k++)
            {
                // The x positions 1.5, 4.5 and 7.5 put each pickup halfway before a block row, the
                // rows being at 3, 6 and 9. The loop condition steps >= 2 means types below 4 get
                // no pickups.
                var pickup = Make.Child(root, "FeverPickup", new Vector3(1.5f + 3 * k, 0.5f, 0));
                var model = Make.Child(pickup, "Model");
                Make.Mesh(model, Art.Gold);
                var trigger = Make.Child(model, "Trigger");
                // The tag and the trigger collider sit on the same grandchild, so the object that
                // reports the overlap is the one carrying "Fever". The pickup root has neither.
                trigger.tag = "Fever";
                Make.Box(trigger, Vector3.one, true);
            }
            // totallyScore is the edible count alone; hazards and pickups are not included.
            piece.totallyScore = edible;
            return root;
        }

        /// <summary>Edible blocks are tagged 可合成 with type C吃; hazards are type B变色 (tier 4 and up stays B变色).</summary>
        static void Block(GameObject parent, Vector3 pos, int tier, EBlockType type)
        {
            // The scale is 0.5 + 0.2·tier: tier 1 gives 0.7, tier 2 gives 0.9, tier 3 gives 1.1
            // and hazards at tier 4 give 1.3.
            var go = Make.Child(parent, "Block", pos, 0.5f + 0.2f * tier);
            // Hazards carry this tag as well; only blockType tells the two kinds apart.
            go.tag = "可合成";
            // Kinematic and without gravity, the block stays where it is placed until code moves
            // it, while its collider still takes part in contacts.
            var rb = Make.Add<Rigidbody>(go, b => { b.isKinematic = true; b.useGravity = false; });
            var col = Make.Box(go, Vector3.one);
            // The material comes from Art's shared set, so a palette change recolours every block
            // of a kind at once.
            var mr = Make.Mesh(go, type == EBlockType.C吃 ? Art.CanEat : Art.Enemy);
            // BlockMain is handed its own Rigidbody, collider and renderer directly, so these must
            // stay on the same object as BlockMain.
            Make.Add<BlockMain>(go, b => { b.tier = tier; b.blockType = type; b.rb = rb; b.col = col; b.meshRenderer = mr; });
            Make.Add<BlockSub_ChangeColor>(go);
        }

        static GameObject StartPoint()
        {
            var root = GameObject.CreatePrefab("StartPointPrefab");
            Piece(root, 12);
            // The hints stand at x = 8 on the 12-long start piece.
            var hints = Make.Child(root, "Hints", new Vector3(8, 0, 0));
            // The four hint cubes use the 0.8 scale, sit half a unit up and take the CanEat
            // material, in lanes z = -3, -1, 1 and 3.
            MeshRenderer Cube(string name, float z) => Make.Mesh(Make.Child(hints, name, new Vector3(0, 0.5f, z), 0.8f), Art.CanEat);
            Make.Add<Env_StartPCube>(hints, e =>
            {
                e.collect = Cube("Collect", -3); e.dontTouch1 = Cube("DontTouch", -1); e.push = Cube("Push", 1); e.fever = Cube("Fever", 3);
                // Their labels sit on a shared world canvas 1.5 units above the cubes.
                var texts = Make.WorldCanvas(hints, "Texts", new Vector3(0, 1.5f, 0));
                e.collectTt = Make.Text(texts, "Collect"); e.dontTouchTt = Make.Text(texts, "DontTouch");
                e.pushTt = Make.Text(texts, "Push"); e.feverTt = Make.Text(texts, "Fever");
            });
            // The banner floats 2.5 units up at x = 6, the middle of the start piece.
            var banner = Make.WorldCanvas(root, "Banner", new Vector3(6, 2.5f, 0));
            // UI_Percent is the same component Baifenbi uses, but here it gets the target, level
            // and round texts instead of percentText. The fields not set here keep their defaults.
            Make.Add<UI_Percent>(banner, p =>
            {
                p.targerScore = Make.Text(banner, "Target");
                p.levelText = Make.Text(banner, "Level");
                p.rndText = Make.Text(banner, "Rnd");
                p.meshR = Make.Mesh(Make.Child(banner, "Board"), Art.Start);
            });
            return root;
        }

        /// <summary>The finish piece: its own ground, a chessboard, side walls, the collector and the score bar.</summary>
        static GameObject EndPoint()
        {
            var root = GameObject.CreatePrefab("EndPointPrefab");
            // autoGround is false because this piece builds its own ground just below.
            var piece = Piece(root, 20, false);
            // The ground is centred at x = 10 with a height of 1 and a centre at -0.5, so it spans
            // x 0–20 with its top face at y = 0, across the full road width.
            var ground = Make.Child(root, "Ground", new Vector3(10, -0.5f, 0));
            ground.transform.localScale = new Vector3(20, 1, RoadWidth);
            Make.Box(ground, Vector3.one);
            // The board is 0.02 thick and centred at 0.01, so it lies from y = 0 to y = 0.02, on
            // the ground's top face rather than inside it.
            var board = Make.Child(root, "Chessboard", new Vector3(10, 0.01f, 0));
            board.transform.localScale = new Vector3(20, 0.02f, RoadWidth);
            MeshRenderer Wall(float z)
            {
                // Each wall runs the full 20 along x, is half a unit thick and one unit high, and
                // is centred at the given z.
                var w = Make.Child(root, "Wall", new Vector3(10, 0.5f, z));
                w.transform.localScale = new Vector3(20, 1, 0.5f);
                Make.Box(w, Vector3.one);
                return Make.Mesh(w, Art.Enemy);
            }
            piece.grounds = new[] { Make.Mesh(ground, Art.Ground) };
            // The walls at z = ±5 mark the road edges. They replace Piece's empty enemies array,
            // and the ground replaces the empty grounds array.
            piece.enemies = new[] { Wall(-RoadWidth / 2), Wall(RoadWidth / 2) };
            piece.chessboard = Make.Mesh(board, Art.End);
            // The collector is a trigger box spanning x 2–6, y 0–3 and the full road width.
            var collector = Make.Child(root, "Collector", new Vector3(4, 1.5f, 0));
            Make.Box(collector, new Vector3(4, 3, RoadWidth), true);
            Make.Add<EnvSub_EndCollecor>(collector);
            // The score bar hangs at x = 12, three units up.
            var bar = Make.WorldCanvas(root, "ScoreBar", new Vector3(12, 3, 0));
            Make.Add<UI_ScoreSlider>(bar, s => { s.slider = Make.Slider(bar, "Slider"); s.scoreText = Make.Text(bar, "Score"); });
            Finish.Vfx(root);
            return root;
        }

        static GameObject FragGround()
        {
            var root = GameObject.CreatePrefab("FragGround");
            // The scale is on the root itself, so the unit box collider and the mesh together
            // cover 1 × 1 × RoadWidth.
            root.transform.localScale = new Vector3(1, 1, RoadWidth);
            Make.Box(root, Vector3.one);
            Make.Mesh(root, Art.Ground);
            return root;
        }

        static GameObject FarGround()
        {
            var root = GameObject.CreatePrefab("FarGroundTran");
            var ground = Make.Child(root, "Ground");
            // The ground is 60 long and three road widths wide, and is scaled on a child so that
            // the root keeps a scale of one.
            ground.transform.localScale = new Vector3(60, 1, 3 * RoadWidth);
            Make.Box(ground, Vector3.one);
            Make.Mesh(ground, Art.Ground);
            return root;
        }

        static GameObject Baifenbi()
        {
            var root = GameObject.CreatePrefab("Baifenbi");
            var canvas = Make.WorldCanvas(root, "Canvas", new Vector3(0, 2, 0));
            // UI_Percent sits on the root, while its text is on a canvas two units up and its line
            // mesh uses the Start material.
            Make.Add<UI_Percent>(root, p => { p.percentText = Make.Text(canvas, "Percent"); p.meshR = Make.Mesh(Make.Child(root, "Line"), Art.Start); });
            // The marker shows only near the ball (the config's UI distances).
            Make.Add<OpenCloseSelf>(root);
            return root;
        }

        static GameObject PoolCubePrefab()
        {
            var root = GameObject.CreatePrefab("EndPointPoolCube");
            // The Rigidbody keeps its defaults, so pool cubes are non-kinematic, fall under
            // gravity and collide through the unit box at 0.4 scale.
            root.transform.localScale = Vector3.one * 0.4f;
            Make.Add<Rigidbody>(root);
            Make.Box(root, Vector3.one);
            Make.Mesh(root, Art.Gold2);
            Make.Add<Misc_PoolCube>(root);
            return root;
        }

        static GameObject EatScorePrefab()
        {
            var root = GameObject.CreatePrefab("EatScore");
            Make.Add<Canvas>(root, c => c.renderMode = RenderMode.WorldSpace);
            // The text starts as "+1", and the Animator is added without a controller.
            Make.Add<UI_EatScoreWorld>(root, e => { e.txt = Make.Text(root, "Text", "+1"); e.anim = Make.Animator(root); });
            return root;
        }

        /// <summary>A ghost of an earlier try: a ball (no collider) that EncoreSub_RecordMove walks along a path, its runner placed by EncoreSub_ManMove (isRecord).</summary>
        static GameObject RecordGhost()
        {
            var root = GameObject.CreatePrefab("EncoreRecordPrefab");
            var ball = Make.Child(root, "Ghost");
            // No collider is added anywhere under the ghost, and its body is kinematic with no
            // gravity, so it never collides with the course.
            var rb = Make.Add<Rigidbody>(ball, b => { b.isKinematic = true; b.useGravity = false; });
            var skin = Make.Child(ball, "SkinMesh");
            // The PlayerBlocked material sets the ghost's skin apart from the live ball's Player
            // material.
            Make.Mesh(skin, Art.PlayerBlocked);
            var man = Make.Child(ball, "Man");
            // The ghost uses Art.Runner directly rather than RunnerSkin, so the dance overrides
            // applied to RunnerSkin do not reach it.
            Make.Animator(Make.Child(man, "Model"), Art.Runner);
            Make.Add<EncoreMain>(ball, m =>
            {
                // sphereCol and sphereTrigger are left unset because the ghost has no colliders.
                m.isRecordEncore = true; m.rb = rb; m.skinMesh = skin.transform; m.player = man.transform;
                m.compGroup = Make.Child(ball, "CompGroup").transform; m.encoreSettings = new EncoreSettings();
            });
            Make.Add<EncoreSub_RecordMove>(ball);
            Make.Add<EncoreSub_ManMove>(ball, mm => mm.isRecord = true);
            return root;
        }

        /// <summary>The coin panel made on the first run (UIMgr.CreateMain("UI_Money")): coins fly to its counter.</summary>
        static GameObject MoneyPanel()
        {
            // The rock is a prefab root of its own, and the pool below refers to its UI_Rock
            // component.
            var rock = GameObject.CreatePrefab("UI_Rock");
            rock.transform.localScale = Vector3.one * 0.3f;
            // The Rigidbody is added inside the initializer with default settings, so rocks fall
            // under gravity.
            Make.Add<UI_Rock>(rock, r => { r.rb = Make.Add<Rigidbody>(rock); r.render = Make.Mesh(rock, Art.Gold); });

            var root = GameObject.CreatePrefab("UI_Money", typeof(RectTransform));
            // Both the default and the current layer are Pop.
            var main = Make.Add<UIMain>(root, m => { m.defaultLayer = m.currentLayer = EWindowLayer.Pop; });
            // uiType is private, so it is written by reflection, the way the inspector would store
            // it.
            Make.Field(main, "uiType", "UI_Money");
            Make.Add<UISub_Rock>(root, s =>
            {
                // The pool's prefab is the component on the separate rock prefab, not an object
                // under this panel.
                s.pool = new UISub_Rock.RockPool { prefab = rock.GetComponent<UI_Rock>() };
                s.target = Make.Image(root, "CoinIcon").rectTransform;
                s.amountLabel = Make.Text(root, "Amount");
            });
            return root;
        }

        /// <summary>The dance shop (UIType.UI_Skin), made by UIMgr.CreateMain when it opens.</summary>
        static GameObject SkinPanel()
        {
            // The slot prefab is built first so its UI_SkinSlot exists for both the pool and
            // SkinShop.Prefab.
            var slot = GameObject.CreatePrefab("SkinSlot", typeof(RectTransform));
            SkinSlot(slot);
            var root = GameObject.CreatePrefab("UI_Skin", typeof(RectTransform));
            var main = Make.Add<UIMain>(root, m => { m.defaultLayer = m.currentLayer = EWindowLayer.Pop; });
            Make.Field(main, "uiType", UIType.UI_Skin);
            Make.Add<UISub_Skin>(root, s =>
            {
                var scroll = Make.Child(root, "Scroll", true);
                s.content = (RectTransform)Make.Child(scroll, "Content", true).transform;
                s.scrollRect = Make.Add<ScrollRect>(scroll, r => r.content = s.content);
                s.money = Make.Text(root, "Price");
                // UnlockSlot is a second slot built in place inside the panel, and it gets its own
                // Animator.
                s.unlockSlot = SkinSlot(Make.Child(root, "UnlockSlot", true));
                Make.Animator(s.unlockSlot.gameObject);
                s.unlock = Make.Button(root, "Unlock");
                s.close = Make.Button(root, "Close");
                Make.Add<CanvasGroup>(s.unlock.gameObject);
                s.canUnlock = Art.Sprite("unlock_on");
                s.cannotUnlock = Art.Sprite("unlock_off");
                // Pooled slots are parented under the scroll content, the same RectTransform the
                // ScrollRect scrolls.
                s.pool = new UISub_Skin.SlotPool { prefab = slot.GetComponent<UI_SkinSlot>(), parent = s.content.gameObject };
            });
            // SkinShop receives the same slot component that the pool uses as its prefab.
            SkinShop.Prefab(slot.GetComponent<UI_SkinSlot>());
            return root;
        }

        /// <summary>
        /// The slot images get placeholder sprites named after their objects ("Preview", "Lock",
        /// "Frame", "Outer", "Select"), and every slot shares these through Art's cache.
        /// </summary>
        static UI_SkinSlot SkinSlot(GameObject go) => Make.Add<UI_SkinSlot>(go, s =>
        {
            s.previewImg = Make.Image(go, "Preview"); s.fgbg = Make.Image(go, "Lock");
            s.fgImg = Make.Image(go, "Frame"); s.outerfg = Make.Image(go, "Outer");
            s.btn = Make.Button(go, "Select"); s.label = Make.Text(go, "Label");
        });
    }
}
