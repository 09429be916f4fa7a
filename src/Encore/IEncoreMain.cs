namespace ETModel.Encore
{
    /// <summary>
    /// 球体主组件，挂载 IEncoreSub 子组件
    /// </summary>
    public interface IEncoreMain : IMain<IEncoreSub>
    {
    }
}
