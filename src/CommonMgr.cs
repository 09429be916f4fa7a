/*
 * Holds the shared player data and the count of levels passed.
 */
using UnityEngine;

namespace ETModel
{
    public class CommonMgr : MonoMgr<CommonMgr>
    {
        public Common.PlayerData m_playerDt;

        public int levelPassed;//游戏通过的关数
    }
}
