/*
 * Keeps the player's coin and diamond balances in memory. Awake loads each from SaverMgr under its
 * enum name, and every change saves it back. Coin additions also fire a UI event with the new
 * total.
 */
using ETModel;
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using Object = System.Object;
using UnityEngine.UI;

namespace ETModel
{
    public class PlayerMoneyMgrComp : MonoMgr<PlayerMoneyMgrComp>
    {

      public  Dictionary<Money.EType, Money> moneyDict;
        SaverMgr saver;
        protected override void Awake()
        {
            base.Awake();
            // Needs SaverMgr already registered; Game adds it in Awake, before it adds this
            // component in Start.
            saver = Game.GetMgr<SaverMgr>();

            moneyDict = new Dictionary<Money.EType, Money>();
            LoadMoney(Money.EType.Coin);
            LoadMoney(Money.EType.Diamond);
        }

        void LoadMoney(Money.EType t)
        {
            var cur = saver.Load<Money>($"{t}", false);
            // type is set after loading so the entry always matches its dictionary key.
            cur.type = t;
            moneyDict.Add(t, cur);
        }
        void Update()
        {
          

        }

        /// <summary>
        /// An unknown type is ignored and nothing is saved.
        /// </summary>
        public void AddAmount(Money.EType t,int amount)
        {
            if (moneyDict.TryGetValue(t,out var m))
            {
                m.curCount += amount;
                saver.Save<Money>(m,$"{t}", false);
                if (t == Money.EType.Coin)
                    Game.delegateMgr.Fire<int>(m.curCount, "UI_AddMoney");
            }

        }

       /// <summary>
       /// Changes nothing on an unknown type or a short balance. With 30 coins, consum 50 returns
       /// false; consum 20 leaves 10 and adds 20 to consumedCount.
       /// </summary>
       public  bool TryUse(Money.EType t,int consum)
        {
            if (moneyDict.TryGetValue(t, out var m) && m.curCount >= consum)
            {
                m.curCount -= consum;
                m.consumedCount += consum;
                saver.Save<Money>(m,$"{t}", false);
                return true;
            }

            return false;
        }

    }

}
