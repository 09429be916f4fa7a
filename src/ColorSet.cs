/*
 * Drives the game's colors by writing a palette from objectColors into shared materials and the
 * fog. A palette index is chosen on game entry, after a win, on a phone shake or through Change.
 * SetHueCore, SetObjectColor and SetEnvFog then push the hue, object, environment and fog colors.
 * In play mode each change is a DOTween tween kept in tweenDict, so a newer change to the same
 * property replaces the older one. Outside play mode the colors are set at once.
 */
using DG.Tweening;
using System.Collections.Generic;
using UnityEngine;
using ETModel.Encore;


namespace ETModel
{
    public class ColorSet : NeeMono
    {
        public static ColorSet instance;

        [Header("Hue")]
        [Range(0, 360)]
        public int hue = 0;
        public List<Material> hueMat;
        /// <summary>
        /// Maps each hue material to the cached _Hue property id. It is built in Awake and is null
        /// until then, which SetHueCore checks.
        /// </summary>
        private Dictionary<Material, int> idMatHueDict;

        [Header("ObjectColor")]
        public Material player;
        public Material playerBlocked;
        public Material canEat;
        public Material enemy;
        public Material ground;
        public Material end;
        public Material start;
        public Material gold;
        public Material gold2;
        [Range(0, 20)]
        public int objectColorIndex;
        public List<ObjectColorPair> objectColors;
        [Range(0, 1)]
        public float fogT = 0.3f;
        [Header("EnvColor")]
        public Material skyBox;
        public Material building;
        /// <summary>
        /// True only when player, canEat, enemy, playerBlocked, ground, end and start are all
        /// assigned. gold, gold2, skyBox and building are not checked.
        /// </summary>
        public bool canDo
        {
            get
            {
                return player != null && canEat != null && enemy != null && playerBlocked != null && ground != null && end && start;
            }
        }

        /// <summary>
        /// Palette index remembered by Change(true) and restored by Change(false).
        /// </summary>
        private int savedIndex;
        /// <summary>
        /// Running tweens keyed by material name plus color property, or by "SetFogColor" for the
        /// fog. Starting a new tween under a key kills the previous one.
        /// </summary>
        public Dictionary<string, Tween> tweenDict;
        public void AddObjectColorPair()
        {
            if (canDo)
            {
                // Snapshots the current _BaseColor of the player, canEat, enemy and ground
                // materials as a new palette. The list is left unchanged when an equal pair
                // already exists.
                var pair = new ObjectColorPair
                {
                    playerColor = player.GetColor("_BaseColor"),
                    canEatColor = canEat.GetColor("_BaseColor"),
                    enemyColor = enemy.GetColor("_BaseColor"),
                    groundColor = ground.GetColor("_BaseColor")
                };
                if (objectColors.Contains(pair))
                {
                    return;
                }
                objectColors.Add(pair);
            }
        }

        [ContextMenu("changeColor")]
        public void ChangeColor()
        {
            // Swaps the canEat and player colors in every palette. The element is written back so
            // the swap persists when ObjectColorPair is a value type.
            for (int i = 0; i < objectColors.Count; i++)
            {
                var item = objectColors[i];
                var m = item.canEatColor;
                item.canEatColor = item.playerColor;
                item.playerColor = m;
                objectColors[i] = item;
            }
        }

        public void SetEnvFog()
        {
            if (skyBox != null)
            {
                if (objectColors.Count <= 0)
                {
                    return;
                }

                // Uses objectColorIndex as it stands; SetObjectColor clamps it before calling
                // here. With fogT at 0.3, the target lies 30% of the way from the palette's dark
                // color to its darkEdge color.
                var item = objectColors[objectColorIndex].envColor;
                var target = Color.Lerp(item.dark, item.darkEdge, fogT);
                if (Application.isPlaying)
                {
                    // The tween animates this local copy from the current fog color over three
                    // seconds, and OnUpdate copies each step into RenderSettings.
                    var fogColor = RenderSettings.fogColor;

                    Tween t;
                    if (tweenDict.TryGetValue("SetFogColor", out t))
                    {
                        t?.Kill();

                        t = DOTween.To(() => fogColor, x => fogColor = x, target, 3f).OnUpdate(() =>
                          {
                              RenderSettings.fogColor = fogColor;
                          });
                        tweenDict["SetFogColor"] = t;
                        return;
                    }
                    t = DOTween.To(() => fogColor, x => fogColor = x, target, 3f).OnUpdate(() =>
                     {
                         RenderSettings.fogColor = fogColor;
                     });
                    tweenDict.Add("SetFogColor", t);
                }
                else
                {
                    // Outside play mode, for example from OnValidate, the fog jumps straight to
                    // the target.
                    RenderSettings.fogColor = target;

                }
            }

        }
        protected void Awake()
        {
            instance = this;
            idMatHueDict = new Dictionary<Material, int>();
            // SetEnvFog reads tweenDict without creating it, so play-mode fog changes depend on
            // this line.
            tweenDict = new Dictionary<string, Tween>();
            foreach (var mat in hueMat)
            {
                // Every material is cached with the _Hue property id, which SetHueCore writes to.
                idMatHueDict.Add(mat, Shader.PropertyToID("_Hue"));
            }
        }
        void Start()
        {
            instance = this;
            Game.delegateMgr.Sub<AllDelegate.GameStartNew>(this, OnGameStart);
            Game.delegateMgr.Sub<AllDelegate.GameEntry>(this, OnGameEntry);
        }

        void OnEnable()
        {
            // The static shake event is unsubscribed in OnDisable, so a disabled ColorSet stops
            // reacting to shakes until it is enabled again.
            AllDelegate.OnShakePhone += ChangeCore;
        }

        void OnDisable()
        {
            AllDelegate.OnShakePhone -= ChangeCore;
        }

        /// <summary>
        /// On a shake, picks a new palette and applies it over one second instead of the default
        /// three.
        /// </summary>
        private void ChangeCore()
        {
            GetRndIndex();
            SetHueCore();
            SetObjectColor(1);
            SetEnvColor();
        }

        private void OnGameEntry(AllDelegate.GameEntry obj)
        {
            if (LevelTestHelper.instance.isLevelTesting)
            {
                return;
            }
            GetRndIndex();
            SetHueCore();
            SetObjectColor();
            SetEnvColor();
        }

        private void OnGameStart(AllDelegate.GameStartNew obj)
        {
            if (LevelTestHelper.instance.isLevelTesting)
            {
                return;
            }
            // The palette changes only after a won level; a loss keeps the same colors.
            if (obj.lastIsWin)
            {
                GetRndIndex();
                SetHueCore();
                SetObjectColor();
                SetEnvColor();
            }
        }
        public void Change(bool useLastPalette, float duration)
        {
            // Call with true before false, because false restores savedIndex, which stays 0 until
            // a true call stores it. Example: with index 2 and six palettes, true saves 2 and
            // switches to 5, and a later false returns to 2.
            if (useLastPalette)
            {
                savedIndex = objectColorIndex;
                objectColorIndex = objectColors.Count - 1;
            }
            else
            {
                objectColorIndex = savedIndex;
            }

            SetHueCore();
            SetObjectColor(duration);
            SetEnvColor();
        }
        private void GetRndIndex()
        {
            int index = 0;
            // Both branches pick from 0 to Count-2, because the upper bounds of Random.Range for
            // ints and of System.Random.Next are exclusive. The last palette is therefore never
            // picked here; for example, six palettes give 0 to 4.
            if ((LevelTestHelper.instance.isNoUIMode || LevelTestHelper.instance.isObs))
            {
                index = Random.Range(0, this.objectColors.Count - 1);
                if (index == objectColorIndex && this.objectColors.Count > 2)
                {
                    // Recursion rerolls until the index differs from the current one; with two or
                    // fewer palettes there is no other to pick, so the current one stays.
                    GetRndIndex();
                    return;
                }
            }
            else
            {
                int seed = 0;
                if (Application.isPlaying && Game.GetMgr<GameSingletonMgrComp>(out var m))
                {
                    // The seed is the current level divided by 3 and rounded up, so levels 4, 5
                    // and 6 all use seed 2 and get the same palette. Without the manager, or
                    // outside play mode, the seed is 0.
                    seed = Mathf.CeilToInt(m.m_playerDt.currentLevel / 3f);
                }
                index = new System.Random(seed).Next(0, this.objectColors.Count - 1);

                if (index == objectColorIndex)
                {
                    return;
                }
            }

            objectColorIndex = index;



        }
        void OnValidate()
        {
            // Reapplies hue and colors in the editor whenever an inspector value changes.
            SetHueCore();
            SetObjectColor();
            SetEnvColor();
        }

        public void SetHue(int hue)
        {
            // Wraps positive input below 360, so 370 becomes 10. The C# remainder keeps a negative
            // input negative.
            this.hue = hue % 360;
            SetHueCore();
        }

        public void SetObjectColor(float duration = 3)
        {
            if (objectColors.Count <= 0)
            {
                return;
            }

            // The clamped index is written back, so SetEnvFog at the end reads a valid palette.
            objectColorIndex = Mathf.Clamp(objectColorIndex, 0, objectColors.Count - 1);
            var item = objectColors[objectColorIndex];
            DoColor(player, "_BaseColor", item.playerColor, duration);

            DoColor(enemy, "_BaseColor", item.enemyColor, duration);

            DoColor(ground, "_BaseColor", item.groundColor, duration);
            DoColor(canEat, "_BaseColor", item.canEatColor, duration);
            // The blocked player color is the player color at 0.7 alpha with each RGB channel
            // lowered by 0.1. It is written to _MainColor, not _BaseColor.
            var blockedColor = item.playerColor;
            blockedColor.a = 0.7f;
            blockedColor.r -= 0.1f;
            blockedColor.g -= 0.1f;
            blockedColor.b -= 0.1f;
            DoColor(playerBlocked, "_MainColor", blockedColor, duration);

            // The end and start markers use derived colors: ground lightened by 0.5 per channel,
            // so (0.2, 0.3, 0.4) becomes (0.7, 0.8, 0.9), and canEat darkened by 0.6 per channel.
            var ground2 = item.groundColor;
            ground2.r += 0.5f;
            ground2.g += 0.5f;
            ground2.b += 0.5f;

            var canEat2 = item.canEatColor;
            canEat2.r -= 0.6f;
            canEat2.g -= 0.6f;
            canEat2.b -= 0.6f;
            DoColor(end, "_Light", canEat2, duration);
            DoColor(end, "_Dark", ground2, duration);
            DoColor(start, "_Color", ground2, duration);

            // Building and sky colors tween with the given duration, while the fog follows with
            // its own fixed three seconds.
            var envColor = objectColors[objectColorIndex].envColor;
            DoColor(building, "_BaseColor", envColor.building, duration);
            DoColor(skyBox, "_DarkEdge", envColor.darkEdge, duration);
            DoColor(skyBox, "_Dark", envColor.dark, duration);

            DoColor(skyBox, "_Light", envColor.light, duration);
            DoColor(skyBox, "_LightEdge", envColor.lightEdge, duration);
            SetEnvFog();

        }

        /// <summary>
        /// Tweens one material color property toward tar in play mode, starting from the material's
        /// current value, so a restarted tween continues from wherever the color is now.
        /// </summary>
        private void DoColor(Material mat, string colorName, Color tar, float duration = 3)
        {
            if (Application.isPlaying)
            {
                tweenDict = tweenDict ?? new Dictionary<string, Tween>();
                var cur = mat.GetColor(colorName);
                Tween t;
                if (tweenDict.TryGetValue(mat.name + colorName, out t))
                {
                    t?.Kill();
                    t = DOTween.To(() => cur, x => cur = x, tar, duration).OnUpdate(() =>
                    {
                        mat.SetColor(colorName, cur);
                    });
                    tweenDict[mat.name + colorName] = t;
                    return;
                }

                t = DOTween.To(() => cur, x => cur = x, tar, duration).OnUpdate(() =>
                {
                    mat.SetColor(colorName, cur);
                });
                tweenDict.Add(mat.name + colorName, t);
            }
            else
            {
                mat.SetColor(colorName, tar);

            }
        }
        void Update()
        {
        }

        public void SetEnvColor()
        {
        }

        private void SetHueCore()
        {

            // Until Awake builds the cache, for example in edit-mode OnValidate, the property is
            // set by name instead.
            if (idMatHueDict != null)
            {
                foreach (var item in idMatHueDict)
                {
                    item.Key.SetFloat(item.Value, hue);
                }

            }
            else
            {
                foreach (var item in hueMat)
                {
                    item.SetFloat("_Hue", hue);
                }

            }
        }
    }
}
