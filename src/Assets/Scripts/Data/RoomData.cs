using System.Collections.Generic;

// The room: the quilt chosen and whether it is spread, and the object in each slot of the room's owners.
public class RoomData : BaseData
{
	public int quiltNumber;
	public bool quiltExpanded;
	public bool loadingOwners;

	protected Dictionary<string, string> owners = new Dictionary<string, string>();

	public void changedOwners(ObjectOwnerCollection[] collections)
	{
		foreach (ObjectOwnerCollection collection in collections)
			collection.save(ref owners);
		change();
	}

	public void loadOwners(ObjectOwnerCollection[] collections)
	{
		loadingOwners = true;
		foreach (ObjectOwnerCollection collection in collections)
			collection.load(owners);
		loadingOwners = false;
	}

	protected override void dataStream()
	{
		dataInt(ref quiltNumber, "quiltNumber");
		dataBool(ref quiltExpanded, "quiltExpanded");
		dataStringDictionary(ref owners, "owners");
	}
}
