/*
 * Static holder for Encore sound key constants, parallel to the SoundType class.
 */
namespace ETModel.Encore
{
    public static class SoundTypeEncore
    {
        public const string test = "";
    }
}
