namespace ETModel
{

    /// <summary>
    /// Resources:Resources法 AssetBundle: AB包  Editor: UnityEditor.AssetDatabase 法
    /// </summary>
    public static class Define
    {
        /// <summary>
        /// 异步or同步加载主开关
        /// </summary>
        public static bool IsAsync = true;

        /// <summary>
        /// false：AB方式 true：直接加载
        /// </summary>
        public static bool IsEditorMode = false;

        /// <summary>
        /// 导出，开启调试模式
        /// </summary>
        public static bool IsDevelopmentBuild = false;



        /// <summary>
        /// 是否开启注水模式：导出成DLL热更。使用， 外部状态机+Excel.
        /// </summary>
        public static bool IsILRuntime = false;    

             
    }

}
