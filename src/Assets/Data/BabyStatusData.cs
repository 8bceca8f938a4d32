/*
 * Stores the baby's point totals, creation time, last growth check and birthday flag. On each
 * save, dataStream sends the points to playGames when they differ from the last saved values and
 * asks generateChildren to update gifts.
 */
using System;
using UnityEngine;

//Status affects the baby and is stored by components in the baby scene.

public class BabyStatusData : BaseData
{
	public enum Entry {
		happyPoints,
		parentPoints
	};

	public DateTime creationTime = DateTime.Now;

	public DateTime lastGrowthCalculated = DateTime.Now;

	public int happyPoints = 0;

	public int parentPoints = 0;

	public bool hadBirthday = false;
	
protected PlayGames playGames;

  public GenerateChildren generateChildren;
  /// <summary>
  /// Totals from the last save; -1 makes the first save differ from any non-negative totals.
  /// </summary>
  protected int oldHappyPoints = -1;
  protected int oldParentPoints = -1;

	public void reset() {
		happyPoints = 0;
		parentPoints = 0;
		creationTime = DateTime.Now;
		lastGrowthCalculated = DateTime.Now;
		hadBirthday = false;
	}

	public int points {
		get {
			return happyPoints + parentPoints;
		}
	}

	/// <summary>
	/// Whole days since creationTime, rounded down.
	/// </summary>
	public int days {
		get {
			return (DateTime.Now-creationTime).Days;
		}
	}

	#region string representation
	public override string ToString ()
	{
		return this.days.ToString();
	}

	public string dataString(Entry entry, SwapScene scene) {
		switch (entry) {
		case Entry.happyPoints:
			return happyPoints.ToString();
		case Entry.parentPoints:
			return parentPoints.ToString();
		default:
			return "STATUS";
		}
	}
	#endregion

	protected override void dataStream()
	{
    dataInt(ref happyPoints, "happyPoints");
    dataInt(ref parentPoints, "parentPoints");
    dataDateTime(ref creationTime, "creationTime");
    // Sets lastGrowthCalculated to creationTime before it is read, so it keeps that value if the
    // read leaves it unchanged.
    if (loading)
    {
      lastGrowthCalculated = creationTime;
    }
    dataDateTime(ref lastGrowthCalculated, "lastGrowthCalculated");
		dataBool(ref hadBirthday, "hadBirthday");

		//Points and leaderboard
		if(!loading)
		{
			// Any exception from the leaderboard send or the gift update is swallowed, so
			// dataStream still returns normally.
			try
			{
				if(playGames == null)
				{
					playGames = MySceneManager.getCurrent().playGames;
				}
				
				if((playGames != null))
				{
					if(happyPoints != oldHappyPoints || parentPoints != oldParentPoints)
					{
						playGames.sendTimedPoints(parentPoints, happyPoints);
					}
					
				}
				
				oldHappyPoints = happyPoints;
				oldParentPoints = parentPoints;

        if (generateChildren != null)
        {
          generateChildren.updateGifts();
        }
			}
			catch
			{
		
			}
		}
	}
}
