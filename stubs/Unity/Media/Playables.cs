// Stand-in for the Unity engine's video and timeline players (VideoPlayer, PlayableDirector): nothing is shown; a
// director's time runs on the game clock while it plays and it stops by itself at the end of its asset.
namespace UnityEngine.Video
{
    public class VideoClip : Object { }

    public class VideoPlayer : Behaviour
    {
        [field: SerializeField] public VideoClip clip { get; set; }
    }
}

namespace UnityEngine.Playables
{
    public enum PlayState { Paused, Playing }

    public class PlayableAsset : ScriptableObject
    {
        // Set by the host when it makes a placeholder timeline.
        public virtual double duration { get; set; }
    }

    public class PlayableDirector : Behaviour
    {
        [field: SerializeField] public PlayableAsset playableAsset { get; set; }
        public double time { get; set; }
        public PlayState state { get; private set; }

        public void Play() => state = PlayState.Playing;
        public void Pause() => state = PlayState.Paused;

        void Update()
        {
            if (state != PlayState.Playing) return;
            time += Time.deltaTime;
            if (playableAsset == null || time >= playableAsset.duration)
            {
                state = PlayState.Paused;
                time = 0;
            }
        }
    }
}
