/*
 * Material lookups that other components use without knowing the source. One kind takes the
 * renderer of a named object under a CharacterAddInstance; the other takes one or several assigned
 * renderers. The base getMaterials wraps the single material in an array. Unity's
 * Renderer.material gives that renderer its own material instance.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// 
/// CharacterMaterialReference
/// 
/// 
/// </summary>
public abstract class CharacterMaterialReference : MonoBehaviour {

	public abstract Material getMaterial();

	public virtual Material[] getMaterials() {
		return new Material[] { this.getMaterial() };
	}
}

/// <summary>
/// 
/// CharacterMaterialReferenceFromInstance
/// 
/// 
/// </summary>

public class CharacterMaterialReferenceFromInstance : CharacterMaterialReference {

	public CharacterAddInstance instance;
	public string targetName;

	public override Material getMaterial() {
		return this.instance.find(this.targetName).GetComponent<Renderer>().material;
	}
}

/// <summary>
/// 
/// CharacterMaterialReferenceFromModel
/// 
/// 
/// </summary>

public class CharacterMaterialReferenceFromModel : CharacterMaterialReference {

	public Renderer materialRenderer;

	public Renderer[] materialRenderers;
	public bool multiple;

	public override Material getMaterial() {
		return this.materialRenderer.material;
	}

	public override Material[] getMaterials() {
		if (!this.multiple) {
			return base.getMaterials();
		}

		// With multiple set, it returns one material per renderer, in array order.
		return this.materialRenderers.Select(mr => mr.material).ToArray();
	}
}
