// Stand-in for Cinemachine (namespace Cinemachine) (camera rig replaced; see README): virtual cameras keep their settings; they do not drive the Camera.
using UnityEngine;

namespace Cinemachine
{
    public struct LensSettings
    {
        public float Dutch;
    }

    public abstract class CinemachineComponentBase : MonoBehaviour { }

    public class CinemachineFramingTransposer : CinemachineComponentBase
    {
        public float m_CameraDistance = 10f;
    }

    public abstract class CinemachineVirtualCameraBase : MonoBehaviour { }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
    {
        public LensSettings m_Lens;

        // The camera's pipeline stage of type T, made on first request (Unity keeps it on a hidden child).
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase
        {
            var c = GetComponentInChildren<T>(true);
            return c ? c : gameObject.AddComponent<T>();
        }
    }
}
