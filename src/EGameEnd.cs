/*
 * Lists game-end outcomes, with None as the zero default before any result.
 */
namespace ETModel
{
    public enum EGameEnd
    {
        None,
        胜利,
        失败,
        二次失败,
        分数不足失败,
    }
}
