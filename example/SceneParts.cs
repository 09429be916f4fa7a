// Scene parts that the game's code never calls but its scene carries, each where the scene uses it: the project
// settings' render pipeline asset with LwrpSet, the camera's cull distances, the sun (ChangeLitght), the background
// buildings (Parallax3D), the UI's safe area and no-UI switch. And the screen's line for the look of the run.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using ETModel;
using ETModel.Encore;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.LWRP;

namespace Example
{
    static class SceneParts
    {
        /// <summary>Adds the parts before the roots wake; new roots join the list inactive, as Scene.Root makes them.</summary>
        public static void Attach(List<GameObject> roots)
        {
            GameObject R(string name) => roots.First(r => r.name == name);
            GameObject NewRoot(string name)
            {
                var go = new GameObject(name);
                go.SetActive(false);
                roots.Add(go);
                return go;
            }

            // Project settings: the Lightweight pipeline is the active one; LwrpSet tunes it from the frame rate.
            GraphicsSettings.renderPipelineAsset = ScriptableObject.CreateInstance<LightweightRenderPipelineAsset>();
            Make.Add<LwrpSet>(Make.Child(R("Helpers"), "LwrpSet"));

            var cam = R("Main Camera");
            Make.Add<LayerCullDistances>(cam);

            // The sun turns to a new angle for each level.
            var sun = NewRoot("Directional Light");
            sun.transform.rotation = Quaternion.Euler(50, -30, 0);
            Make.Field(Make.Add<ChangeLitght>(sun), "_light", Make.Add<Light>(sun));

            // A row of buildings beside the road (ColorSet's building material), repeated along x and drifting with
            // the camera; the colliders only measure the row's width.
            var row = NewRoot("Buildings");
            for (int i = 0; i < 3; i++)
            {
                var b = Make.Child(row, "Building", new Vector3(i * 10, 4, 40));
                b.transform.localScale = new Vector3(8, 8 + 4 * i, 8);
                Make.Box(b, Vector3.one);
                Make.Mesh(b, Art.Building);
            }
            Make.Add<Parallax3D>(row, p => { p.count = 6; p.offset = new Vector3(4, 0, 0); p.followTran = cam.transform; p.parallaxEffect = 0.6f; });

            // A screen-space canvas is as large as the screen; the panels' layers keep inside its safe area.
            var ui = R("UI");
            ((RectTransform)ui.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            foreach (var layer in new[] { "Still", "Dynamic", "Pop" })
                Make.Add<SafeAreaScaler>(ui.transform.Find(layer).gameObject, s => s.influence = 1);
            Make.Add<UISub_NoUIMode>(ui);
        }

        static string F(float v) => v.ToString("0.00", CultureInfo.InvariantCulture);

        /// <summary>`screen`: the palette the course wears and the render quality.</summary>
        public static void Print(TextWriter o)
        {
            var colors = ColorSet.instance;
            var lwrp = GraphicsSettings.renderPipelineAsset as LightweightRenderPipelineAsset;
            if (!colors || !lwrp) return;
            var c = colors.canEat.GetColor("_BaseColor");
            o.WriteLine($"look palette {colors.objectColorIndex} canEat ({F(c.r)}, {F(c.g)}, {F(c.b)}) " +
                        $"renderScale {F(lwrp.renderScale)} shadowDistance {F(lwrp.shadowDistance)}");
        }
    }
}
