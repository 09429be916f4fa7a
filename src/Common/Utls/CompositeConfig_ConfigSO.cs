/*
 * Closes the generic ConfigSO over CompositeConfig as a named subclass with no members of its own.
 */
namespace ETModel.Common.Utls
{
    public class CompositeConfig_ConfigSO : ConfigSO<CompositeConfig>
    {
    }
}
