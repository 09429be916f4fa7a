namespace ETModel
{
    /// <summary>
    /// Hiden is value 0, so an unset layer field defaults to it.
    /// </summary>
    public enum EWindowLayer
    {
        [EnumName("隐藏")] Hiden,// 编辑器模式的 Hide是隐藏，运行模式的Hide是非激活（SetActive(false)）
        [EnumName("静态")] Still,// 一工作状态下是不变的窗口：如 背包，地图，控制面板，角色信息
        [EnumName("动态")] Dynamic,// 二工作状态下是不变的窗口：如 游戏，喊话，寻路，
        [EnumName("弹窗")] Pop,// 不影响其他层级，临时性的窗口：如采集，结果
    }
}
