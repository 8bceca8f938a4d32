/*
 * Builds a shop corner inside a room and checks buying with coins, buying premium and restoring
 * purchases. shop() wires a ShopLoader to the corner, a catalogue in buy mode with three items,
 * and two BuyAction buttons that act on that catalogue and show the refused box when a purchase
 * fails. buy() opens the catalogue on an item and taps one of those buttons. saved() reads the
 * result back through a new Data component. shop() and restoreButton() each call shopPrefab()
 * first, so the "shop" prefab is registered before either set-up runs.
 */
using System.Collections.Generic;
using System.Linq;
using Prime31;
using UnityEngine;
using Xunit;
using static Builders;

// The shop corner of the room: the camera's way there with its ShopLoader, a catalogue of a rattle and a duck for
// coins and premium for money, a buy button for each, and the "shop" prefab with billing's entries.
public class ShopTests : MiniGameTest
{
	ObjectViewer catalogue;
	PlayAnimation toShop;
	TextBoxShower refused;

	internal static void shopPrefab()
	{
		Host.prefab("shop", go =>
		{
			// The "objects" key here is the same key that saved() and the tests read ObjectsData
			// from.
			go.AddComponent<Shop>().objectsDataString = "objects";
			foreach (string id in new[] { "premium", "rattle", "duck" })
			{
				ShopEntry entry = child(go, id).AddComponent<ShopEntry>();
				entry.index = id;
				// Each entry's store id is the shared prefix plus its index, and the first test
				// expects the loaded premium title to equal exactly that string.
				entry.androidId = "com.babycare." + id;
			}
		});
	}

	// The restore purchases option, tapped in the top left corner, with its box for a failed restore.
	internal static ChangeOptions restoreButton(GameObject s)
	{
		shopPrefab();
		// The rect spans 0 to 200 across and 0 to 100 down, so the restore test's tap at (100, 50)
		// lands in its centre.
		ChangeOptions restore = actionButton(s, "restore", new Rect(0, 0, 200, 100)).AddComponent<ChangeOptions>();
		restore.scene = s.GetComponent<SwapScene>();
		restore.restorePurchases = true;
		restore.retrieveBox = box(s, "failed");
		return restore;
	}

	void shop(GameObject s)
	{
		shopPrefab();
		GameObject corner = child(s, "shop");
		toShop = way(s, corner, cameraRotation());
		corner.AddComponent<ShopLoader>().scene = scene;
		catalogue = objectButton(child(s, "shop bar").AddComponent<BarDragInfo>(), "catalogue", new Rect(14, 200, 100, 100), InputHighlighterButton.DraggingType.Object);
		catalogue.buyMode = true;
		ReorderableListBoxCollider list = catalogue.GetComponent<ReorderableListBoxCollider>();
		item(list, "rattle").coinPrice = 60;
		item(list, "duck").coinPrice = 80;
		item(list, "premium").premiumMode = true;
		refused = box(s, "refused");
		List<InputObject> inputs = new List<InputObject>();
		foreach (bool coins in new[] { true, false })
		{
			// The coin button sits at x 900 and the money button at x 1100, both 150 wide and 80
			// tall from y 20, so buy() taps their centres: 975 or 1175 across, 60 down.
			GameObject buy = actionButton(s, coins ? "buy with coins" : "buy", new Rect(coins ? 900 : 1100, 20, 150, 80));
			BuyAction action = buy.AddComponent<BuyAction>();
			action.scene = s.GetComponent<SwapScene>();
			action.viewers = new[] { catalogue };
			action.textBox = refused;
			action.withCoins = coins;
			inputs.Add(buy.GetComponent<InputObject>());
		}
		// The two buy buttons are listed first, ahead of the catalogue's own inputs.
		catalogue.permanentInputs = inputs.Concat(catalogue.GetComponents<InputObject>()).ToArray();
	}

	// The catalogue opened on this item, and one of the buy buttons tapped.
	void buy(string item, bool coins)
	{
		browse(catalogue, item);
		tap(new Vector2(coins ? 975 : 1175, 60));
		Host.frames(5);
	}

	ObjectsData saved()
	{
		Data fresh = null;
		Host.build(() => fresh = new GameObject("fresh").AddComponent<Data>());
		return fresh["objects"].data as ObjectsData;
	}

	[Fact]
	public void J46_TheShopFillsItsPricesAndSellsForCoinsAndPremiumOnlyOncePaid()
	{
		// The room starts with 100 won coins. The rattle at 60 leaves usedCoins at 60, and the
		// duck at 80 would bring the total to 140, so it is refused and usedCoins stays at 60.
		enterRoom(true, 12, shop, d => (d["objects"].data as ObjectsData).winCoins = 100);
		toShop.act();
		Host.frames(30);
		Assert.Equal("com.babycare.premium", scene.shop["premium"].title);

		buy("rattle", true);
		Assert.Equal(new[] { 100, 60 }, new[] { saved().winCoins, saved().usedCoins });
		Assert.Equal(1, saved().buyed["rattle"]);
		buy("duck", true);
		Assert.True(refused.gui.enabled);
		tap(new Vector2(640, 360));
		Assert.Equal(60, saved().usedCoins);

		buy("premium", false);
		Assert.True(refused.gui.enabled);
		tap(new Vector2(640, 360));
		Assert.False(saved().premium);
		// Premium is refused until a purchase of its store id is recorded, and the same tap then
		// sets premium without showing the refused box.
		IAP.testRecordPurchase("com.babycare.premium");
		buy("premium", false);
		Assert.False(refused.gui.enabled);
		Assert.True(saved().premium);
	}

	[Fact]
	public void J46_RestoreBringsBackAPaidPremiumOnANewInstallAndNothingUnpaid()
	{
		ChangeOptions restore = null;
		IAP.testRecordPurchase("com.babycare.premium");
		startGame("options", s => restore = restoreButton(s));
		tap(new Vector2(100, 50));
		Host.frames(5);
		Assert.False(restore.retrieveBox.gui.enabled);
		ObjectsData objects = restore.scene.data["objects"].data as ObjectsData;
		Assert.True(objects.premium);
		Assert.Equal(new[] { "premium" }, objects.buyed.Keys);
	}
}
