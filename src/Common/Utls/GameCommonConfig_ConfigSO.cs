/*
 * Closes the generic ConfigSO over GameCommonConfig as a named subclass with no members of its
 * own.
 */
namespace ETModel.Common.Utls
{
    public class GameCommonConfig_ConfigSO : ConfigSO<GameCommonConfig>
    {
    }
}
