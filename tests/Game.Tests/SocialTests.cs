/*
 * Two page tests built in code. FacebookTests puts four FacebookSimpleAction buttons side by side
 * and follows the login state: each post attempt writes a log line with its result and adds a coin
 * only while logged in, and the toggle swaps its texture as the state changes. LeaderboardTests
 * ties three rows to one UpdaterWaiterLeaderboard, which is reached through a BookText page and an
 * Updater. It then checks that the rows stay empty behind the error sign before sign-in, and that
 * they re-rank after a score changes.
 */
using System.Linq;
using Facebook.Unity;
using Prime31;
using UnityEngine;
using Xunit;
using static Builders;

// The Facebook page: Social on the SceneManager, and its buttons to connect, post (paying a coin), invite and
// log out, each tapped in its own rect.
public class FacebookTests : GameTest
{
	Social social;
	FacebookSimpleAction toggle;
	/// <summary>
	/// These are two distinct textures, so Assert.Same can tell which one the toggle's material is
	/// showing.
	/// </summary>
	Texture connected = new Texture2D(8, 8, TextureFormat.RGBA32, false), disconnected = new Texture2D(8, 8, TextureFormat.RGBA32, false);

	static FacebookSimpleAction facebookButton(GameObject s, string name, float x)
	{
		GameObject go = child(s, name);
		go.AddComponent<TouchGesture>().area = go.AddComponent<DropAreaRect>();
		// The buttons are 100 square at x 0, 200, 400 and 600 along the top, so taps at (50, 50),
		// (250, 50) and (650, 50) hit connect, post and toggle.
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
		post.coins = monitor(s, "coins");
		facebookButton(s, "invite", 400).invite = true;
		toggle = facebookButton(s, "toggle", 600);
		// With disconnectWhenConnected also set, tapping this button while logged in logs out, as
		// the test checks.
		toggle.connect = toggle.disconnectWhenConnected = true;
		toggle.gameObject.AddComponent<MeshRenderer>();
		toggle.defaultImage = connected;
		toggle.loggedOutDefaultImage = disconnected;
	}

	int coins { get { return (MySceneManager.getCurrent().data["objects"].data as ObjectsData).winCoins; } }
	/// <summary>
	/// A bool prints as True or False, so posts(false) counts the lines that read POST: False 1.
	/// </summary>
	int posts(bool success) { return lines().Count(l => l == "POST: " + success + " 1"); }

	[Fact]
	public void J47_LoggedOutFacebookGivesNothingAndLoggedInAPostPaysACoin()
	{
		startGame("facebook", page, root => social = service<Social>(root, "social"));
		tap(new Vector2(50, 50));
		tap(new Vector2(250, 50));
		Assert.False(FB.IsLoggedIn);
		// While logged out, the connect tap leaves FB logged out, and the post tap logs one failed
		// post and pays no coin.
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
		// After the toggle logs out, a post fails again, so there is a second failed line and
		// coins stay at 1.
		Assert.Equal(new[] { 2, 1 }, new[] { posts(false), coins });
		Assert.Equal(0, Host.coroutines(social));
	}
}

// The leaderboard page of a book: its camera (BookText) updates the rows' waiter, and three rows of position,
// name and points under a Leaderboard that refreshes each minute, the waiter every 25 s, and an error sign.
public class LeaderboardTests : RoomTest
{
	ObjectViewer book;
	GameObject errorSign, signInHint;
	SyncronizeTextWithLeaderboard[] rows = new SyncronizeTextWithLeaderboard[3];

	void page(GameObject s)
	{
		book = objectButton(child(s, "book bar").AddComponent<BarDragInfo>(), "book", new Rect(1180, 600, 100, 100), InputHighlighterButton.DraggingType.Object);
		item(book.GetComponent<ReorderableListBoxCollider>(), "leaderboard page");
		GameObject page = child(s, "leaderboard");
		page.AddComponent<Leaderboard>().scene = scene;
		UpdaterWaiterLeaderboard waiter = page.AddComponent<UpdaterWaiterLeaderboard>();
		waiter.scene = scene;
		waiter.updateTime = 25;
		waiter.bookText = child(page, "page camera").AddComponent<BookText>();
		waiter.bookText.texture = new Texture2D(256, 256, TextureFormat.RGBA32, false);
		Updater updater = page.AddComponent<Updater>();
		updater.waiter = waiter;
		waiter.bookText.objects = new[] { updater };
		book.pages = new[] { waiter.bookText };
		errorSign = child(page, "error sign");
		signInHint = child(page, "sign in hint");
		for (int i = 0; i < rows.Length; i++)
		{
			rows[i] = child(page, "row " + (i + 1)).AddComponent<SyncronizeTextWithLeaderboard>();
			rows[i].position = i + 1;
			rows[i].waiter = waiter;
			rows[i].enableInError = new[] { errorSign };
			rows[i].enableWhenDisconnected = new[] { signInHint };
			rows[i].highlightedColor = Color.red;
			rows[i].formatters = new FontFormatterBase[3];
			for (int f = 0; f < 3; f++)
			{
				GameObject text = child(rows[i].gameObject, "text " + f);
				text.AddComponent<TMPro.TextMeshPro>();
				rows[i].formatters[f] = text.AddComponent<FontFormatterTextPro>();
			}
		}
	}

	string shown()
	{
		// Each row reads as its three texts joined by spaces, with " *" added when its first text
		// has the red highlight colour, so the signed-in player's row reads "2 Me 200 *".
		return string.Join("; ", rows.Select(r => string.Join(" ", r.formatters.Select(f => f.rawText)) + (r.formatters[0].textColor == Color.red ? " *" : "")));
	}

	[Fact]
	public void J48_TheLeaderboardShowsRankedRowsOnceSignedInAndRefreshesAfterItsTime()
	{
		PlayGameServices.testScore("general", "ann", "Ann", 300);
		PlayGameServices.testScore("general", "me", "Me", 200);
		PlayGameServices.testScore("general", "bob", "Bob", 100);
		startGame("book", s => { scene = s.GetComponent<SwapScene>(); page(s); }, root =>
		{
			PlayGames playGames = root.transform.Find("playGames").GetComponent<PlayGames>();
			playGames.clientIdGold = "babycare";
			// A size of 3 matches both the three rows and the three seeded scores.
			playGames.leaderboardSize = 3;
		});
		tap(book.GetComponent<MyButton>().position);
		Host.frames(20);
		// Scores already exist, but with no signed-in player the rows stay empty and the error
		// sign shows.
		Assert.True(errorSign.activeSelf);
		Assert.True(rows.All(r => r.formatters.All(f => f.rawText == "")));

		PlayGameServices.testSignIn("me", "Me");
		Host.frames(63, 1f);
		Assert.False(errorSign.activeSelf || signInHint.activeSelf);
		Assert.Equal("1 Ann 300; 2 Me 200 *; 3 Bob 100", shown());

		PlayGameServices.testScore("general", "bob", "Bob", 900);
		Host.frames(13, 1f);
		// Raising Bob to 900 moves him to first place and pushes Ann and Me down one place each,
		// with Me still highlighted.
		Assert.Equal("1 Bob 900; 2 Ann 300; 3 Me 200 *", shown());
	}
}
