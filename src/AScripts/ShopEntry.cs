/*
 * Describes one store product on a Unity object: a main Android and iOS product id plus optional
 * extra ids, looked up by position, with the object's name used when an id or index is empty.
 * Title, price and currency are set at runtime and are not serialized.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class ShopEntry : MonoBehaviour, IEnumerable<string> {
	public string index;
	public string iOSId;
	public string androidId;
	public string[] extraIOSIds;
	public string[] extraAndroidIds;
	public bool consumable;
	public bool consumableNew;

	[NonSerialized] public string title;
	[NonSerialized] public string price;
	[NonSerialized] public string currencyCode;

	public string iOSGoldPrefix="gold_";

	IEnumerator<string> IEnumerable<string>.GetEnumerator() {
		// Yields one id per position, from 0 up to the longer extra array's length. For example,
		// two extra iOS ids and no Android ones give three ids, and positions 1 and 2 resolve to
		// the iOS extras because the Android lookups come back empty.
		for(int i=0; i<Mathf.Max(extraIOSIds.Length, extraAndroidIds.Length)+1; i++) {
			yield return getId(i);
		}
	}

	IEnumerator IEnumerable.GetEnumerator() {
		for(int i=0; i<Mathf.Min(extraIOSIds.Length, extraAndroidIds.Length)+1; i++) {
			yield return getId(i);
		}
	}

	protected string selectId(string id1, string id2) {
		if(id1==string.Empty)
			return id2;
		return id1;
	}

	protected string resolveId(int i, string e0, string[] es) {
		if(i==0) {
			return e0;
		}
		else if(i>es.Length) {
			return string.Empty;
		}
		return es[i-1];
	}

	protected string resolveIOS(int i) {
		string p=string.Empty;
		return p+resolveId(i, iOSId, extraIOSIds);
	}

	protected string resolveAndroid(int i) {
		return resolveId(i, androidId, extraAndroidIds);
	}

	public string id {
		get { return getId(0); }
	}

	public string getId(int i) {
		// An Android id wins over an iOS id at the same position, and the object's name is the
		// last fallback.
		string id=selectId(resolveAndroid(i), resolveIOS(i));
		return selectId(id, name);
	}

	public string normalIndex {
		get {
			if(index==string.Empty) {
				return name;
			}
			return index;
		}
	}
}
