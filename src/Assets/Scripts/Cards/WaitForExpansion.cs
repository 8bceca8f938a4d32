/*
 * While enabled, marks the linked SequenceWait as terminated when an expansion or contraction
 * matches the chosen flags.
 */
using UnityEngine;

/**
 * Attendo l'apertura della barra specificata
 */
public class WaitForExpansion : MonoBehaviour 
{
	public bool waitForExpand = true;
	public bool waitForContract = false;

	public SequenceWait wait;

	protected void Start()
	{
	}

	public void objectExpansion(bool expand)
	{
		if(!enabled) return;
		if(expand && waitForExpand) wait.terminated = true;
		if(!expand && waitForContract) wait.terminated = true;
	}
}
