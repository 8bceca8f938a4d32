using System;
using UnityEngine;

// A growth event of the baby: from the given day of its life the GrowthManager sends it to the characters,
// which receive it with the growthSimpleEvent message.
public class GrowthEventSimple : MonoBehaviour
{
	[Serializable]
	public class Event
	{
		public string name;
	}

	public int day;
	public Event growthEvent = new Event();
}
