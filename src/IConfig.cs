/*
 * Requires every config record to expose a readable and writable long Id.
 */
namespace ETModel
{
    public interface IConfig
    {
        long Id { get; set; }
    }
}
