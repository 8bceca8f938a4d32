/*
 * On Awake, hides numberOfWorkers randomly chosen sewer covers, all different. It activates the
 * worker with the same index as each hidden cover, if one exists. Asking for more than the number
 * of covers hides them all.
 */
using UnityEngine;
using System;
using System.Linq;

public class SewerCoverGenerator : MonoBehaviour {
	public Transform[] covers;
	public Transform[] workers;
	public int numberOfWorkers;

    /// <summary>
    /// Fisher-Yates shuffle of 0 to length-1. Next(length--) picks from the not-yet-fixed prefix,
    /// and then that pick is swapped into the last unfixed slot.
    /// </summary>
    protected int[] shuffle( int length ){
        var rng = new System.Random();
        var array = Enumerable.Range(0, length).ToArray();
        while (length > 1)  {
            int k = rng.Next(length--);
            int temp = array[k];
            array[k] = array[length];
            array[length] = temp;
        }
        return array;
    }

	public void Awake () {
        
        var target = shuffle(covers.Length);
        foreach( int i in target.Take( numberOfWorkers ) ){
            covers[i].gameObject.SetActive(false);
            if ( workers.Length > i ){
                workers[i].gameObject.SetActive(true);
            }
        }
	}
}
