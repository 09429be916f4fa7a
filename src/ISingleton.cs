namespace ETModel
{
    /// <summary>
    /// Marks a manager that Game keeps in its registry, one per simple type name.
    /// </summary>
    public interface ISingleton
    {
    }
}
