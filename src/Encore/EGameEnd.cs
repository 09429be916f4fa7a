/*
 * Mirrors the ETModel game-end outcomes inside the Encore namespace, with None as zero.
 */
namespace ETModel.Encore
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
