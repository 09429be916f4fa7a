using ETModel.Rensato;
using UnityEngine;

namespace ETModel.Encore
{
    /// <summary>
    /// Ghost replay on EncoreRecordPrefab: walks one recorded path of an earlier try of this level,
    /// at the recorder's sampling interval, and only while a run is in progress (as it was recorded).
    /// </summary>
    public class EncoreSub_RecordMove : EncoreSub
    {
        /// <summary>
        /// EncroreSub_RecordPosition samples every half second.
        /// </summary>
        public const float interval = .5f;

        public UniAsyncObjectPool<EncoreSub_RecordMove> pool;
        private EncoreRecordData data;
        private float time;

        public void OnRent(EncoreRecordData data, UniAsyncObjectPool<EncoreSub_RecordMove> pool)
        {
            this.pool = pool;
            time = 0;
            // Paths of other levels do not fit this course, so their ghost stays parked.
            this.data = data?.x != null && data.x.Length > 0 && data.level == Game.SingletonMgrComp.m_playerDt.showLevel
                ? data
                : null;
            if (this.data == null)
                return;
            rb.isKinematic = true;
            rb.velocity = Vector3.zero;
            var pos = PosAt(0);
            rb.MovePosition(pos);
            transform.position = pos;
        }

        public void ReturnSelf()
        {
            data = null;
            pool = null;
            time = 0;
        }

        private void FixedUpdate()
        {
            if (data == null || !Game.SingletonMgrComp.IsInGaming)
                return;
            time += Time.fixedDeltaTime;
            rb.MovePosition(PosAt(time));
        }

        /// <summary>
        /// Linear between the samples around t; holds the last one once the path is done.
        /// </summary>
        private Vector3 PosAt(float t)
        {
            var last = data.x.Length - 1;
            var f = Mathf.Clamp(t / interval, 0, last);
            var i = Mathf.Min(Mathf.FloorToInt(f), Mathf.Max(0, last - 1));
            var j = Mathf.Min(i + 1, last);
            var k = f - i;
            return new Vector3(Mathf.Lerp(data.x[i], data.x[j], k), Mathf.Lerp(data.y[i], data.y[j], k),
                Mathf.Lerp(data.z[i], data.z[j], k));
        }
    }
}
