/*
 * Turns 2D collision and trigger contacts into named events on Game.delegateMgr. For enter, exit
 * and stay, if that event name is set and the other object's tag is in tags, the name is fired
 * three ways. These are a tuple payload of this object and the contact, the name itself as
 * payload, and a plain action. The loop breaks at the first matching tag, so a duplicated tag
 * still fires once.
 */
using ETModel;
using Sirenix.OdinInspector;
using System;
using UniRx;
using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// 触发事件
    /// 
    /// 场景Area
    /// 玩家->物体的触发事件
    /// </summary>
    public class TriggerArea : MonoBehaviour
    {
        /// <summary>
        /// These attributes only change how the field looks in the Inspector; the value is the
        /// event name fired on enter.
        /// </summary>
        [GUIColor(0.8f, 1, 1, 1)]
        [TabGroup("事件")]
        [PropertyTooltip("事件名称")]
        public string 进入事件 = null;

        [GUIColor(0.8f, 1, 1, 1)]
        [TabGroup("事件")]
        [PropertyTooltip("事件名称")]
        public string 离开事件 = null;

        [GUIColor(0.8f, 1, 1, 1)]
        [TabGroup("事件")]
        [PropertyTooltip("事件名称")]
        public string 持续事件 = null;

        /// <summary>
        /// Only contacts whose tag is listed fire events; an empty array disables them all.
        /// </summary>
        public string[] tags = new string[] { "child"};
        public void OnCollisionEnter2D(Collision2D col)
        {
            // A null or empty name turns this callback off.
            if (String.IsNullOrEmpty(进入事件))
                return;

            foreach (var item in tags)
            {
                // Collision callbacks compare the other collider's tag; trigger callbacks compare
                // the other GameObject's tag.
                if (item == col.collider.tag)
                {
                    // The payload here is a (GameObject, Collision2D) tuple, while trigger
                    // callbacks send (GameObject, Collider2D), so subscribers must use the type
                    // that matches each source.
                    Game.delegateMgr.Fire((gameObject, col), 进入事件);

                    Game.delegateMgr.Fire(进入事件, 进入事件);
                    Game.delegateMgr.FireAction(进入事件);
                    break;
                }
            }
        }

        public void OnCollisionExit2D(Collision2D col)
        {
            if (String.IsNullOrEmpty(离开事件))
                return;

            foreach (var item in tags)
            {
                if (item == col.collider.tag)
                {
                    Game.delegateMgr.Fire((gameObject, col), 离开事件);
                    Game.delegateMgr.Fire(离开事件, 离开事件);
                    Game.delegateMgr.FireAction(离开事件);
                    break;
                }
            }
        }

        /// <summary>
        /// Unity calls the stay callbacks every physics step while contact lasts, so these events
        /// repeat.
        /// </summary>
        public void OnCollisionStay2D(Collision2D col)
        {
            if (String.IsNullOrEmpty(持续事件))
                return;


            foreach (var item in tags)
            {
                if (item == col.collider.tag)
                {
                    Game.delegateMgr.Fire((gameObject, col), 持续事件);
                    Game.delegateMgr.Fire(持续事件, 持续事件);
                    Game.delegateMgr.FireAction(持续事件);
                    break;
                }
            }
        }

        /// <summary>
        /// Trigger contacts use the same three fires as collisions, with the Collider2D in the
        /// tuple.
        /// </summary>
        public void OnTriggerEnter2D(Collider2D col)
        {
            if (String.IsNullOrEmpty(进入事件))
                return;

            foreach (var item in tags)
            {
                if (item == col.gameObject.tag)
                {
                    Game.delegateMgr.Fire((gameObject, col), 进入事件);

                    Game.delegateMgr.Fire(进入事件, 进入事件);
                    Game.delegateMgr.FireAction(进入事件);
                    break;
                }
            }
        }

        public void OnTriggerExit2D(Collider2D col)
        {
            if (String.IsNullOrEmpty(离开事件))
                return;

            foreach (var item in tags)
            {
                if (item == col.gameObject.tag)
                {
                    Game.delegateMgr.Fire((gameObject, col), 离开事件);
                    Game.delegateMgr.Fire(离开事件, 离开事件);
                    Game.delegateMgr.FireAction(离开事件);
                    break;
                }
            }
        }

        public void OnTriggerStay2D(Collider2D col)
        {
            if (String.IsNullOrEmpty(持续事件))
                return;


            foreach (var item in tags)
            {
                if (item == col.gameObject.tag)
                {
                    Game.delegateMgr.Fire((gameObject, col), 持续事件);
                    // Here FireAction runs before the name-payload fire, the reverse of the other
                    // callbacks.
                    Game.delegateMgr.FireAction(持续事件);                   
                    Game.delegateMgr.Fire(持续事件, 持续事件);
                    break;
                }
            }
        }
    }
}
