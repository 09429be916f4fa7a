/*
 * At start, gives the main camera per-layer culling distances: each of the 32 layers draws objects
 * only within 50 units, except layer 8 at 1600 and layers 14 and 21 at 200.
 */
using UnityEngine;

namespace ETModel.Encore
{
    public class LayerCullDistances : MonoBehaviour
    {
        void Start()
        {
            float[] distances = new float[32];

            // 设置未定义的层距离为50米
            for (int i = 0; i < distances.Length; i++)
            {
                distances[i] = 50; // 假设最大距离是50米
            }

            // 为特定层设置距离
            distances[8] = 1600;
            distances[14] = 200;
            distances[21] = 200;

            Camera mainCamera = Camera.main; // 获取主相机
            mainCamera.layerCullDistances = distances; // 设置层级裁剪距离
        }
    }
}
