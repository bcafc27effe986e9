// Stand-in for the Unity engine, not Unity: the video clips and players that the game calls; nothing is played.
namespace UnityEngine.Video;

public class VideoClip : Object { }

public class VideoPlayer : Behaviour
{
    public VideoClip clip;
    public bool isPrepared { get; private set; }
    public bool isPlaying { get; private set; }

    public void Prepare() { isPrepared = clip != null; }

    public void Play() { isPlaying = true; }

    public void Stop() { isPlaying = false; }
}
