// `screen`: the active UI (panels, texts, images, sliders, buttons) and the state of the run.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ETModel;
using ETModel.Encore;
using MoreMountains.NiceVibrations;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    static class ScreenPrinter
    {
        /// <summary>Images the scene made as filled images (their fill amount is shown).</summary>
        public static readonly HashSet<Image> Filled = new HashSet<Image>();

        /// <summary>
        /// Counts of AudioSource.Started and MMVibrationManager.Haptics entries already printed.
        /// Print skips that many, then stores the new totals, so each screen lists only what came
        /// since the previous one.
        /// </summary>
        static int sounds, haptics;

        /// <summary>
        /// Uses two decimals and the invariant culture, so 1.5f always prints as "1.50" with a dot,
        /// whatever the machine's locale.
        /// </summary>
        static string F(float v) => v.ToString("0.00", CultureInfo.InvariantCulture);

        /// <summary>
        /// Walks from the component's transform up to the root, then reverses so the root comes
        /// first; a Text on "Score" under "Canvas" gives "Canvas/Score".
        /// </summary>
        static string Path(Component c)
        {
            var names = new List<string>();
            for (var t = c.transform; t != null; t = t.parent) names.Add(t.name);
            names.Reverse();
            return string.Join("/", names);
        }

        /// <summary>The animator's state, among its controller's clips and the panels' Show/Close.</summary>
        static string StateOf(Animator a)
        {
            var info = a.GetCurrentAnimatorStateInfo(0);
            // With no controller, only Show and Close are tried.
            var names = (a.runtimeAnimatorController ? a.runtimeAnimatorController.animationClips.Select(c => c.name) : Enumerable.Empty<string>())
                .Concat(new[] { "Show", "Close" });
            // IsName compares each name with the current state of layer 0. The first match wins,
            // and "-" means none matched.
            return names.FirstOrDefault(info.IsName) ?? "-";
        }

        public static void Print(TextWriter o)
        {
            o.WriteLine($"== screen at frame {Time.frameCount}");
            // A missing uiMgr or uiList gives an empty loop instead of an exception.
            foreach (var m in Game.uiMgr?.uiList ?? new List<UIMain>())
            {
                var anim = m ? m.GetComponent<Animator>() : null;
                var state = anim ? $" anim {StateOf(anim)}" : "";
                // A panel whose object is inactive in the hierarchy prints Closed instead of its
                // FsmState.
                o.WriteLine($"panel {m.UIType} {(m.gameObject.activeInHierarchy ? m.FsmState.ToString() : "Closed")}{state}");
            }
            // FindObjectsOfType leaves out inactive objects, and the isActiveAndEnabled check
            // below also drops disabled components.
            foreach (var c in Object.FindObjectsOfType(typeof(Behaviour)).Cast<Behaviour>())
            {
                if (!c.isActiveAndEnabled) continue;
                switch (c)
                {
                    // Newlines are escaped so each element stays on one output line.
                    case Text t: o.WriteLine($"Text {Path(t)} \"{t.text.Replace("\n", "\\n")}\""); break;
                    // The fill amount is printed only for images registered in Filled.
                    case Image i: o.WriteLine($"Image {Path(i)} {(i.sprite ? i.sprite.name : "-")}{(Filled.Contains(i) ? " fill " + F(i.fillAmount) : "")}"); break;
                    case Slider s: o.WriteLine($"Slider {Path(s)} {F(s.value)}"); break;
                    case Button b: o.WriteLine($"Button {Path(b)}{(b.interactable ? "" : " (not interactable)")}"); break;
                }
            }
            SkinShop.Print(o);
            Finish.Print(o);
            SceneParts.Print(o);
            // Without an EncoreMain instance the ball prints at the origin, and null managers
            // print as empty fields.
            var ball = EncoreMain.instance ? EncoreMain.instance.rb.position : Vector3.zero;
            var level = Game.SingletonMgrComp?.m_playerDt;
            Game.GetMgr(out LevelFragMgrComp frags);
            int pieces = Object.FindObjectsOfType<LevelFragMain>().Length;
            o.WriteLine($"ball ({F(ball.x)}, {F(ball.y)}, {F(ball.z)}) state {Game.GameProcessMgrComp?.fsmState} " +
                        $"level {level?.showLevel} pieces {pieces} scoreNeed {frags?.levelCfg?.scoreNeed} pauses {Game.SingletonMgrComp?.pauseTimes}");
            // The ghosts of earlier lost tries in play (EncoreRecordPrefab copies whose object is on).
            foreach (var g in Object.FindObjectsOfType<EncoreSub_RecordMove>())
                o.WriteLine($"ghost {Path(g)} ({F(g.transform.position.x)}, {F(g.transform.position.y)}, {F(g.transform.position.z)})");
            // What the speaker and the vibrator gave since the previous screen.
            var played = AudioSource.Started.Skip(sounds);
            var felt = MMVibrationManager.Haptics.Skip(haptics);
            o.WriteLine($"sounds {(played.Any() ? string.Join(",", played) : "-")} haptics {(felt.Any() ? string.Join(",", felt) : "-")}");
            (sounds, haptics) = (AudioSource.Started.Count, MMVibrationManager.Haptics.Count);
        }
    }
}
