/*
 * Serializable generic wrapper that holds one value of type T, in vaue.
 */
using UnityEngine;

[System.Serializable]
public class Property<T> {
	public T vaue;
}
