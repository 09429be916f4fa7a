// Stand-in for UniRx.Triggers' ObservablePointerDownTrigger (engine replaced; see README).
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace UniRx.Triggers
{
    public class ObservablePointerDownTrigger : MonoBehaviour, IPointerDownHandler
    {
        [NonSerialized] Subject<PointerEventData> onPointerDown; // not copied by Instantiate: a clone has its own subscribers

        void IPointerDownHandler.OnPointerDown(PointerEventData eventData) => onPointerDown?.OnNext(eventData);

        public IObservable<PointerEventData> OnPointerDownAsObservable() => onPointerDown ??= new Subject<PointerEventData>();

        void OnDestroy() => onPointerDown?.OnCompleted();
    }
}
