/*
 * Closes the generic ConfigSO over RemoteConfig as a named subclass with no members of its own.
 */
namespace ETModel.Common.Utls
{
    public class RemoteConfig_ConfigSO : ConfigSO<RemoteConfig>
    {
    }
}
