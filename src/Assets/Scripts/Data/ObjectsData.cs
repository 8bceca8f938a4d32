/*
 * Keeps the shop and inventory counts as one saved block. While playing, the per-object counts
 * live on the ObjectViewerInfo entries in objects. For saving, the counts are held in the owned,
 * selected and inserted dictionaries, keyed by the object's index. On save, dataStream rebuilds
 * those dictionaries from the entries first; after a load, loadObjects copies them back onto the
 * entries.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

// The player's objects and coins: the coins earned and spent, what was bought in the shop (premium only from a
// purchase), how many of each object are owned, selected and inserted, the gifts waiting, and the helps seen.
public class ObjectsData : BaseData
{
	public string premiumElement = "premium";

	public int winCoins;
	public int usedCoins;
	public bool premium;
	public bool premiumInserted;
	public Dictionary<string, int> buyed = new Dictionary<string, int>();
	public Dictionary<string, int> owned = new Dictionary<string, int>();
	protected Dictionary<string, int> selected = new Dictionary<string, int>();
	protected Dictionary<string, int> inserted = new Dictionary<string, int>();
	public List<ObjectViewerInfo> objects = new List<ObjectViewerInfo>();
	public List<string> gifts = new List<string>();
	public DateTime date = DateTime.Now;
	public int extraGifts;
	public int extraGiftsFromPointsGiven;
	public bool helpSlidesDone;
	public bool helpCarDone;
	public bool helpCarpetDone;
	public bool helpCrawlDone;
	public bool helpHighChairDone;

	public int unusedCoins
	{
		get { return winCoins - usedCoins; }
	}

	protected static string productOf(ObjectViewerInfo info)
	{
		// Objects that share a productName draw on one purchase count; an empty productName falls
		// back to the object's own index.
		return info.productName != string.Empty ? info.productName : info.index;
	}

	protected static int count(Dictionary<string, int> d, string key)
	{
		int n;
		return d.TryGetValue(key, out n) ? n : 0;
	}

	// Records a purchase (or a restored one) of a shop element.
	public void buyElement(string element, bool restoring, bool? oldPremium, bool consumable, int quantity = 1)
	{
		if (element == premiumElement)
			premium = true;
		// Consumables add up, so buying 3 with 2 held gives 5. Other elements keep the larger
		// count, so recording 1 again leaves 1, not 2.
		buyed[element] = consumable ? count(buyed, element) + quantity : Mathf.Max(count(buyed, element), quantity);
		change();
	}

	public void consumeObject(ObjectViewerInfo info)
	{
		string product = productOf(info);
		// The guard keeps the count from going below zero.
		if (count(buyed, product) > 0)
			buyed[product]--;
		info.buyed = false;
		change();
	}

	// Gives the objects of the scene the counts saved for them.
	public void loadObjects()
	{
		foreach (ObjectViewerInfo info in objects)
		{
			info.ownedObjects = count(owned, info.index);
			info.selectedObjects = count(selected, info.index);
			info.insertedObjects = count(inserted, info.index);
			// The count is capped per object, so 5 bought with a maximumObjects of 3 shows 3.
			info.buyedObjects = Mathf.Min(count(buyed, productOf(info)), info.maximumObjects);
		}
	}

	protected void collectObjects()
	{
		// If objects is empty, this returns at once. Saving then keeps the counts loaded earlier
		// instead of clearing them.
		if (objects.Count == 0)
			return;
		owned = new Dictionary<string, int>();
		selected = new Dictionary<string, int>();
		inserted = new Dictionary<string, int>();
		foreach (ObjectViewerInfo info in objects)
		{
			if (info == null)
				continue;
			if (info.ownedObjects > 0)
				owned[info.index] = info.ownedObjects;
			if (info.selectedObjects > 0)
				selected[info.index] = info.selectedObjects;
			if (info.insertedObjects > 0)
				inserted[info.index] = info.insertedObjects;
		}
	}

	protected override void dataStream()
	{
		// This only runs when saving, so the dictionaries written below carry the live counts.
		if (!loading)
			collectObjects();
		dataInt(ref winCoins, "winCoins");
		dataInt(ref usedCoins, "usedCoins");
		dataBool(ref premium, "premium");
		dataBool(ref premiumInserted, "premiumInserted");
		dataIntDictionary(ref buyed, "buyed");
		dataIntDictionary(ref owned, "owned");
		dataIntDictionary(ref selected, "selected");
		dataIntDictionary(ref inserted, "inserted");
		string[] giftArray = gifts.ToArray();
		dataStringArray(ref giftArray, "gifts");
		gifts = new List<string>(giftArray);
		dataDateTime(ref date, "date");
		dataInt(ref extraGifts, "extraGifts");
		dataInt(ref extraGiftsFromPointsGiven, "extraGiftsFromPointsGiven");
		dataBool(ref helpSlidesDone, "helpSlidesDone");
		dataBool(ref helpCarDone, "helpCarDone");
		dataBool(ref helpCarpetDone, "helpCarpetDone");
		dataBool(ref helpCrawlDone, "helpCrawlDone");
		dataBool(ref helpHighChairDone, "helpHighChairDone");
	}
}
