/*
 * Closes the generic ConfigSO over NumExpansionConfig as a named subclass with no members of its
 * own.
 */
namespace ETModel.Common.Utls
{
    public class NumExpansionConfig_ConfigSO : ConfigSO<NumExpansionConfig>
    {
    }
}
