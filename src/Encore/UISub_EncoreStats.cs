/*
 * Shows volumeText only while a run is in progress. It is hidden at Start and shown when a new
 * game starts or a game resumes through revive. It is hidden again on return to the main menu or
 * when the end-of-game popup appears. The four messages arrive through subscriptions made on
 * Game.delegateMgr in Start.
 */
using DG.Tweening;
using ETModel.Common;
using ETModel.Encore;
using UnityEngine;
using UnityEngine.UI;

namespace ETModel.Encore
{
    public class UISub_EncoreStats : UISub
    {
        public Text volumeText;
        void Start()
        {
            volumeText.gameObject.SetActive(false);

            Game.delegateMgr.Sub<AllDelegate.GameEndUIPop>(this, GameEndUIPop);
            Game.delegateMgr.Sub<AllDelegate.GameMainMenu>(this, MainMenu);
            Game.delegateMgr.Sub<AllDelegate.GameStartNew>(this, GameStart);
            Game.delegateMgr.Sub<AllDelegate.GameStartRevive>(this, OnEncoreRevive);
        }

        private void OnEncoreRevive(AllDelegate.GameStartRevive obj)
        {
            volumeText.gameObject.SetActive(true);
        }

        private void GameStart(AllDelegate.GameStartNew obj)
        {
            volumeText.gameObject.SetActive(true);
        }

        private void MainMenu(AllDelegate.GameMainMenu obj)
        {
            volumeText.gameObject.SetActive(false);
        }

        private void GameEndUIPop(AllDelegate.GameEndUIPop obj)
        {
            volumeText.gameObject.SetActive(false);
        }
    }
}
