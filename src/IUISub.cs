using UnityEngine;

namespace ETModel
{
    /// <summary>
    /// Main comes from ISub, so each window sub refers back to an IUIMain.
    /// </summary>
    public interface IUISub : ISub<IUIMain>
    {
        /// <summary>
        /// 显示中
        /// </summary>
        void OnShowing();

        /// <summary>
        /// 关闭中
        /// </summary>
        void OnClosing();

        /// <summary> 
        /// 显示完毕
        /// </summary>
        void OnShowed();

        /// <summary>
        /// 关闭完毕
        /// </summary>
        void OnClosed();
    }
}
