/*
 * Base class for components that adjust a Character, with no-op animation and initialize hooks
 * that subclasses override. match accepts a character when the environments agree, and it records
 * that acceptance in matched.
 */
using UnityEngine;

[RequireComponent(typeof(Character))]
public abstract class CharacterModifier : MonoBehaviour {

	public float priority;
	protected bool matched;

	public Character.Environment environment;

	public virtual bool match(Character character) {
		// Everywhere matches any character environment.
		if (this.environment != Character.Environment.Everywhere && this.environment != character.environment) {
			return false;
		}

		this.matched = true;
		return true;
	}

	public virtual void initialize(Character character) {}
	public virtual void newAnimation(string name) {}
	public virtual void endAnimation(string name) {}
	public virtual void requestAnimation() {}
}

[RequireComponent(typeof(AudioSource))]
public class CharacterSendAnimationInfo : CharacterModifier {

	protected string oldAnimation;

	/// <summary>
	/// The first call only records the name, and a repeated name sends nothing. A change sends the
	/// previous name upwards as ended.
	/// </summary>
	public override void newAnimation(string animName) {
		// detect animation end
		if (this.oldAnimation != null && this.oldAnimation != animName) {
			this.SendMessageUpwards(
				"babyAnimationEndedUp", this.oldAnimation,
				SendMessageOptions.DontRequireReceiver);
		}

		this.oldAnimation = animName;

	}
}

public class CharacterSetTexture : CharacterModifier {

	public CharacterMaterialReference material;

	public Texture texture;
	public string textureName = "_MainTex";

	protected bool initialized;
	protected bool onInit;

		/// <summary>
		/// If the component is enabled before initialize, it disables itself and defers the change
		/// to initialize. After that, each enable applies the texture once and turns the component
		/// off again.
		/// </summary>
		protected void OnEnable () {
		if (!this.initialized) {
			this.enabled = false;
			this.onInit = true;
		} else {
			this.doChange();
		}
	}

	public override void initialize (Character character) {
		if (this.onInit) {
			this.doChange();
		}

		this.initialized = true;
	}

	protected void doChange() {
		foreach(Material mat in this.material.getMaterials()) {
			mat.SetTexture(this.textureName, this.texture);
		}

		this.enabled = false;
	}
}
