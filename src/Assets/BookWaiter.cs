/*
 * Both methods have empty bodies, so calling startWait or stopWait has no effect.
 */
using UnityEngine;

public class BookWaiter : MonoBehaviour
{
	public void startWait ()
	{

	}

	public void stopWait ()
	{

	}
}
