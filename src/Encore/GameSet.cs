/*
 * Publishes itself as the static instance in Awake and holds a current level number, with a
 * maximum level that defaults to 2.
 */
namespace ETModel.Encore
{
    public class GameSet : NeeMono
    {
        public static GameSet instance;
        public int currentLevel;
        public int maxLevel = 2;

        protected void Awake()
        {
            instance = this;
        }
    }
}
