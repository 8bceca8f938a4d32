using UnityEngine;

// The baby's growth: once the baby is built, every growth event whose day of life has come is sent to the scene's
// characters as the growthSimpleEvent message.
public class GrowthManager : MonoBehaviour
{
	public string babyStatusDataString = "babyStatus";

	public void initialize()
	{
		SwapScene scene = SwapScene.GetScene(transform);
		BabyStatusData status = scene.data[babyStatusDataString].data as BabyStatusData;
		foreach (GrowthEventSimple growth in GetComponentsInChildren<GrowthEventSimple>(true))
			if (status.days >= growth.day)
				scene.BroadcastMessage("growthSimpleEvent", growth.growthEvent, SendMessageOptions.DontRequireReceiver);
	}
}
