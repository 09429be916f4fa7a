namespace ETModel
{
    /// <summary>
    /// Marks the main component of a UI panel, the Main of its UISubs.
    /// </summary>
    public interface IUIMain
    {
    }
}
