/*
 * Holds the settings of a placeable carpet item and derives three values from them: whether it can
 * be positioned now, which transform the baby should move to, and how long its animation runs.
 */
using System.Linq;
using UnityEngine;

public class CarpetObject : MonoBehaviour
{
    public Transform gameTarget;
    public Transform defaultBabyTarget;
    public Transform parentBabyTarget;
    public Transform animBabyTarget;
    public string babyTargetName;
    public int gameId;
    public float animationTimes = 3f;
    public float animationCorrection = -1.05f;
    public float distanceRatio;

    public AnimationClip animationClip;
    public CollectCoin referenceCoin;

    public ObjectViewerInfo info;

    public bool isPositionable
    {
        get
        {
            // Positionable only when the item is owned, the parent target object is active itself,
            // and the reference coin's setup objective is not current.
            return info.owned && parentBabyTarget.gameObject.activeSelf && !referenceCoin.setupObjective.current;
        }
    }

    public Transform babyTarget
    {
        get
        {
            if (defaultBabyTarget == null)
            {
                // Without a default, searches the parent's children, including inactive ones, for
                // the first one named babyTargetName.
                return parentBabyTarget.GetComponentsInChildren<Transform>(true).Where(t => t.name == babyTargetName).First();
            }

            return defaultBabyTarget;
        }
    }

    public float animationTime
    {
        get
        {
            if (animationClip == null)
            {
                return animationTimes + animationCorrection;
            }

            // Example: a 2-second clip with the defaults gives 2 * 3 - 1.05 = 4.95 seconds; with
            // no clip the count alone is used, 3 - 1.05 = 1.95.
            return animationClip.length * animationTimes + animationCorrection;
        }
    }
}
