/*
 * Stored baby profile: names, sex, colour, hair and eye numbers, weight, deformation values and
 * teeth data, each bound to a string key in dataStream. generateChildren fills in a new random
 * baby from the chosen colour, eyes and hair, and ToString(Entry) formats single fields for
 * display.
 */
using UnityEngine;
using System;


public class BabyData : BaseData
{
  public enum Entry
  {
    Name,
    LastName,
    ParentName,
    Weight,
  };

  public int color;
  public bool cap;

  public int daysForWeight;

  public int deltaSeconds;

  public string name = "NAME";

  public string lastName = "LAST";

  public string parentName = "PARENT";

  //coded eyes and hair;
  public bool male = true;

  public int hairNumber = 5;

  public int eyeNumber = 1;

	/// <summary>
	/// Filled by generateChildren with deformationsTotalLenght values; the first deformationsLenght
	/// are random and the rest are -1.
	/// </summary>
	public float[] deformations = new float[] {};
	
public float standardDeviation = 0.1f;
  public int deformationsTotalLenght = 19;
  public int deformationsLenght = 18;

  public float weight = 3f;

  public int firstTooth = -1;
  public int[] teethNextCouples = new int[] {};

  /// <summary>
  /// Hair number pools for each colour and sex; generateChildren picks one entry from the pool that
  /// matches its hair argument.
  /// </summary>
  public int[] blackHairMale = new int[] { 1, 3, 4, 6, 7, 8, 9, 18, 27 };
  public int[] blackHairFemale = new int[] { 1, 2, 9, 13, 17 };

  public int[] brownHairMale = new int[] { 15, 17, 21, 22, 26 };
  public int[] brownHairFemale = new int[] { 4, 7, 12, 16, 20 };

  public int[] blondHairMale = new int[] { 5, 10, 11, 13, 19, 24, 28 };
  public int[] blondHairFemale = new int[] { 3, 6, 10, 14, 18 };

  public int[] redHairMale = new int[] { 2, 12, 14, 20, 23, 25 };
  public int[] redHairFemale = new int[] { 5, 8, 11, 15, 19 };

	#region convenience configuration
	public float weightMin = 2.8f;
	public float weightMax = 3.2f;
	#endregion

	#region properties
	/// <summary>
	/// True for any non-zero color; setting it writes 2 or 0.
	/// </summary>
	public bool black
	{
		get
		{
			return (color != 0);
		}
		set
		{
			color = value ? 2 : 0;
		}
	}
	#endregion

	#region string representation
	/// <summary>
	/// Weight is shown with one decimal, so 3.14 becomes "3.1". An entry outside the enum yields an
	/// empty string.
	/// </summary>
	public string ToString(Entry entry, SwapScene scene) {
		switch (entry) {
		case Entry.Name:
			return name;
		case Entry.LastName:
			return lastName;
		case Entry.ParentName:
			return parentName;
		case Entry.Weight:
			return string.Format ("{0:F1}", weight);
		}

		return string.Empty;
	}
	
	public override string ToString() {
		return name;
	}
	#endregion

	/// <summary>
	/// The same calls serve loading and saving, each binding one field to its key.
	/// </summary>
	protected override void dataStream()
	{
    dataString(ref name, "name");
    dataString(ref lastName, "lastName");
    dataString(ref parentName, "parentName");
    dataBool(ref male, "male");
    dataInt(ref color, "color");
    dataInt(ref hairNumber, "hairNumber");
    dataInt(ref eyeNumber, "eyeNumber");
    dataFloat(ref weight, "weight");
		dataFloatArray(ref deformations, "deformations");
		dataInt(ref deltaSeconds, "deltaSeconds");
		dataInt(ref daysForWeight, "daysForWeight");
    dataInt(ref firstTooth, "firstTooth");
    dataIntArray(ref teethNextCouples, "teethNextCouples");


	}

  /// <summary>
  /// A hair value of 0 to 3 selects the brown, black, blond or red pool; any other value leaves
  /// pool null and the lookup throws. Sex comes from isMale when it is given, otherwise from a coin
  /// flip. Teeth and the day counters are reset.
  /// </summary>
  public void generateChildren(int _color, int eyes, int hair, bool? isMale = null)
  {
    deltaSeconds = 0;

    var generator = new System.Random();

    // Uniform between weightMin and weightMax: a draw of 0.5 gives 2.8 + 0.5 * 0.4 = 3.0.
    weight = Mathf.Clamp((float)generator.NextDouble() * (weightMax - weightMin) + weightMin, weightMin, weightMax);
		daysForWeight = 0;

    if (isMale.HasValue)
    {
      male = isMale.Value;
    }
    else
    {
      male = (generator.Next(2) == 0);
    }

    color = _color;

    eyeNumber = eyes;

    firstTooth = -1;
    teethNextCouples = new int[] {  };

    int[] pool = null;

    switch (hair)
    {
      case 0:
        pool = (!male) ? brownHairFemale : brownHairMale;
        break;
      case 1:
        pool = (!male) ? blackHairFemale : blackHairMale;
        break;
      case 2:
        pool = (!male) ? blondHairFemale : blondHairMale;
        break;
      case 3:
        pool = (!male) ? redHairFemale : redHairMale;
        break;
    }

    hairNumber = pool[generator.Next(pool.Length)];
		
deformations = new float[deformationsTotalLenght];
    for (int i = 0; i < deformationsTotalLenght; i++)
    {
      if (i < deformationsLenght)
      {
        //I could put this in a function but I don't want deformations to be a "property" with a weird behaviour!

        float u1 = (float)generator.NextDouble();
        float u2 = (float)generator.NextDouble();
        // The Box-Muller transform turns two uniform draws into a standard normal value. That
        // value is shifted to mean 0.5 with spread standardDeviation, so 1 with deviation 0.1
        // gives 0.6, then clamped to -1..1.
        float randStdNormal = Mathf.Sqrt(-2.0f * Mathf.Log(u1)) * Mathf.Sin(2.0f * Mathf.PI * u2);

        var gauss = (0.5f + standardDeviation * randStdNormal);

        deformations[i] = Mathf.Clamp(gauss, -1, 1);
      }
      else
      {
        deformations[i] = -1;
      }
    }
  }

}
