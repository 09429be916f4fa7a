namespace ETModel.Encore
{
    /// <summary>
    /// 球体子组件，通过 Main 找到所属的 IEncoreMain
    /// </summary>
    public interface IEncoreSub : ISub<IEncoreMain>
    {
    }
}
