/*
 * Drives a walker along a path stored in an animation clip. Each Update advances a normalized
 * position from 0 to 1 with a speed that eases toward a normal or higher target, where the higher
 * target applies inside randomly placed intervals. It then samples the clip at that position and
 * measures how far the object really moved. While a draggable obstacle overlaps the trigger,
 * progress halts and a hit coroutine costs a coin, pushes baseElement back along backVector and
 * brings it forward, converting path speed with the last measured distance ratio. Collected coins,
 * movement flags sent to the CharacterBase under babyPosition, and a final camera ease complete
 * the flow, and OnEnable regenerates the intervals and resets all state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Utilities;

[RequireComponent(typeof(BoxCollider))]
public class WalkerInGame : MonoBehaviour {
    /// <summary>
    /// Progress along the path: position is the normalized time of the sampled clip, clamped to
    /// 0..1, and speed is in normalized units per second.
    /// </summary>
    protected struct State {
       
        public float position;
        public float speed;

        public void initialize(){
            position = 0f;
            speed = 0f;
        }
    }

    [HideInInspector]
    public Animation anim;
    public Animation oscillation;
    public float oscillateMultiplier = 1f;
    public Transform babyPosition;

    public float acceleration = 0.01f;

    public float normalSpeed = 0.01f;
    public float higherSpeed = 0.02f;

    public Transform cameraPosition;

    /// <summary>
    /// Flattened footprint of the collider, recomputed after every commit and on enable.
    /// </summary>
    public Utilities.RotableRect flatCollider { get; protected set; }
    [HideInInspector]
    public TextMonitor monitor;
    public EaserEase backEaseType;
    public GameObject destroyIt;
    public Transform baseElement;
    public float firstWaitOnHit = 1f;
    public float secondWaitOnHit = 1f;
    public float backOnHitTime = 1f;
    public float advanceOnHitTime = 1f;
    public Vector3 backVector = Vector3.back;
    public int numOfRandomSpeedUps = 3;
    public float speedUpLengthMin = 0.05f;
    public float speedUpLengthMax = 0.3f;
    public float minimumDistanceBetweenSpeedUps = 0.1f;
    public float initialSpeedUpArea = 0.1f;
    public float finalSpeedUpArea = 0.1f;
    public FixRotation fixRotation;

    public BoxCollider collider { get; protected set; }
    public float ending = 0.95f;
    public float cameraAnimationLength = 3f;
    public Transform cameraEnd;
    public float cameraEndTime = 2f;
    public EaserEase cameraEase;
    public AudioSource coinSound;
    public AudioSource hitSound;
    /// <summary>
    /// Flags last pushed by changeState, compared so that unchanged flags are not sent again.
    /// </summary>
    protected bool oldHit;
    protected bool oldAccelerating;
    protected bool oldDecelerating;
    protected bool oldMoving;
    protected bool oldBack;
    protected bool oldRun;
    /// <summary>
    /// World distance moved in one committed frame; currentRealSpace is the normalized progress of
    /// that same frame. The current values refresh in every commit that advanced, and the real
    /// values copy them once frames reaches zero.
    /// </summary>
    protected float realSpeed;
    protected float currentRealSpeed;

    protected float realSpace;
    protected float currentRealSpace;
    /// <summary>
    /// When true, the next changeState pushes its flags even if they equal the last ones, so the
    /// character gets a fresh state after enable.
    /// </summary>
    protected bool forceChanging = true;
    public int coins { 
        get {
            return _coins;
        }

        // Negative values become 0, so a hit with no coins leaves 0; every write goes to
        // monitor.extraPoints, so monitor must be assigned before OnEnable resets the count.
        protected set {
            if(value < 0) {
                _coins = 0;
            } else {
                _coins = value;
            }

            monitor.extraPoints = _coins;
        }
    }

    protected int _coins;
    /// <summary>
    /// Countdown after enable or a hit: Update copies the measured values only when it is 0, so
    /// starting from 2 the first capture happens on the third Update.
    /// </summary>
    protected int frames = 2;

    [HideInInspector]
    public bool paused = false;

    protected State state;
    protected State oldState;
    /// <summary>
    /// Number of overlapping draggable obstacles, plus one while a hit coroutine runs; Update moves
    /// nothing while it is above zero.
    /// </summary>
    protected int collisions = 0;
    protected bool inHit = false;

    protected float[] speedUpStarts;
    protected float[] speedUpLenghts;

    protected CharacterBase characterBase;

    /// <summary>
    /// Draws a random length in [speedUpLengthMin, speedUpLengthMax] for each speed-up, then places
    /// each start after the previous one by minimumDistanceBetweenSpeedUps plus a random share of
    /// the space left after reserving the later lengths, their gaps and finalSpeedUpArea.
    /// </summary>
    public void generateIntervals(){
        System.Random random = new System.Random();

        speedUpLenghts = new float[numOfRandomSpeedUps];

        for(int i = 0; i < numOfRandomSpeedUps; i++){
            speedUpLenghts[i] = (float)random.NextDouble() * (speedUpLengthMax - speedUpLengthMin) + speedUpLengthMin;
        }

        speedUpStarts = new float[numOfRandomSpeedUps];

        float startPoint = initialSpeedUpArea;

        for(int n = 0; n < numOfRandomSpeedUps; n++){
            float lenghts = 0f;

            for(int i = n + 1; i < numOfRandomSpeedUps; i++)
            {
                lenghts += speedUpLenghts[i];
            }

            // Example with 3 speed-ups, later lengths 0.2 and 0.2 and the defaults: n = 0 reserves
            // 0.2 + 0.2 + 0.1 × 2 + 0.1 = 0.7, so validSpace = 1 − 0.1 − 0.7 = 0.2 and the first
            // start falls between 0.2 and 0.4.
            lenghts += minimumDistanceBetweenSpeedUps * (numOfRandomSpeedUps - n - 1) + finalSpeedUpArea;

            float validSpace = 1f - startPoint - lenghts;
            // The new start becomes the reference point for the next interval.
            startPoint = speedUpStarts[n] = startPoint + minimumDistanceBetweenSpeedUps + (float) random.NextDouble() * validSpace;
        }
    }

    /// <summary>
    /// True when t lies inside any interval, both ends included; it needs the arrays that
    /// generateIntervals builds.
    /// </summary>
    public bool isWithHigherSpeed(float t){
        for(int i = 0; i < numOfRandomSpeedUps; i++){
            if(t >= speedUpStarts[i] && t <= speedUpLenghts[i] + speedUpStarts[i]){
                return true;
            }
        }

        return false;
    }

    protected void Awake(){
        collider = GetComponentInChildren<BoxCollider>();
    }

    protected void advance(bool hit = false){
        // The previous state is kept so commit can tell whether progress increased this frame.
        oldState = state;

        bool higherSpeed = isWithHigherSpeed(state.position);

        float desiredSpeed = higherSpeed ? this.higherSpeed : normalSpeed;

        // At or above the target the position moves at constant speed; below it, the frame uses
        // the average speed speed + acceleration·dt/2, matching the speed increase applied next.
        if(state.speed >= desiredSpeed)
        {
            state.position += state.speed * Time.deltaTime;
        }
        else
        {
            state.position += (state.speed + acceleration * Time.deltaTime / 2f) * Time.deltaTime;
        }

        // Speed steps toward the target by acceleration·dt and is clamped so it never overshoots;
        // equal speed is reported as accelerating.
        if(state.speed <= desiredSpeed){
            changeState(hit, true, false, true, false, higherSpeed);
            state.speed += acceleration * Time.deltaTime;
            if(state.speed > desiredSpeed){
                state.speed = desiredSpeed;
            }
        } else {
            changeState(hit, false, true, true, false, higherSpeed);
            state.speed -= acceleration * Time.deltaTime;
            if(state.speed < desiredSpeed){
                state.speed = desiredSpeed;
            }
        }

        // Clamping keeps the sampled normalized time inside the clip and lets ended turn true once
        // position reaches ending.
        state.position = Mathf.Clamp01(state.position);
    }

    protected Vector3 startPosition;
    protected Vector3 startPos;

    protected void commit(){
        // oldPos is taken before sampling so the world movement caused by this frame's sample can
        // be measured.
        Vector3 oldPos = transform.position;
        oscillate();

        if(anim != null){
            // Sampling the clip at normalizedTime equal to position places the walker on its path.
            anim[anim.clip.name].normalizedTime = state.position;
            anim.Sample();
        }

        // Restores the local offset captured in OnEnable, so the measured world movement comes
        // only from the transforms above this one.
        transform.localPosition = startPos;

        Vector3 newPos = transform.position;

        // Measurements are kept only when progress increased, so a frame held at the clamp never
        // yields a zero distance ratio.
        if(state.position > oldState.position){
            currentRealSpeed = (newPos - oldPos).magnitude;
            currentRealSpace = state.position - oldState.position;
        }

        flatCollider = Utilities.Utilities.flat(collider);
    }

    /// <summary>
    /// Advances the oscillation clip by the world distance travelled since the last call times
    /// oscillateMultiplier; its playback speed is set to 0 in OnEnable, so it only moves when the
    /// walker does.
    /// </summary>
    protected void oscillate(){
        float length = (transform.position - startPosition).magnitude;
        startPosition = transform.position;

        if(oscillation != null){
            oscillation[oscillation.clip.name].normalizedTime += length * oscillateMultiplier;
            oscillation.Sample();
        }
    }

    protected void OnEnable(){
        generateIntervals();

        state.initialize();
        oldState.initialize();

        // A hit coroutine stopped here never reaches its own decrement, so its collisions
        // increment is undone just below.
        StopAllCoroutines();

        coins = 0;

        startPosition = transform.position;

        forceChanging = true;

        if(inHit){
            collisions--;
            inHit = false;
        }

        paused = false;

        frames = 2;

        if(oscillation != null){
            oscillation[oscillation.clip.name].speed = 0;
            oscillation.Play();
        }

        // startPos is what commit restores after every sample.
        startPos = transform.localPosition;

        flatCollider = Utilities.Utilities.flat(collider);
    }

    protected void slides(bool currently){
        Debug.Log(currently);
        paused = currently;
    }

    /// <summary>
    /// Pushes six movement flags to the CharacterBase found lazily under babyPosition, returning
    /// early when all match the last push and forceChanging is clear.
    /// </summary>
    protected void changeState(bool hit, bool accelerating, bool decelerating, bool moving = true, bool back = false, bool run = false) {
        if(
            oldHit == hit &&
            oldAccelerating == accelerating &&
            oldDecelerating == decelerating &&
            oldMoving == moving &&
            oldBack == back &&
            oldRun == run &&
            !forceChanging
        ) {
            return;
        }

        oldHit = hit;
        oldAccelerating = accelerating;
        oldDecelerating = decelerating;
        oldMoving = moving;
        oldBack = back;
        oldRun = run;

        forceChanging = false;

        if(characterBase == null){
            characterBase = babyPosition.GetComponentInChildren<CharacterBase>();
        }

        CharacterBase.State state = characterBase.state;

        // The old flags are already stored at this point, so once walkerEnded is set, later
        // identical calls return early without writing.
        if(state.walkerEnded) return;

        state.walkerHit = hit;
        state.walkerAccelerate = accelerating;
        state.walkerDecelerate = decelerating;
        state.walkerForward = !back;
        state.walkerRun = run;
        state.walkerMove = moving;

        characterBase.state = state;
    }

    protected void Update() {
        // Progress halts while an obstacle overlaps, a hit plays, or paused is set.
        if(collisions > 0 || inHit) return;
        if(paused) return;

        advance();
        commit();

        if(frames == 0){
            realSpeed = currentRealSpeed;
            realSpace = currentRealSpace;
        }

        if(frames > 0){
            frames -= 1;
        }
    }


    /// <summary>
    /// Hit sequence: lose a coin, stand still for firstWaitOnHit, ease baseElement back by
    /// backVector over backOnHitTime, stand for secondWaitOnHit, then accelerate forward to the
    /// start position. collisions is raised here and lowered at the end, keeping Update halted
    /// throughout.
    /// </summary>
    protected IEnumerator hit(){
        inHit = true;
        hitSound.Play();
        collisions++;
        frames = 2;
        coins -= 1;
        changeState(true, false, false, false);

        yield return new WaitForSeconds(firstWaitOnHit);

        changeState(false, false, false, true, true);

        float time = Time.time;

        Vector3 position = baseElement.localPosition;

        do {
            float oldTimeValue = Time.time;
            bool inPaused = false;

            while(paused) {
                inPaused = true;
                yield return null;
            }

            // Time spent paused is added to the start time so the eased back movement resumes
            // where it stopped.
            if(inPaused) time += (Time.time - oldTimeValue);

            float t = (Time.time - time) / backOnHitTime;

            baseElement.localPosition = Easer.EaseVector3(backEaseType, position, position + backVector, t);
            oscillate();

            yield return null;
        } while(Time.time - time < backOnHitTime);

        changeState(false, false, false, false);

        yield return new WaitForSeconds(secondWaitOnHit);

        bool higherSpeed = isWithHigherSpeed(state.position);

        changeState(false, false, false, true, false, higherSpeed);

        float nSpeed = higherSpeed ? this.higherSpeed : normalSpeed;

        // Converts path speed into fractions of the back distance per second: realSpeed 0.05 over
        // realSpace 0.01 gives 5 world units per unit of position, so with a backVector of length
        // 1 a normalSpeed of 0.01 becomes a maxSpeed of 0.05.
        float multiplier = realSpeed / (backVector.magnitude * realSpace);

        float maxSpeed = nSpeed * multiplier;

        float a = acceleration * multiplier;

        float speed = 0;
        float pos = 0;

        do {
            while(paused) {
                yield return null;
            }

            oldState.speed = speed;

            if(speed >= maxSpeed)
            {
                pos += speed * Time.deltaTime;
            }
            else
            {
                pos += (speed + a * Time.deltaTime / 2f) * Time.deltaTime;
            }

            if(state.speed <= maxSpeed){
                changeState(true, true, false);
                speed += a * Time.deltaTime;
                if(speed > maxSpeed){
                    speed = maxSpeed;
                }
            } else {
                changeState(true, false, true);
                speed -= a * Time.deltaTime;
                if(speed < maxSpeed){
                    speed = maxSpeed;
                }
            }

            pos = Mathf.Clamp01(pos);

            // pos runs from 0 at the pushed-back spot to 1 at the original position.
            baseElement.localPosition = Vector3.Lerp(position + backVector, position, pos);
            oscillate();

            yield return null;
        } while(pos < 1f);

        // The return speed is converted back to path units so advance continues smoothly from it.
        state.speed = speed / multiplier;

        baseElement.localPosition = position;
        oldState.position = state.position - realSpace;

        inHit = false;
        collisions--;
    }

    /// <summary>
    /// Only an active, enabled Coin counts: it plays the sound, adds one coin and is deactivated so
    /// it cannot be collected twice; in every other case it returns false and the caller goes on to
    /// check for an obstacle.
    /// </summary>
    protected bool tryCoin(Collider collider){
        Coin coin = collider.GetComponent<Coin>();

        if(coin == null) return false;

        if(coin.isActiveAndEnabled){
            coinSound.Play();
            coins += 1;

            collider.gameObject.SetActive(false);

            return true;
        }

        return false;
    }

    /// <summary>
    /// Each entering obstacle raises collisions, matched by the decrement in OnTriggerExit; a hit
    /// starts only if none is running.
    /// </summary>
    protected void OnTriggerEnter(Collider collider){
        if(tryCoin(collider)) return;
        if(collider.GetComponent<DraggableObject>() == null) return;

        collisions++;

        if(!inHit) StartCoroutine(hit());
    }

    /// <summary>
    /// Starts a new hit when an obstacle still overlaps after the previous hit ended, without
    /// counting it a second time.
    /// </summary>
    protected void OnTriggerStay(Collider collider){
        if(tryCoin(collider)) return;
        if(collider.GetComponent<DraggableObject>() == null) return;

        if(!inHit) StartCoroutine(hit());
    }

    protected void OnTriggerExit(Collider collider){
        if(tryCoin(collider)) return;
        if(collider.GetComponent<DraggableObject>() == null) return;

        collisions--;
    }

    public void endCamera() {
        StartCoroutine(endedCameraCoroutine());
    }

    /// <summary>
    /// Eases cameraPosition from its current pose to cameraEnd over cameraAnimationLength after
    /// disabling fixRotation, then snaps to the exact end pose because the last eased t can stay
    /// below 1.
    /// </summary>
    protected IEnumerator endedCameraCoroutine(){
        Vector3 startPos = cameraPosition.position;
        Quaternion startRot = cameraPosition.rotation;

        fixRotation.enabled = false;

        float time = Time.time;

        while(Time.time - time < cameraAnimationLength){
            yield return null;

            float t = (Time.time - time) / cameraAnimationLength;

            cameraPosition.position = Easer.EaseVector3(cameraEase, startPos, cameraEnd.position, t);
            cameraPosition.rotation = Easer.EaseQuaternion(cameraEase, startRot, cameraEnd.rotation, t);
        }

        cameraPosition.position = cameraEnd.position;
        cameraPosition.rotation = cameraEnd.rotation;

        yield return new WaitForSeconds(cameraEndTime);
    }

    /// <summary>
    /// True once position reaches ending, 0.95 by default, which comes before the end of the clip.
    /// </summary>
    public bool ended {
        get {
            return state.position >= ending;
        }
    }
}
