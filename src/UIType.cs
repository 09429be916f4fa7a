namespace ETModel
{
    /// <summary>
    /// Panel keys for UIMgr.Get; each equals the panel's uiType (its GameObject name).
    /// </summary>
    public static class UIType
    {
        public const string UI_Skin = "UI_Skin";
    }
}
