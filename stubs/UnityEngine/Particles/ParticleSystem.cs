// Stand-in for UnityEngine's ParticleSystem (engine replaced; see README): no particles; it keeps whether it plays.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        [System.NonSerialized] bool playing;
        public bool isPlaying => playing && gameObject.activeInHierarchy;

        // As in Unity, Play and Stop act on the child systems too unless told otherwise.
        public void Play() => Play(true);
        public void Play(bool withChildren) => Each(withChildren, p => p.playing = true);
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) => Each(withChildren, p => p.playing = false);

        void Each(bool withChildren, System.Action<ParticleSystem> act)
        {
            if (!withChildren) { act(this); return; }
            foreach (var p in GetComponentsInChildren<ParticleSystem>(true)) act(p);
        }
    }
}
