/*
 * Closes the generic ConfigSO over SkinData as a named subclass with no members of its own.
 */
namespace ETModel.Common.Utls
{
    public class SkinData_ConfigSO : ConfigSO<SkinData>
    {
    }
}
