/*
 * Closes the generic ConfigSO over StringLocalizationConfig as a named subclass with no members of
 * its own.
 */
namespace ETModel.Common.Utls
{
    public class StringLocalizationConfig_ConfigSO : ConfigSO<StringLocalizationConfig>
    {
    }
}
