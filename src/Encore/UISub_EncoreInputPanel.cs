/*
 * Declares three constant string keys, each equal to its own name, for begin-drag, drag and
 * end-drag.
 */
using UnityEngine;
using UnityEngine.UI;

namespace ETModel.Encore
{
    public class UISub_EncoreInputPanel : UISub
    {
        public const string del_OnBeginDrag = "del_OnBeginDrag";
        public const string del_OnDrag = "del_OnDrag";
        public const string del_OnEndDrag = "del_OnEndDrag";
    }
}
