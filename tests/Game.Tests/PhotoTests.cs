/*
 * Checks that the room's photo button shows its premium box until a premium purchase is recorded.
 * After the purchase, each tap adds one jpg under the save folder's MyImages and leaves no
 * ShotManager behind. room builds the scene that the test starts: a main camera, a "shot camera"
 * prefab and the button wired to both, plus the shop's restore button.
 */
using System.IO;
using System.Threading;
using Prime31;
using UnityEngine;
using Xunit;
using static Builders;

// The photo button of the room, its premium box, the restore option, and the "shot camera" prefab: a camera with
// the shutter (ShotManager and its video) and the picture's frame (Reference 15).
public class PhotoTests : GameTest
{
	TextBoxShower premiumBox;

	void room(GameObject s)
	{
		Camera main = child(s, "main camera").AddComponent<Camera>();
		GameObject prefab = Host.prefab("shot camera", go =>
		{
			go.AddComponent<Camera>();
			ShotManager shutter = child(go, "shutter").AddComponent<ShotManager>();
			shutter.gameObject.AddComponent<MeshRenderer>().enabled = false;
			shutter.shotCamera = go.GetComponent<Camera>();
			child(go, "picture").AddComponent<Reference>().reference = 15;
			go.transform.Find("picture").gameObject.AddComponent<MeshRenderer>();
		});
		ButtonShot shot = button(s, "photo", new Rect(1180, 20, 80, 80)).gameObject.AddComponent<ButtonShot>();
		shot.shotCamera = main;
		shot.showShotCamera = prefab.GetComponent<Camera>();
		// premiumBox is kept in a field so the test can check whether its gui is enabled after a
		// tap.
		shot.box = premiumBox = box(s, "premium box");
		ShopTests.restoreButton(s);
	}

	/// <summary>
	/// Counts the jpg files anywhere under folder/MyImages, and returns 0 while that directory does
	/// not exist, so the first check holds before any shot is taken.
	/// </summary>
	static int pictures(string folder)
	{
		string album = Path.Combine(folder, "MyImages");
		return Directory.Exists(album) ? Directory.GetFiles(album, "*.jpg", SearchOption.AllDirectories).Length : 0;
	}

	[Fact]
	public void J51_APhotoNeedsPremiumAndEachShotWritesAPictureAndRemovesItsCamera()
	{
		startGame("room", room);
		tap(new Vector2(1220, 60));
		Assert.True(premiumBox.gui.enabled);
		Assert.Equal(0, pictures(folder));
		// Before the purchase no ShotManager exists, since the prefab's shutter lives only in the
		// prefab.
		Assert.Empty(Object.FindObjectsOfType<ShotManager>());
		tap(new Vector2(640, 360));

		IAP.testRecordPurchase("com.babycare.premium");
		tap(new Vector2(100, 50));
		for (int i = 1; i <= 2; i++)
		{
			// Sleeps to 50 ms past the next whole second; at 300 ms it sleeps 750 ms. DateTime's
			// Millisecond is 0 to 999, so the wait is 51 to 1050 ms and never negative, and the
			// two shots fall in different clock seconds.
			Thread.Sleep(1050 - System.DateTime.Now.Millisecond);
			tap(new Vector2(1220, 60));
			Host.frames(20);
			Assert.False(premiumBox.gui.enabled);
			// The count grows by one on each pass, so the second shot adds a file rather than
			// replacing the first.
			Assert.Equal(i, pictures(folder));
			Assert.Empty(Object.FindObjectsOfType<ShotManager>());
		}
	}
}
