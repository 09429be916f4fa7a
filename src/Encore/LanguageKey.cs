namespace ETModel.Encore
{
    /// <summary>
    /// StringLocalizationConfig keyIDs of the start-point hints (after the ids 1-27 used as numbers).
    /// </summary>
    public enum LanguageKey : uint
    {
        collect = 28,
        push = 29,
        dontTouch = 30,
        fever = 31,
    }
}
