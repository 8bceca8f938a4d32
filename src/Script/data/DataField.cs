using UnityEngine;

// One saved block of Data: data is the live block, change() marks it for saving.
public class DataField : MonoBehaviour
{
	public string key;
	[HideInInspector]
	public bool changed;

	protected BaseData block;
	public BaseData data
	{
		get { return block; }
		set
		{
			block = value;
			if (block == null)
				return;
			block.dataField = this;
			GetComponent<Data>().loadBlock(key, block);
		}
	}

	public void change()
	{
		changed = true;
	}
}
