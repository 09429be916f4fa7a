/*
 * Rotates this transform to a new random angle over one second whenever a new game starts or the
 * game is entered. OnNew kills earlier tweens first so that two rotations don't overlap.
 */
using DG.Tweening;
using UnityEngine;


namespace ETModel
{
    public class ChangeLitght : NeeMono
    {
        [SerializeField]
        Light _light;

        //随机角度 

        private Tween _t1;
        private Tween _t2;
        private Tween _t3;
        void Start()
        {
            Game.delegateMgr.Sub<AllDelegate.GameStartNew>(this, (AllDelegate.GameStartNew x) => OnNew());
            Game.delegateMgr.Sub<AllDelegate.GameEntry>(this, (AllDelegate.GameEntry x) => OnNew());
        }

        void OnNew()
        {

            _t1?.Kill();
            _t3?.Kill();


            float time = 1;

            // Pitch starts at 110 and yaw at -310. Each is offset by a scaled MathfHelper.Root of
            // a random value in [0,1].
            float x = 110 + MathfHelper.Root(Random.Range(0, 1f), 1.6f) * 15;
            float y = -310-MathfHelper.Root(Random.Range(0, 1f), 4f) * 60;

            Quaternion qua = Quaternion.Euler(x, y, 0);

            _t3 = transform.DORotateQuaternion(qua, time);

        }

    }
}
