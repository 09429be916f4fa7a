/*
 * Groups constant asset folder paths: config data, level fragment prefabs, prop prefabs and prop
 * materials, so callers share one spelling of each path.
 */
namespace ETModel
{
    public static class AAPathDefine
    {
        public const string configPath = "Assets/Res/Config";
        #region 关卡组装片段
        public const string fragmentPath = "Assets/Prefabs/LevelFragment";
        #endregion
        
        #region 道具
        public const string propPath = "Assets/Prefabs/Prop";
        public const string propMatPath = "Assets/Res/_Material/Entity/PropMat";
        #endregion
    }
}
