// The finish's effects on EndPointPrefab (EndPointVFX: the one-shot and ground particle groups, the hammers and the
// gold target that the finish's coins fly to), and the lines `screen` prints about the end of a run: the effects
// playing, and the pool cubes in flight (the burst ball's pieces, the finish's gold bonus cubes).
using System.IO;
using System.Linq;
using ETModel;
using ETModel.Encore;
using UnityEngine;

namespace Example
{
    static class Finish
    {
        static readonly RuntimeAnimatorController Hammer = new RuntimeAnimatorController
        {
            name = "Hammer",
            defaultState = "Idle",
            animationClips = new[] { Art.Clip("Idle"), Art.Clip("chuizi_win", 0.5f), Art.Clip("chuizi_lose", 0.5f) },
        };

        /// <summary>The particle groups start switched off (EndPointVFX switches each on as it plays it).</summary>
        public static void Vfx(GameObject end)
        {
            ParticleSystem Group(string name, Vector3 pos)
            {
                var go = Make.Child(end, name, pos);
                go.SetActive(false);
                return Make.Add<ParticleSystem>(go);
            }
            var gold = Make.Child(end, "GoldTarget", new Vector3(12, 4, 0));
            var hammers = Enumerable.Range(1, 3).Select(i => Make.Animator(Make.Child(end, "Hammer" + i, new Vector3(16, 0, -4 + 4 * (i - 1))), Hammer)).ToList();
            Make.Add<EndPointVFX>(end, v =>
            {
                v.goldtarget = gold.transform;
                v.onceGroup = Group("Once", new Vector3(10, 1, 0));
                v.groundG1 = Group("Ground1", new Vector3(6, 0, 0));
                v.groundG2 = Group("Ground2", new Vector3(10, 0, 0));
                v.groundG3 = Group("Ground3", new Vector3(14, 0, 0));
                v.animList = hammers;
            });
        }

        public static void Print(TextWriter o)
        {
            var vfx = EndPointVFX.instance;
            if (vfx)
            {
                var playing = new[] { vfx.onceGroup, vfx.groundG1, vfx.groundG2, vfx.groundG3 }.Where(p => p && p.isPlaying).Select(p => p.name).ToList();
                var hammers = vfx.animList.Select(a => new[] { "Idle", "chuizi_win", "chuizi_lose" }.FirstOrDefault(a.GetCurrentAnimatorStateInfo(0).IsName) ?? "-");
                o.WriteLine($"finish effects {(playing.Count > 0 ? string.Join(",", playing) : "-")} hammers {string.Join(",", hammers)}");
            }
            var cubes = Object.FindObjectsOfType<Misc_PoolCube>();
            int bonus = cubes.Count(c => ColorSet.instance && c.render.sharedMaterial == ColorSet.instance.gold2);
            if (cubes.Length > 0) o.WriteLine($"cubes burst {cubes.Length - bonus} bonus {bonus}");
        }
    }
}
