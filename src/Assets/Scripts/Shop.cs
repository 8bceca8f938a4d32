using UnityEngine;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System;
using Prime31;

//Use buyObject for purchase an object, success says if retriving has been done.

public class Shop : MonoBehaviour {
	public string androidPublicKey;
	public string androidPublicKeyGold;
	[NonSerialized] public string cantMakePaymentsIOS;
	public string objectsDataString;


	#region in-app-variables
	protected bool operation;

	protected bool supported;
	protected string supportedError;

	protected bool completed;
	public bool success {
		get;
		protected set;
	}

	protected bool oldPremium;

	protected Dictionary<string, ShopEntry> entries;
	protected Dictionary<string, ShopEntry> ids;
	protected ObjectsData objectsData;

	public ShopEntry this [string idx] {
		get {
			if(entries.ContainsKey(idx))
				return entries[idx];
			return null;
		}
	}

	protected bool inRetrievePurchases;
	#endregion


	#region Unity-functions
	protected void Awake() {
		StartCoroutine(init());
	}

	protected IEnumerator init() {
		while(operation) {
			yield return null;
		}

		if(objectsData!=null) {
			yield break;
		}

		operation=true;
		objectsData=MySceneManager.getCurrent().data[objectsDataString].data as ObjectsData;

		//Aggiungi prodotti ai entries.
		entries=new Dictionary<string, ShopEntry>();
		ids=new Dictionary<string, ShopEntry>();
		foreach(ShopEntry entry in GetComponentsInChildren<ShopEntry>()) {
			entries[entry.normalIndex]=entry;
			foreach(string id in entry) {
				ids[id]=entry;
			}
		}

			GoogleIAB.enableLogging(true);

			GoogleIABManager.billingSupportedEvent += billingSupportedCallback;
			GoogleIABManager.billingNotSupportedEvent += billingNotSupportedCallback;
			GoogleIABManager.queryInventorySucceededEvent += androidQueryInventorySucceededEvent;
			GoogleIABManager.queryInventoryFailedEvent += androidQueryInventoryFailedEvent;
			GoogleIABManager.consumePurchaseSucceededEvent += consumePurchaseAndroidSuccess;
			GoogleIABManager.consumePurchaseFailedEvent += consumePurchaseAndroidFail;

			supported=true;
			string publicKey=androidPublicKey;
			#if GOLD
			publicKey=androidPublicKeyGold;
			#endif

			completed=false;
			IAP.init(publicKey);
			while(!completed) { yield return null; }
		operation=false;
	}
	#endregion


	#region Callbacks
	protected void billingSupportedCallback() {
		supported=true;
		completed=true;
	}

	protected void billingNotSupportedCallback(string err) {
		supported=false;
		supportedError=err;
		completed=true;
	}

	protected void purchaseCallback(List<IAPProduct> products) {
		if(products!=null) {

			foreach(IAPProduct product in products) {
				if(ids.ContainsKey(product.productId)) {
					ShopEntry element = ids[product.productId];
					element.title=product.title;
					element.price=product.price;
					element.currencyCode=product.currencyCode;
				}
			}
		}
	}

	protected void androidQueryInventorySucceededEvent( List<GooglePurchase> buy, List<GoogleSkuInfo> info ) {
		success=true;
		completed=true;
	}

	protected void androidQueryInventoryFailedEvent( string err ) {
		success=false;
		completed=true;
	}

	protected void boolCallback(bool result, string id) {
		success=result;
		completed=true;
	}

	protected void consumePurchaseAndroidSuccess(GooglePurchase googlePurchase) {
		completed=true;
	}

	protected void consumePurchaseAndroidFail(string error) {
		completed=true;
	}
	#endregion


	#region Data-functions
	public IEnumerator updateInformations(Action<bool> result) {
		yield return StartCoroutine(init());
		if(!supported) {
			result(false);
			yield break;
		}

		operation=true;

		//Prepare the array to store all the ids.
		var idArrayList=new List<string> ();
		foreach(KeyValuePair<string, ShopEntry> kvp in entries) {
			foreach(string productId in kvp.Value) {
				idArrayList.Add(productId);
			}
		}

		string[] idArray=idArrayList.ToArray();

			completed=false;
			IAP.requestProductData(idArray, idArray, purchaseCallback);
			while(!completed)
				yield return null;


		if(success) {
			objectsData.skipUpdate=true;
			oldPremium=objectsData.premium;
			objectsData.premium=false;
			objectsData.buyed=new Dictionary<string, int>();
			foreach(var product in IAP.androidPurchasedItems) {
				if(!ids[product.productId].consumable) {
					objectsData.buyElement(ids[product.productId].index, true, oldPremium, false);
				}
			}
			objectsData.skipUpdate=inRetrievePurchases;
			objectsData.change();
		}

		result(success);
		operation=false;
	}

	public IEnumerator buyObject(string element, Action<bool> result, ObjectViewerInfo info, int i=0, bool withCoins=false) {
		yield return StartCoroutine(init());
		if(!supported) {
			result(false);
			yield break;
		}

		operation=true;

		completed=false;

		if(withCoins) {
			success=objectsData.unusedCoins>=info.coinPrice && info.coinPrice>0 && (!info.buyed || info.consumable);
		}
		else {
			if(entries[element].consumable || entries[element].consumableNew) {
				IAP.purchaseConsumableProduct(entries[element].getId(0), boolCallback);
			}
			else {
				IAP.purchaseNonconsumableProduct(entries[element].getId(i), boolCallback);
			}

			if(entries[element].consumable) {
				GoogleIAB.consumeProduct(entries[element].getId(i));
				while(!completed)
					yield return null;
			}

			while(!completed)
				yield return null;
		}

		# region Date-and-pay
		//If is success.
		if(success) {
			if(withCoins && !inRetrievePurchases) {
				objectsData.usedCoins+=info.coinPrice;
			}

			info.buyed=true;

			string productName=info.productName!=string.Empty? info.productName : element;
			//Buy the productName
			if(!inRetrievePurchases) {
				info.tryInsert(false);
				if(productName!=string.Empty)
					objectsData.buyElement(productName, false, null, info.consumable, info.buyQuantity);
			}
			else {
				if(productName!=string.Empty)
					objectsData.buyElement(productName, true, oldPremium, info.consumable, info.buyQuantity);
			}

			for(int b=0; b<info.extraProductNames.Length; b++) {
				if(!inRetrievePurchases) {
					objectsData.buyElement(info.extraProductNames[b], false, null, info.consumable, info.extraProductQuantities[b]);
				}
				else {
					objectsData.buyElement(info.extraProductNames[b], true, oldPremium, info.consumable, info.extraProductQuantities[b]);
				}
			}
		}
		# endregion

		result(success);

		operation=false;
	}

	public IEnumerator retrievePurchases(Action<bool> result) {
		inRetrievePurchases=true;
		yield return StartCoroutine(updateInformations(result));
		inRetrievePurchases=false;
	}
	#endregion
}
