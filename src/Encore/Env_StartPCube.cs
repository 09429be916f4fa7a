/*
 * Shows or hides a legend of colored cubes with captions depending on the level index. From level
 * 16 upward the cubes get shared materials from ColorSet and, when a localization manager is
 * available, translated labels.
 */
namespace ETModel.Encore
{
    using UnityEngine;
    using UniRx.Async;
    using System.Collections.Concurrent;
    using UnityEngine.UI;

    public class Env_StartPCube : NeeMono
    {
        public MeshRenderer collect, dontTouch1,
            push, fever;
        public Text collectTt, dontTouchTt, pushTt, feverTt;

        public async void CoreFunc(bool isRnd, int levelIndex)
        {
            // Levels up to 15 take the else branch and hide the whole object: 15 hides it and 16
            // shows it.
            if (levelIndex > 15)
            {
                gameObject.SetActive(true);
                collect.material = ColorSet.instance.canEat;
                dontTouch1.material = ColorSet.instance.enemy;
                push.material = ColorSet.instance.player;
                // If no LocalizeMgr is registered, the captions keep whatever text they already
                // had.
                if (Game.GetMgr<LocalizeMgr>(out var localizeMgr))
                {
                    collectTt.text = localizeMgr.GetByKey((uint) LanguageKey.collect);
                    pushTt.text = localizeMgr.GetByKey((uint) LanguageKey.push);
                    dontTouchTt.text = localizeMgr.GetByKey((uint) LanguageKey.dontTouch);
                    feverTt.text = localizeMgr.GetByKey((uint) LanguageKey.fever);
                }
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }
}
