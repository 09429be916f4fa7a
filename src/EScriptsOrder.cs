namespace ETModel
{
    /// <summary>
    /// Script execution groups, in the order they run: managers first, helpers and gizmos last.
    /// </summary>
    public enum EScriptsOrder
    {
        MonoMgr,
        Main,
        Sub,
        LevelFragMain,
        Helper,
        GizmoHelper,
    }
}
