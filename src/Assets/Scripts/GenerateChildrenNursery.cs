/*
 * Places maxBabies babies in the nursery during fadeIn: slot 0 gets the scene's main baby data,
 * and every other slot gets a baby with random bell-shaped deformations. The babies are then
 * visited several times, each time in a new random order from GetIndexes. These passes set gender
 * and its material, then skin and hair, then quietness, and finally a cap for one girl. The skin
 * pass picks hair arrays by the male flag, so it must run after the gender pass.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GenerateChildrenNursery : SwapSceneAction {

	/// <summary>
	/// Number of babies placed; sizes the indexes and babies arrays and the permutation GetIndexes
	/// yields.
	/// </summary>
	static protected int maxBabies = 3;

	public Transform[] babyPositions;
	public Transform babyPrefab;

	public Renderer[] targs;
	public Material maleMaterial;
	public Material femaleMaterial;

	public float standardDeviation = 0.1f;

	public SeedGenerator generator;

	public string babyData = "baby";
	
	public int extraDeformations = 1;

	protected override IEnumerator fadeIn() {
		System.Random rand = new System.Random ();
		List <int> baseIndexes = new List <int> ();
		for (int k=1; k<5; k++) {
			baseIndexes.Add (k);
		}
		
		// indexes[0] is always 0, the main baby's position. The rest are drawn without repeats
		// from positions 1 to 4, each draw taking one of the first k+1 remaining entries; draws of
		// 0 then 1 give indexes [0,3,1].
		int[] indexes = new int[maxBabies];
		indexes [0] = 0;
		for (int k=maxBabies-1; k>=1; k--) {
			int selected = rand.Next (k + 1);
			indexes [k] = baseIndexes[selected];
			baseIndexes.RemoveAt (selected);
		}

		int counter = 0;
		CharacterGenerateChild[] babies = new CharacterGenerateChild [maxBabies];
		BabyData mainBaby = swapScene.data [babyData].data as BabyData;

		// babies is filled in indexes order, so babies[n] sits at babyPositions[indexes[n]]; later
		// passes rely on this when they use targs[indexes[index]].
		foreach (int i in indexes) {
			Transform child = Object.Instantiate (babyPrefab);
			child.parent = babyPositions [i];
			child.localPosition = Vector3.zero;
			child.localRotation = Quaternion.identity;
			child.localScale = Vector3.one;
			child.gameObject.SetActive (true);
			
			babies[counter] = child.GetComponent <CharacterGenerateChild> ();
			
			if (i==0) {
				babies[counter].babyData = mainBaby;
			} else {
				int deformationsCount = child.GetComponent<CharacterDeformations>().deformations.Length;
				float[] deformations = new float [deformationsCount];
				for (int k=0; k<deformationsCount; k++) {
					if (k<(deformationsCount-extraDeformations)) {
						// Box-Muller transform for bell deformations
						float val1 = (float) rand.NextDouble ();
						float val2 = (float) rand.NextDouble ();
						
						float gaussian1 = Mathf.Sqrt (-2.0f * Mathf.Log (val1)) * Mathf.Sin (2.0f * Mathf.PI * val2);
						
						// Centred on 0.5 and clamped to 0..1: with standardDeviation 0.1, a
						// Gaussian sample of 1.5 gives 0.65. The last extraDeformations entries
						// are set to -1 instead.
						float deformation = 0.5f + standardDeviation * gaussian1;
						deformations [k] = Mathf.Clamp (deformation, 0.0f, 1.0f);
					} else {
						deformations [k] = -1;
					}
				}
				
				babies[counter].babyData.deformations = deformations;
			}
			
			child.GetComponent <CharacterNurseryMovements> ().seedGenerator = generator;
			
			counter++;
		}
		
		// Each foreach over getIndexes calls GetEnumerator again, so it walks a fresh random
		// permutation of 0..maxBabies-1.
		GetIndexes getIndexes = new GetIndexes (rand);

		counter = 0;
		foreach (int index in getIndexes) {
			targs[indexes[index]].enabled = true;
			
			// counter includes the main baby, which keeps its stored gender. A non-main baby met
			// at counter 0 is male, at counter 1 female, and later ones are random.
			bool male = true;
			if (index==0) {
				male = (swapScene.data[babyData].data as BabyData).male;
			} else {
				if (counter>0) {
					if (counter>1) {
						male = (rand.Next (2)==1);
					} else {
						male = false;
					}
				}
				
				babies[index].babyData.male = male;
			}
			
			targs[indexes[index]].material = (male) ? maleMaterial : femaleMaterial;
			
			counter++;
		}

		counter = 0;
		bool withBlack = false;
		bool withWhite = false;
		foreach (int index in getIndexes) {
			targs[indexes[index]].enabled = true;
			
			bool black = true;
			if (index==0) {
				black = (swapScene.data[babyData].data as BabyData).black;
			} else {
				if (!withBlack) {
					black = true;
					withBlack = true;
				} else if (!withWhite) {
					black = false;
					withWhite = true;
				} else {
					black = (rand.Next (2)==1);
				}
				
				babies[index].babyData.black = black;

				int[] hairs = babies [index].whiteFemaleHairs;

				if (black) {
					if (babies [index].babyData.male) {
						hairs = babies [index].blackMaleHairs;
					} else {
						hairs = babies [index].blackFemaleHairs;
					}
				} else {
					if (babies [index].babyData.male) {
						hairs = babies [index].whiteMaleHairs;
					}
				}

				babies [index].babyData.hairNumber = hairs [rand.Next (hairs.Length)];
			}

			counter++;
		}
		
		counter = 0;
		foreach (int index in getIndexes) {
			CharacterNurseryMovements nursery = babies[index].GetComponent <CharacterNurseryMovements> ();
			// The first baby visited is quiet, the second is not, and any later one is random.
			if (counter==0) {
				nursery.isQuiet = true;
			} else if (counter==1) {
				nursery.isQuiet = false;
			} else {
				nursery.isQuiet = (rand.Next (2)==1);
			}
			counter++;
		}

		// Only the first girl in a new random order gets the cap; with no girls, none does.
		foreach (int index in getIndexes) {
			if (!babies[index].babyData.male) {
				babies[index].babyData.cap = true;
				break;
			}
		}

		yield return null;
	}

	public class GetIndexes {
		public System.Random rand;

		public GetIndexes(System.Random _rand) {
			this.rand = _rand;
		}

		public IEnumerator GetEnumerator() {
			List <int> baseIndexes = new List <int> ();
			for (int k=0; k<maxBabies; k++) {
				baseIndexes.Add (k);
			}

			for (int k=0; k<maxBabies; k++) {
				int idx = rand.Next (baseIndexes.Count);
				yield return baseIndexes [idx];
				baseIndexes.RemoveAt (idx);
			}
		}
	}
}
