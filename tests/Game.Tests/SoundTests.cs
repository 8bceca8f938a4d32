/*
 * Tests the intro scene's hand-off from its video to the menu, the menu music's move from intro,
 * through an optional bridge, to a loop, and the room's choice between day and night tracks. Each
 * test builds its objects in a callback given to startGame or Host.scene. It then advances
 * simulated frames with Host.frames and checks which AudioSources are playing. A scene that is
 * swapped to later is registered with Host.scene before startGame is called.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using static Builders;

// The intro scene (its video with the sound, then the menu) and the menu's music: an intro, a bridge and a loop.
public class IntroTests : GameTest
{
	/// <summary>
	/// Adds a child holding an AudioSource whose clip is a test clip with this name and this length
	/// in seconds.
	/// </summary>
	static AudioSource track(GameObject parent, string name, float length)
	{
		AudioSource source = child(parent, name).AddComponent<AudioSource>();
		source.clip = Host.audioClip(name, length);
		return source;
	}

	[Fact]
	public void J52_TheIntroVideoPlaysWithItsSoundThenTheMenuPlaysItsIntroAndLoop()
	{
		AudioSource sound = null;
		AudioLoop music = null;
		// The menu is registered before the game starts, so that the swap to "menu" at the end of
		// the video has a scene to build.
		Host.scene("menu", () => scene("menu", s =>
		{
			music = s.AddComponent<AudioLoop>();
			music.introClip = track(s, "intro", 4);
			music.interleaveClip = track(s, "bridge", 1);
			music.loopClip = track(s, "loop", 8);
			music.loopClip.loop = true;
			// The music is given the intro's length in samples, which is the whole of the 4-second
			// clip.
			music.introSamples = music.introClip.clip.samples;
		}));
		startGame("intro", s =>
		{
			s.AddComponent<SwapSceneAfterTouch>().sceneName = "menu";
			GameObject video = child(s, "video");
			video.AddComponent<MediaPlayerCtrl>().m_bAutoPlay = false;
			video.AddComponent<AudioVideoPlay>();
			video.AddComponent<SwapAfterVideo>();
			sound = video.AddComponent<AudioSource>();
			sound.clip = Host.audioClip("intro video", 10);
		});
		// Waits up to 5 frames for the video's sound to begin, so the assert does not rely on the
		// exact frame it starts.
		for (int i = 0; i < 5 && !sound.isPlaying; i++) Host.frame();
		Assert.True(sound.isPlaying);
		Host.frames(10);
		Assert.Equal("menu", MySceneManager.getCurrent().sceneName);

		// 10 frames of 0.25 s make 2.5 s, which is still inside the 4-second intro, so only the
		// intro may be playing.
		Host.frames(10, 0.25f);
		Assert.True(music.introClip.isPlaying && !music.loopClip.isPlaying);
		// 24 more frames add 6 s, for 8.5 s in all. That is past the 4 s intro and the 1 s bridge,
		// so the loop must have taken over.
		Host.frames(24, 0.25f);
		Assert.False(music.introClip.isPlaying);
		Assert.True(music.loopClip.isPlaying);
		Assert.Equal(new[] { 0f, 0f, 1f }, new[] { music.introClip.volume, music.interleaveClip.volume, music.loopClip.volume });
	}

	[Fact]
	public void J52_MusicWithNoBridgeGoesFromItsWholeIntroStraightToTheLoop()
	{
		AudioLoop music = null;
		startGame("menu", s =>
		{
			music = s.AddComponent<AudioLoop>();
			music.introClip = track(s, "intro", 4);
			music.loopClip = track(s, "loop", 8);
		});
		// 22 frames of 0.25 s make 5.5 s of test time, and the intro is still expected to play
		// alone. Four more frames (1 s) and the loop must have replaced it.
		Host.frames(22, 0.25f);
		Assert.True(music.introClip.isPlaying && !music.loopClip.isPlaying);
		Host.frames(4, 0.25f);
		Assert.False(music.introClip.isPlaying);
		Assert.True(music.loopClip.isPlaying);
	}
}

// The room's background music: two day tracks and two night tracks.
public class BackgroundMusicTests : RoomTest
{
	BackgroundAudio background;

	/// <summary>
	/// Scene builder for the room's music: a BackgroundAudio with a wait and pause of 1, driven by
	/// the room, with two day and two night tracks of 3 s each.
	/// </summary>
	void music(GameObject s)
	{
		background = child(s, "background music").AddComponent<BackgroundAudio>();
		background.children = room;
		background.wait = background.pause = 1;
		background.clips = new[] { "day 1", "day 2" }.Select(n => track(background.gameObject, n)).ToArray();
		background.nightClips = new[] { "night 1", "night 2" }.Select(n => track(background.gameObject, n)).ToArray();
	}

	static AudioSource track(GameObject parent, string name)
	{
		AudioSource source = child(parent, name).AddComponent<AudioSource>();
		source.clip = Host.audioClip(name, 3);
		return source;
	}

	/// <summary>
	/// Clip names of the day and night sources that are playing right now.
	/// </summary>
	string[] playing() { return background.clips.Concat(background.nightClips).Where(a => a.isPlaying).Select(a => a.clip.name).ToArray(); }

	[Fact]
	public void J52_ByDayOnlyDayTracksPlayAndNoneWithTheMusicOff()
	{
		enterRoom(true, 12, music);
		// 40 checks, each 5 frames of 0.1 s apart, cover 20 s, which is several 3-second tracks
		// with their waits and pauses. No night name may appear at any check.
		for (int i = 0; i < 40; i++)
		{
			Host.frames(5, 0.1f);
			Assert.DoesNotContain(playing(), n => n.StartsWith("night"));
		}
		// At least one day track must be playing at the end, so the quiet is not simply silence.
		Assert.Contains(background.clips, a => a.isPlaying);

		// Enters the room again with withMusic turned off in the game data. After 6 s no track at
		// all may be playing.
		enterRoom(true, 12, music, d => (d["game"].data as GameData).withMusic = false);
		Host.frames(60, 0.1f);
		Assert.Empty(playing());
	}
}
