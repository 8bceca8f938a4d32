using UnityEngine;

// The root of the baby's skeleton, where the dresses find their bones by name.
public class BabyRig : MonoBehaviour
{
}
