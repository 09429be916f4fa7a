/*
 * Places the pooled label at a world position and plays the UIEatScore animator state. After about
 * one second, it returns itself to the pool if one was given.
 */
using UniRx.Async;
using UnityEngine;
using UnityEngine.UI;

namespace ETModel.Encore
{
    public class UI_EatScoreWorld : NeeMono
    {
        public Text txt;
        public Animator anim;

        public async void Show(Vector3 pos, EncoreSub_EatScore.Pool pool)
        {
            transform.position = pos;
            anim.Play("UIEatScore");
            await UniTask.Delay(1000);
            pool?.Return(this);
        }
    }
}
