namespace ETModel
{
    /// <summary>
    /// Marks a DelegateMgr subscriber; its reference is the key of its subscriptions.
    /// </summary>
    public interface IDelegate
    {
    }
}
