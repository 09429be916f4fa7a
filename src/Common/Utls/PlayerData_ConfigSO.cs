/*
 * Closes the generic ConfigSO over PlayerData as a named subclass with no members of its own.
 */
namespace ETModel.Common.Utls
{
    public class PlayerData_ConfigSO : ConfigSO<PlayerData>
    {
    }
}
