/*
 * Sets up and triggers a pedestrian animation. initialize moves the linked start trigger along the
 * walk so that the walk is timed to the player's arrival, then leaves both animations stopped at
 * their start. When a hit occurs, collided plays the hit clip and freezes the second animation.
 * globalHit reacts to hits elsewhere, depending on repeatOtherHits.
 */
using UnityEngine;

public class WalkingPerson : MonoBehaviour {
    public float time;
    public float distanceMultiplier = 1;
    public string hitAnimation;
    public WalkingPersonStart walkingPersonStart;
    public Animation anim;
    public Animation secondAnim;
    public bool repeatEachTime;
    public bool repeatOtherHits;
    [HideInInspector] public bool started;
    
    public bool firstTime { get; set; }

    /// <summary>
    /// Values from a WalkingPersonParameters on this object or a parent override the inspector time
    /// and multiplier.
    /// </summary>
    public void initialize(){
        var parameters = GetComponentInParent<WalkingPersonParameters>();
        if ( parameters != null ){
            time = parameters.time;
            distanceMultiplier = parameters.distanceMultiplier;
        }

        walkingPersonStart.walkingPerson = this;
        firstTime = true;
        anim.Play();
        secondAnim.Play();

        // Samples both clips at time 0 first, so the start trigger's recorded position is its pose
        // at the beginning of the walk.
        var secondState = anim[ anim.clip.name ];
        secondState.time = 0;
        anim.Sample();
        
        secondState = secondAnim[ secondAnim.clip.name ];
        secondState.time = 0;
        secondAnim.Sample();

        var position = walkingPersonStart.transform.position;
        secondState = anim[ anim.clip.name ];
        secondState.time = time;
        anim.Sample();

        secondState = secondAnim[ secondAnim.clip.name ];
        secondState.time = time;
        secondAnim.Sample();

        // delta is the start position minus the position at time, so subtracting it pushes the
        // trigger further along the walk. If the trigger moves from x=0 to x=2 with multiplier 1,
        // it ends at x=4.
        var delta = position - walkingPersonStart.transform.position;
        delta *= distanceMultiplier;

        walkingPersonStart.transform.position -= delta;
        anim[ anim.clip.name ].time = 0;
        anim.Sample();
        anim.Stop();   

        secondAnim[ secondAnim.clip.name ].time = 0;
        secondAnim.Sample();
        secondAnim.Stop();
    }
    
    /// <summary>
    /// The hit reaction plays on the first hit, or on every hit when repeatEachTime is set. Setting
    /// the second clip's speed to 0 freezes it where it is.
    /// </summary>
    protected void collided() {
        if ( firstTime || repeatEachTime ){
            anim.Rewind();
            anim.Play( hitAnimation );

            var secondState = secondAnim[ secondAnim.clip.name ];
            secondState.speed = 0;
            firstTime = false;
        }
    }

    /// <summary>
    /// A hit elsewhere only reaches collided after this person has already been hit, unless
    /// repeatOtherHits allows it before then.
    /// </summary>
    protected void globalHit() {
        if ( ! firstTime || repeatOtherHits ){
            collided();
        }
    }
}
