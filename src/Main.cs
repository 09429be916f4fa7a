namespace ETModel
{
    /// <summary>
    /// 宿主基类， 可以挂载多个子组件，实现局部组合化
    /// </summary>
    public interface IMain<S>
    {
        /// <summary>
        ///  为主组件加入实现子组件
        /// </summary>
        void AddSub<T>(T comp) where T : S;

        /// <summary>
        ///  从主组件中移除子组件
        /// </summary>
        void RemoveSub<T>(T comp) where T : S;

        /// <summary>
        /// 尝试从主组件中获取子组件
        /// </summary>
        void TryGetSub<T>(out T t) where T : class, S;
    }

    /// <summary>
    /// Counterpart of IMain: a sub reaches its host through Main. The setter is public, and nothing
    /// here keeps it in step with AddSub or RemoveSub.
    /// </summary>
    public interface ISub<M>
    {
        M Main { get; set; }
    }
}
