/*
 * Lists motion states, with None as the zero default before Idle and Run.
 */
namespace ETModel
{
    public enum MotionType
    {
        None,
        Idle,
        Run
    }
}
