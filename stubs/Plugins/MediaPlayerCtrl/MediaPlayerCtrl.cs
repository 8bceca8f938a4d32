// Stand-in for the MediaPlayerCtrl video player (a device decoder): a video of no length, so OnEnd follows Play;
// it plays on start when m_bAutoPlay is set, as the plugin does by default.
using UnityEngine;

public class MediaPlayerCtrl : MonoBehaviour
{
	public delegate void VideoEnd();
	public event VideoEnd OnEnd;

	public bool m_bAutoPlay = true;
	bool playing;

	void Start() { if (m_bAutoPlay) Play(); }

	public void Play() { playing = true; }
	public void Stop() { playing = false; }

	void Update()
	{
		if (!playing) return;
		playing = false;
		if (OnEnd != null) OnEnd();
	}
}
