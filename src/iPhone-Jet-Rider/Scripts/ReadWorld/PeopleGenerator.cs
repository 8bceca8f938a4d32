/*
 * On Start, picks numberOfPeople random reference points and places a randomly chosen person
 * prefab at each. The same prefab may repeat. Each copy is parented so that its prefab local
 * transform is kept relative to the reference. Each WalkingPerson inside it then gets baseAnim as
 * its second animation and is initialized.
 */
using UnityEngine;
using System;
using System.Linq;

public class PeopleGenerator : MonoBehaviour {
	public Transform[] peopleReferences;
	public GameObject[] people;
	public int numberOfPeople;
    public Animation baseAnim;
	
	protected void Start () {
        var random = new System.Random();

		foreach( var reference in peopleReferences.OrderBy( x => random.NextDouble() ).Take(numberOfPeople) ){
			var personPrefab = people.OrderBy(x => random.NextDouble()).First();
			var person = Instantiate( personPrefab ).transform;
			var localPos = person.localPosition;
			var localScale = person.localScale;
			var localRot = person.localRotation;

			person.parent = reference.transform;
			person.localPosition = localPos;
			person.localRotation = localRot;
			person.localScale = localScale;
			
			person.gameObject.SetActive( true );

			var withAnimations = person.GetComponentsInChildren<WalkingPerson>();
			foreach(var walkingPerson in withAnimations ){
                // initialize plays and samples secondAnim, so it has to be assigned first.
                walkingPerson.secondAnim = baseAnim;
                walkingPerson.initialize();
			}
		}
	}
}
