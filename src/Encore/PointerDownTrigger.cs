/*
 * Forwards EventSystem pointer-down events to the delegate assigned to the public OnPointerDown
 * field; when none is assigned, nothing happens.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace ETModel.Encore
{
    [DisallowMultipleComponent]
    public class PointerDownTrigger : MonoBehaviour, IPointerDownHandler
    {
        public Action<PointerEventData> OnPointerDown;

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData)
        {
            OnPointerDown?.Invoke(eventData);
        }
    }
}
