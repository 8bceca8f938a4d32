using System.Linq;
using Facebook.Unity;
using UnityEngine;
using Xunit;
using static Builders;

// The Facebook page: Social on the SceneManager, and its buttons to connect, post (paying a coin), invite and
// log out, each tapped in its own rect.
public class FacebookTests : GameTest
{
	Social social;
	FacebookSimpleAction toggle;
	Texture connected = new Texture2D(8, 8, TextureFormat.RGBA32, false), disconnected = new Texture2D(8, 8, TextureFormat.RGBA32, false);

	static FacebookSimpleAction facebookButton(GameObject s, string name, float x)
	{
		GameObject go = child(s, name);
		go.AddComponent<TouchGesture>().area = go.AddComponent<DropAreaRect>();
		go.GetComponent<DropAreaRect>().rect = new Rect(x, 0, 100, 100);
		FacebookSimpleAction action = go.AddComponent<FacebookSimpleAction>();
		action.reactOnTouchDirectly = true;
		action.link = "https://babycare.example.org/app";
		action.image = "https://babycare.example.org/icon.png";
		return action;
	}

	void page(GameObject s)
	{
		facebookButton(s, "connect", 0).connect = true;
		FacebookSimpleAction post = facebookButton(s, "post", 200);
		post.post = true;
		post.coins = child(s, "coins").AddComponent<TextMonitor>();
		post.coins.gameObject.AddComponent<TMPro.TextMeshProUGUI>();
		post.coins.startSize = post.coins.endSize = 36;
		facebookButton(s, "invite", 400).invite = true;
		toggle = facebookButton(s, "toggle", 600);
		toggle.connect = toggle.disconnectWhenConnected = true;
		toggle.gameObject.AddComponent<MeshRenderer>();
		toggle.defaultImage = connected;
		toggle.loggedOutDefaultImage = disconnected;
	}

	int coins { get { return (MySceneManager.getCurrent().data["objects"].data as ObjectsData).winCoins; } }
	int posts(bool success) { return lines().Count(l => l == "POST: " + success + " 1"); }

	[Fact]
	public void J47_LoggedOutFacebookGivesNothingAndLoggedInAPostPaysACoin()
	{
		startGame("facebook", page, root => social = service<Social>(root, "social"));
		tap(new Vector2(50, 50));
		tap(new Vector2(250, 50));
		Assert.False(FB.IsLoggedIn);
		Assert.Equal(new[] { 1, 0 }, new[] { posts(false), coins });

		FB.testLogIn("user_friends");
		tap(new Vector2(250, 50));
		Assert.Equal(new[] { 1, 1 }, new[] { posts(true), coins });
		bool? invited = null;
		social.invite(toggle.link, toggle.image, r => invited = r);
		Host.frame();
		Assert.True(invited);

		Host.frame();
		Assert.Same(connected, toggle.GetComponent<Renderer>().material.mainTexture);
		tap(new Vector2(650, 50));
		Assert.False(FB.IsLoggedIn);
		Assert.Same(disconnected, toggle.GetComponent<Renderer>().material.mainTexture);
		tap(new Vector2(250, 50));
		Assert.Equal(new[] { 2, 1 }, new[] { posts(false), coins });
		Assert.Equal(0, Host.coroutines(social));
	}
}
