/*
 * Serializable event wrappers for the Unity inspector. The two UnityEvent subclasses let listeners
 * that take a Collider or a GameObject be set up in the editor. Evt_DistanceEvent fires a plain
 * UnityEvent once, when a caller passes a distance that crosses its threshold. Evt_ColliderEvent
 * fires when a trigger or collision object carries a listed tag, up to a set number of times.
 * Evt_TriggerbyStringEvent holds only a name, an X-offset range and a GameObject event, with no
 * logic of its own.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace ETModel.Encore.Evt
{
    #region UnityEvent相关
    [Serializable]
    public class Evt_UFloatEvent : UnityEvent<Collider>
    {

    }

    [Serializable]
    public class Evt_UGoEvent : UnityEvent<GameObject>
    {

    }
    #endregion

    [Serializable]
    public class Evt_DistanceEvent
    {
        public bool isMore;

        [Tooltip("X轴距离")]
        public float distance;

        public UnityEvent evt;

        bool isTriggered;

        /// <summary>
        /// Nothing here resets isTriggered, so only the first crossing counts. With distance 5 and
        /// isMore true, a dis of 5 does nothing and 5.1 fires. With isMore false, a dis of 5 fires
        /// because the bound is inclusive.
        /// </summary>
        public void TryTriggerEvent(float dis)
        {
            if(isTriggered)
            {
                return;
            }
            if(isMore)
            {
                if(dis > distance)
                {
                    // The flag is set before Invoke, so a listener that calls back into this
                    // method returns early.
                    isTriggered = true;
                    evt?.Invoke();
                }
            }
            else
            {
                if(dis <= distance)
                {
                    isTriggered = true;
                    evt?.Invoke();
                }
            }
        }
    }

    [Serializable]
    public class Evt_ColliderEvent
    {
        [Tooltip("能触发几次")] 
        public int canTriggerCount;

        [Tooltip("禁用触发")]
        public bool disableTrigger;

        [Tooltip("禁用碰撞")]
        public bool disableCollision;

        public Evt_UGoEvent evt;

        [Tooltip("标签过滤")]
        public List<string> tagList;

        /// <summary>
        /// Trigger-side overload, gated by disableTrigger. An empty tagList leaves tagMatched
        /// false, so nothing fires. The count drops only when a tag matches.
        /// </summary>
        public void TryTriggerEvent(Collider col)
        {
            // Each firing uses up one of canTriggerCount. A value of zero or below blocks every
            // call.
            if (canTriggerCount <= 0)
            {
                return;
            }

            if (disableTrigger)
            {
                return;
            }

            if (tagList == null)
            {
                return;
            }

            bool tagMatched = false;
            foreach (var tag in tagList)
            {
                // Using |= keeps scanning after a hit, so the result is true if any listed tag
                // matches.
                tagMatched |= col.CompareTag(tag);
            }

            if (tagMatched)
            {
                canTriggerCount--;
                evt?.Invoke(col.gameObject);
            }
        }


        /// <summary>
        /// Collision overload: the same checks, but gated by disableCollision. The listener
        /// receives the other body's GameObject.
        /// </summary>
        public void TryTriggerEvent(Collision col)
        {
            if (canTriggerCount <= 0)
            {
                return;
            }

            if (disableCollision)
            {
                return;
            }

            if (tagList == null)
            {
                return;
            }

            bool tagMatched = false;
            foreach (var tag in tagList)
            {
                tagMatched |= col.gameObject.CompareTag(tag);
            }

            if (tagMatched)
            {
                canTriggerCount--;
                evt?.Invoke(col.gameObject);
            }
        }
    }

    [Serializable]
    public class Evt_TriggerbyStringEvent
    {
        [Tooltip("事件名称")]
        public string evtName;

        [Tooltip("X轴之差，从XX")]
        public float xOffsetFrom;

        [Tooltip("X轴之差，到XXX")]
        public float xOffsetTo;

        public Evt_UGoEvent evt;
    }
}
