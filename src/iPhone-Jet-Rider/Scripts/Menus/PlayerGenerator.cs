/*
 * Abstract component whose subclasses implement Create for a CharacterAnimator.
 */
using UnityEngine;

public abstract class PlayerGenerator : MonoBehaviour {
    public abstract void Create( CharacterAnimator obj );
}
