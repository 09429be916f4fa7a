/*
 * Closes the generic ConfigSO over LevelConfig as a named subclass with no members of its own.
 */
namespace ETModel.Common.Utls
{
    public class LevelConfig_ConfigSO : ConfigSO<LevelConfig>
    {
    }
}
