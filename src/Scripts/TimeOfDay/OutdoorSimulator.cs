/*
 * Fixed-step clock for subclasses. Update calls step once for each whole updateTime that has
 * passed, so one long frame can cause several steps. With updateTime 0.5 and 1.2 seconds elapsed,
 * two steps run and the clock advances by 1.0. Enabling the component restarts the clock if
 * restartOnEnable is set.
 */
using UnityEngine;

public abstract class OutdoorSimulator : MonoBehaviour {
	public bool restartOnEnable = true;
	public float updateTime;
	protected float currentTime;

	protected void OnEnable(){
		if ( restartOnEnable ){
			currentTime = Time.time;
		}
	}

	abstract protected void step();

	protected void Update(){
		while( Time.time - currentTime > updateTime){
			currentTime = currentTime + updateTime;
			step ();
		}
	}
}
