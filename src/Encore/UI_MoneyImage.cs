/*
 * Animates a pooled coin image. It starts at pos, waits a random 50–249 ms, then tweens its
 * anchored position to target over 0.6 s with a randomly chosen ease. After a further 650 ms, it
 * adds one coin to the player's money and returns itself to the pool.
 */
using UniRx.Async;
using DG.Tweening;
using ETModel.Common;
using UnityEngine;

namespace ETModel.Encore
{
    public class UI_MoneyImage : NeeMono
    {
        public RectTransform rect;
        public RectTransform canvasRectTransform;

        Tween _t;

        public async void DoAnimation(Vector2 pos, Vector2 target, UISub_Money.ImgPool pool)
        {
            Log.Test($"{pos} : {target}");
            this.rect.anchoredPosition = pos;
            await UniTask.Delay(Random.Range(50, 250));
            _t?.Kill();
            _t = rect.DOAnchorPos(target, 0.6f).SetEase((Ease)Random.Range(1, 36));
            await UniTask.Delay(650);
            Game.GetMgr<PlayerMoneyMgrComp>().AddAmount(Money.EType.Coin, 1);
            pool?.Return(this);
        }
    }
}
