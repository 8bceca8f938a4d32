// Stand-in for the MediaPlayerCtrl video player (a device decoder): a video of no length, so OnEnd follows Play.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public delegate void VideoEnd();
	public event VideoEnd OnEnd;

	bool playing;

	public void Play() { playing = true; }
	public void Stop() { playing = false; }

	void Update()
	{
		if (!playing) return;
		playing = false;
		if (OnEnd != null) OnEnd();
	}
}
