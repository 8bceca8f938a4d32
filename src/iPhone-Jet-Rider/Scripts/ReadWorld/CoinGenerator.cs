/*
 * On Awake, places coins at random anchors. It gathers every CoinGroup under the reference
 * transforms and buckets them by group id. It then shuffles the buckets by sorting on random keys
 * and takes numberOfCoins of them, and in each chosen bucket it puts one coin on one random
 * anchor. Each group id gets at most one coin.
 */
using UnityEngine;
using System;
using System.Linq;

public class CoinGenerator : MonoBehaviour {
    public Transform[] coinReferences;	
	public int numberOfCoins;
    public GameObject coin;
        
    public void Awake () {
        var random = new System.Random();
        
        var allGroups = coinReferences.SelectMany( i => i.GetComponentsInChildren<CoinGroup>() );
        var groupsGrouped = allGroups.GroupBy( c => c.group );        
        var ordered = groupsGrouped.OrderBy( x => random.NextDouble() );
        var chosenAchors = ordered.Take(numberOfCoins);
        
        foreach( var group in chosenAchors ){
            var groupAnchor = group.OrderBy( x => random.NextDouble() ).First();
            
            // Parenting moves the coin to the anchor while keeping its world pose, which changes
            // its local values. The prefab's local position, rotation and scale are saved and
            // reapplied, so the coin sits relative to the anchor.
            var parent = Instantiate( coin ).transform;
            var localPos = parent.localPosition;
            var localRot = parent.localRotation;
            var localScale = parent.localScale;
            parent.parent = groupAnchor.transform;
            parent.localPosition = localPos;
            parent.localRotation = localRot;
            parent.localScale = localScale;
            parent.gameObject.SetActive( true );          
        }
    }
}
