/*
 * Serializable balance for one currency: the current count and the total spent, as
 * PlayerMoneyMgrComp loads, changes and saves it.
 */
using System;
using UnityEngine;

namespace ETModel
{
    [Serializable]
    public class Money
    {
        public EType type;
        public int curCount;
        public int consumedCount;
        public enum EType
        {
            Coin,
            Diamond
        }
    }

}
