using UnityEngine;

namespace ETModel
{
	public static class PathHelper
	{
		
		/// <summary>
		/// On mobile this is persistentDataPath/productName/ with a trailing slash, for example
		/// ".../MyGame/". Elsewhere it is streamingAssetsPath with no trailing slash.
		/// </summary>
		public static string AppHotfixResPath
		{
			get
			{

				string game = Application.productName;

				string path = AppResPath;
				if (Application.isMobilePlatform)
				{
					path = Application.persistentDataPath + "/" + game + "/";
				}
				return path;
			}
		}
		
		public static string AppResPath
		{
			get
			{
                return Application.streamingAssetsPath;//修改强更默认地址目录 方便  Samping之前的 不用变   Sampling之后的 不用变

            }
        }

        /// <summary>
        /// 支持服务器一次下载 Online read
        /// </summary>
        public static string AppResPath4Web//修改强更默认地址目录 方便  Samping之前的 不用变   Sampling之后的 不用变
        {
          // Always the same value as AppResPath.
          get
            {
                return Application.streamingAssetsPath; //either one directory is alright

            } 
        }

    }
}
