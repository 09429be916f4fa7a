// Stand-in for UniRx.Triggers' ObservablePointerDownTrigger (engine replaced; see README).
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public class ObservablePointerDownTrigger : MonoBehaviour, IPointerDownHandler
    {
        readonly Subject<PointerEventData> onPointerDown = new Subject<PointerEventData>();

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) => onPointerDown.OnNext(eventData);

        public IObservable<PointerEventData> OnPointerDownAsObservable() => onPointerDown;

        void OnDestroy() => onPointerDown.OnCompleted();
    }
}
