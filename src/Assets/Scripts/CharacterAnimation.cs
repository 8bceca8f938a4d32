/*
 * Three composite animation nodes turn into a lazy stream of animation names: a random pick from a
 * list, one of two choices made by a condition, and a fixed sequence. Each node passes setup on to
 * its child nodes, and passes reset on as well when propagate is set. Each animations() iterator
 * first yields the base animations and then its own names. It calls animationEnded after every
 * pass and repeats while loop is true, so a looping node yields without end until its consumer
 * stops pulling.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;

/// <summary>
/// 
/// CharacterComplexAnimationList
/// 
/// 
/// </summary>

public class CharacterComplexAnimationList : CharacterComplexAnimation {

	public string[] animationStrings;
	public CharacterComplexAnimation[] animationList;

	public AnimationBoolean skipList;

	public float changeFactor = 0.2f;

	protected System.Random r = new System.Random();

	protected override void onSetup() {
		foreach(CharacterComplexAnimation ca in this.animationList) {
			ca.setup(this.characterBase);
		}
	}

	protected override void onReset() {
		if (!propagate) {
			return;
		}

		foreach(CharacterComplexAnimation ca in this.animationList) {
			ca.reset();
		}
	}

	public override System.Collections.Generic.IEnumerable<string> animations() {
		foreach(string a in this.getBaseAnimations()) {
			yield return a;
		}

		// If skipList evaluates true (false is the default when it cannot decide), only the base
		// animations are yielded and the random part is skipped.
		if (AnimationBoolean.staticEvaluation(false, this.skipList, this.characterBase)) {
			yield break;
		}

		int index = -1;
		// The longer array decides the mode. Plain strings are used only when animationStrings is
		// strictly longer; otherwise the child nodes are used, and that includes a tie.
		int count = Mathf.Max(this.animationStrings.Length, this.animationList.Length);

		do {
			// select index of the animation
			if (count == 1) {
				index = 0;
			} else if (index < 0) {
				// The first pass always picks uniformly from all entries.
				index = r.Next(count);
			} else if (this.changeFactor == 1 || r.NextDouble() < this.changeFactor) {
				// change animation
				int current = index;
				// Drawing from count - 1 and shifting results at or above the current index up by
				// one gives a uniform pick among the other entries. For example, with count 4 and
				// current 2, Next(3) gives 0, 1 or 2, which maps to 0, 1 or 3. When the roll
				// fails, the same index plays again.
				index = r.Next(count - 1);
				if (index >= current) {
					index++;
				}
			}

			if (this.animationStrings.Length > this.animationList.Length) {
				yield return this.animationStrings[index];
			} else {
				foreach (string a in this.animationList[index].getAnimations()) {
					yield return a;
				}
			}

			this.animationEnded();
		} while (this.loop);
	}
}

/// <summary>
/// 
/// CharacterComplexAnimationSelect
/// 
/// one of two animations selected by a condition
/// 
/// </summary>

public class CharacterComplexAnimationSelect : CharacterComplexAnimation {
				
	public AnimationBoolean playFirst;

	public string firstAnimationString;
	public string secondAnimationString;

	public CharacterComplexAnimation firstAnimation;
	public CharacterComplexAnimation secondAnimation;
	
	protected override void onSetup() {
		if (this.firstAnimation != null) {
			this.firstAnimation.setup(this.characterBase);
		}
		if (this.secondAnimation != null) {
			this.secondAnimation.setup(this.characterBase);
		}
	}

	protected override void onReset() {
		if (!propagate) {
			return;
		}

		if (this.firstAnimation != null) {
			this.firstAnimation.reset();
		}
		if (this.secondAnimation != null) {
			this.secondAnimation.reset();
		}
	}

	public override System.Collections.Generic.IEnumerable<string> animations() {
		foreach(string a in this.getBaseAnimations()) {
			yield return a;
		}

		// The condition is read once, before the loop. Every looped pass therefore replays the
		// same branch, and anims is enumerated afresh each time.
		bool first = this.fastEvaluation(this.playFirst, false);
		IEnumerable<string> anims = processAnimation(
			first ? this.firstAnimation : this.secondAnimation,
			first ? this.firstAnimationString : this.secondAnimationString);

		do {
			foreach (string a in anims) {
				yield return a;
			}

			this.animationEnded();
		} while (this.loop);
	}
}

/// <summary>
/// 
/// CharacterComplexAnimationSequence
/// 
/// play animations sequentially
/// 
/// </summary>

public class CharacterComplexAnimationSequence : CharacterComplexAnimation {

	public string[] animationStrings;
	public CharacterComplexAnimation[] animationList;

	protected override void onSetup() {
		foreach(CharacterComplexAnimation ca in this.animationList) {
			ca.setup(this.characterBase);
		}
	}

	protected override void onReset() {
		if (!propagate) {
			return;
		}

		foreach(CharacterComplexAnimation ca in this.animationList) {
			ca.reset();
		}
	}

	public override System.Collections.Generic.IEnumerable<string> animations() {
		foreach(string a in this.getBaseAnimations()) {
			yield return a;
		}

		do {
			// On each pass, all plain strings come first and then every child node's animations,
			// in array order.
			foreach (string a in this.animationStrings) {
				yield return a;
			}

			foreach(CharacterComplexAnimation ca in this.animationList) {
				foreach(string a in ca.getAnimations()) {
					yield return a;
				}
			}

			this.animationEnded();

		} while (this.loop);
	}
}
