/*
 * Both enums reserve -1 for None; block types count up from zero.
 */
namespace ETModel.Encore
{
    public enum EBlockType
    {
        None = -1,
        B变色 = 0,
        T推 = 1,
        C吃 = 2,
    }
    public enum EEncoreType
    {
        None = -1,

    }

}
