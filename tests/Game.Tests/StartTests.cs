/*
 * Checks scene swapping. The splash fades in, and a back action fades it out and replaces it with
 * the menu. Loading the room then destroys the menu and any object made while the menu was built,
 * while the data and back stack stay the same instances. Also checks DisableOnPlatform against the
 * simulated platform, and that a second load asked for during a first one is the one that ends up
 * current.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
	/// <summary>
	/// Gives a scene a FullscreenFade driven by a 1-second FadeScene, and returns the fade so the
	/// test can read its factor.
	/// </summary>
	static FullscreenFade fades(GameObject scene)
	{
		FullscreenFade fade = scene.AddComponent<FullscreenFade>();
		FadeScene action = scene.AddComponent<FadeScene>();
		action.fadeEffect = fade;
		action.fadeTime = 1f;
		return fade;
	}

	[Fact]
	public void J01_TheFirstSceneSwapsInAndTheNextScenesReplaceIt()
	{
		GameObject prop = null;
		// The prop is made inside the menu's builder, so its destruction on the room load shows
		// that objects made with the menu go with it.
		Host.scene("menu", () => { scene("menu", s => fades(s)); prop = new GameObject("menu prop"); });
		Host.scene("room", () => scene("room", s => fades(s)));
		FullscreenFade splashFade = null;
		GoBackAction goBack = null;
		startGame("splash", s =>
		{
			splashFade = fades(s);
			goBack = new GameObject("back").AddComponent<GoBackAction>();
			goBack.transform.parent = s.transform;
			goBack.sceneName = "menu";
		});
		// The splash starts almost fully faded (factor above 0.9) and is clear after 40 frames.
		Assert.True(splashFade.factor > 0.9f);
		Host.frames(40);
		Assert.Equal(0f, splashFade.factor);
		SwapScene splash = MySceneManager.getCurrent();
		Data data = splash.data;
		BackStack backStack = splash.backStack;

		goBack.SendMessage("ActionSelected");
		Host.frames(10);
		// 10 frames after the back action the splash is fading out again.
		Assert.True(splashFade.factor > 0f);
		Host.frames(80);
		SwapScene menu = MySceneManager.getCurrent();
		// Unity's == treats a destroyed object as null, so this checks that the splash was
		// destroyed.
		Assert.True(splash == null);
		Assert.Equal("menu", menu.sceneName);
		Assert.Equal(0f, menu.GetComponent<FullscreenFade>().factor);

		menu.manager.loadScene("room");
		Host.frames(90);
		Assert.Equal("room", MySceneManager.getCurrent().sceneName);
		Assert.True(menu == null && prop == null);
		Assert.Same(data, MySceneManager.getCurrent().data);
		Assert.Same(backStack, MySceneManager.getCurrent().backStack);
	}

	[Fact]
	public void J01_AnObjectOfTheSceneIsOffOnlyOnItsPlatform()
	{
		// On a simulated iPhone only the object marked for IOS is switched off.
		Host.platform(RuntimePlatform.IPhonePlayer);
		GameObject android = null, ios = null;
		startGame("splash", s =>
		{
			(android = new GameObject("android hint")).AddComponent<DisableOnPlatform>().platform = DisableOnPlatform.Platform.Android;
			(ios = new GameObject("ios hint")).AddComponent<DisableOnPlatform>().platform = DisableOnPlatform.Platform.IOS;
		});
		Host.frame();
		Assert.True(android.activeSelf);
		Assert.False(ios.activeSelf);
	}

	[Fact]
	public void J01_ASceneAskedForWhileTheLastOneIsLoadingLoadsToo()
	{
		Host.scene("menu", () => scene("menu", null));
		Host.scene("room", () => scene("room", null));
		MySceneManager manager = startGame("splash");
		// The room is asked for straight after the menu, before the menu has loaded, and it must
		// be current after 10 frames.
		manager.loadScene("menu");
		manager.loadScene("room");
		Host.frames(10);
		Assert.Equal("room", MySceneManager.getCurrent().sceneName);
	}
}
