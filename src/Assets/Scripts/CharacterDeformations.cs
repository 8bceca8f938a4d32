/*
 * Applies named deformations to the attached character, pairing each name with the value at the
 * same index in values. initialize applies all of them when setOnStart is set. Update then
 * reapplies only those whose current value differs.
 */
using UnityEngine;

public class CharacterDeformations : CharacterModifier {

	public string[] deformations;
	public float[] values;

	protected Character character;

	public bool setOnStart = true;

	public override void initialize (Character _character) {
		this.character = _character;

		if (this.setOnStart) {
			this.update(true);
		}
	}

	public void update(bool first = false) {
		
		if (this.character == null) {
			return;
		}
			
		// Pads values to the number of deformations by keeping existing entries and filling new
		// slots with -1. For example, 3 names and [0.5] become [0.5, -1, -1].
		if (this.values.Length < this.deformations.Length) {
			float[] o = this.values;
			this.values = new float[this.deformations.Length];

			for(int i = 0, m = o.Length; i < m; ++i) {
				this.values[i] = o[i];
			}

			for(int i = o.Length, m = this.deformations.Length; i < m; ++i) {
				this.values[i] = -1f;
			}
		}

		for(int i = 0, m = this.deformations.Length; i < m; ++i) {
			// first forces every deformation to be applied even when the value already matches.
			if (first || this.character.getDeform(this.deformations[i]) != this.values[i]) {
				this.character.deform(this.deformations[i], this.values[i]);
			}
		}
	}

	protected void Update () {
		if (this.character == null) {
			return;
		}

		this.update();
	}
}
