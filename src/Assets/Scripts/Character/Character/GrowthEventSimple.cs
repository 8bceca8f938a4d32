using System;

// A growth event of the baby; the characters receive it with the growthSimpleEvent message.
public class GrowthEventSimple
{
	[Serializable]
	public class Event
	{
		public string name;
	}
}
