/*
 * Pickup that fires on the dynamicCollision message from DynamicCollider. It adds points and coins
 * to the collider's score monitors, deactivates itself, marks an optional objective done and plays
 * a sound. The activeSelf check stops an object that is already inactive from scoring again.
 */
using UnityEngine;

public class CollectCoin : MonoBehaviour {
    public Objective setupObjective;
    public AudioSource coinAudio;
    
    public int points = 100;
	public int coins = 1;
    public TextMonitor defaultCoins;
    public TextMonitor defaultPoints;
	
	protected void dynamicCollision ( DynamicCollider dynCollider ) {
		if ( ! gameObject.activeSelf ){
			return;
		}

        trigger(dynCollider.points, dynCollider.coins);
		
		if ( coinAudio != null ){
			coinAudio.Play();	
		}

	}

    /// <summary>
    /// A null monitor falls back to the default one, so trigger can also be called directly with no
    /// arguments.
    /// </summary>
    public void trigger(TextMonitor textMonitorPoints = null, TextMonitor textMonitorCoins = null){
        textMonitorPoints = textMonitorPoints ?? defaultPoints;
        textMonitorCoins = textMonitorCoins ?? defaultCoins;
        textMonitorPoints.extraPoints += points;
        textMonitorCoins.extraPoints += coins;
        gameObject.SetActive( false );
        
        if ( setupObjective != null ){
            setupObjective.done = true;
        }
    }
}
