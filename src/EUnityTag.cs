/*
 * Holds tag name strings as constants so tag checks share one spelling.
 */
namespace ETModel
{
   static public class EUnityTag
    {
        public const string Item = "Item";
        public const string Enemy = "Enemy";
    }
}
