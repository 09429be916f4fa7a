namespace ETModel.Encore
{
    /// <summary>
    /// Dance is value 0, so a default value selects it.
    /// </summary>
    public enum EncoreSkinType
    {
        Dance,// 变舞
        SKin,// 变皮
        End,// 变结尾
    }
}
