/*
 * Runs a car mini-game. setup instantiates the car, and the playAnimation callbacks run the start
 * or stop coroutines. These fade the screen, swap scene objects, move the camera and baby onto the
 * car, and later put everything back. During play, coins appear one at a time at shuffled places
 * through a chain of Invoke calls between showCoin and hideCoin. After totalCoins have been shown,
 * completedObjective is set and animate leaves through the back stack. Opening help slides cancels
 * pending Invokes, and restoreShowHide reschedules the one that was waiting.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CarAction : MonoBehaviour
{
  public GameObject[] hideObjects;
  public GameObject[] showObjects;
  public InputObject[] inputs;
  public Transform child;
  [HideInInspector]
  public bool paused;
  public new Camera camera;
	public Transform startPoint;
	public Transform defaultCameraPosition;
  public string objectsDataString = "objects";
  public float fov = 80f;
  public TextMonitor coinMonitor;
	public Transform backTarget;
	public PushableGUI[] pushableGUIs;

	public HelpAction helpAction;
	public HelpSlides slidesObject;
	public FullscreenFade fadeCamera;
	public Ciuccio[] ciucci;
	public float fadeTime = 1f;
	public float initialWait = 2f;
	public float waitAtEnd = 2f;
	public float waitForCoins = 2f;
	public int totalCoins = 20;
	public float timeForOneCoin = 10f;
	public float timeBetweenCoins = 2f;

	public BarDragInfo[] bars;

	public ObjectiveCar objective;
	public PlayAnimation playAnimation;

  public GameObject bookBar;
  public MyButton bookButton;
  public DragAnimation[] bookCloseAnimations;
  public DragAnimation[] bookOpenAnimations;
	public ObjectViewer book;

	public CarPad horizontalPad;
	public CarPad verticalPad;
	public Transform forwardReference;
	protected System.Random r = new System.Random();
	public Transform[] obstaclePlaces;
	public string[] obstacles;

	protected CarInGame currentCar;
	protected BackStack backStack;
  protected ObjectsData objectsData;
  protected InputStack inputStack;
  protected Transform oldParent;
  protected float oldFov;
	/// <summary>
	/// Set by hideCoin once the last coin is gone. animate polls it, and setupObjects(false)
	/// finalizes the coin monitor only when it is true.
	/// </summary>
	protected bool completedObjective = false;
	protected IEnumerator currentAnimation;

  protected CharacterBase characterBase;

  public bool inited { get; protected set;}

	/// <summary>
	/// Chosen each run as totalCoins entries from coinPlaces in random order; currentCoin counts
	/// how many have been used.
	/// </summary>
	protected Transform[] coinPositions;
	protected int currentCoin;
	protected Transform currentCoinTransform;
	public Transform[] coinPlaces;
	public GameObject coin;
	/// <summary>
	/// These fields hold the Time.time at which the current wait for hideCoin or showCoin began, or
	/// -1 when no such wait is pending.
	/// </summary>
	private float timeShowCoin = -1f;
	private float timeHideCoin = -1f;


	protected Transform babyPosition;

	//-1 means not set
	protected float startSlidesTime = -1f;

	#region setup
	/// <summary>
	/// Must run before the start coroutine, which reads currentCar throughout.
	/// </summary>
	public void setup(GameObject car)
	{
		this.inited = false;
    currentCar = Instantiate(car).GetComponentInChildren<CarInGame>();
		currentCar.carAction = this;
	}
	#endregion
	
	#region Unity methods
	// Use this for initialization
	protected void Start ()
	{
    backStack = BackStack.getBackStack();
    var scene = SwapScene.GetScene(transform);
    objectsData = (scene.data[objectsDataString].data as ObjectsData);
    inputStack = scene.inputStack;
	}
	
	/// <summary>
	/// Reschedules the Invoke that slides cancelled, using the paused time delta. Example: a coin
	/// shown at 10, paused at 13 and resumed at 20 gives delta 7. hideCoin then runs after 10 - 20
	/// + 7 + 10 = 7 seconds with timeForOneCoin 10, which is the time it still had left. A pending
	/// showCoin uses the same formula with timeHideCoin.
	/// </summary>
	protected void restoreShowHide(float delta)
	{
		if(timeShowCoin >= 0f)
		{
			Invoke ("hideCoin", timeShowCoin - Time.time + delta + timeForOneCoin);
		}
		if(timeHideCoin >= 0f)
		{
			Invoke ("showCoin", timeHideCoin - Time.time + delta + timeForOneCoin);
		}
	}

	/// <summary>
	/// Clears any leftover coin. If coins remain, it spawns the next one at
	/// coinPositions[currentCoin], advances the index and schedules hideCoin after timeForOneCoin.
	/// </summary>
	protected void showCoin()
	{
		timeHideCoin = -1f;
		
		if(currentCoinTransform != null)
		{
			Destroy(currentCoinTransform.gameObject);
		}

		if(currentCoin == totalCoins)
		{
			return;
		}

		currentCoinTransform = Instantiate(coin).transform;
		currentCoinTransform.parent = coinPositions[currentCoin++];
		currentCoinTransform.localPosition = Vector3.zero;
		currentCoinTransform.localRotation = Quaternion.identity;
		currentCoinTransform.localScale = Vector3.one;
		
		timeShowCoin = Time.time;
		
		Invoke ("hideCoin", timeForOneCoin);
	}
	
	/// <summary>
	/// Ends the current coin by timeout or through getCoin. After the last coin it sets
	/// completedObjective; otherwise it schedules showCoin after timeBetweenCoins.
	/// </summary>
	protected void hideCoin()
	{
		timeShowCoin = -1f;

		if(currentCoinTransform != null)
		{
			Destroy(currentCoinTransform.gameObject);
			currentCoinTransform = null;
		}

		if(currentCoin == totalCoins)
		{
			completedObjective = true;
		}
		else
		{
			timeHideCoin = Time.time;
			Invoke ("showCoin", timeBetweenCoins);
		}
	}
	
	/// <summary>
	/// With a coin showing, cancels its timed hideCoin and runs it at once so the gap before the
	/// next coin starts now. With no coin showing, it does nothing.
	/// </summary>
	public void getCoin()
	{
		if(currentCoinTransform == null)
			return;

		CancelInvoke("hideCoin");
		hideCoin();
	}
	
	/// <summary>
	/// Copies the pose of babyPosition to child every frame after Update, so the baby rides with
	/// the car.
	/// </summary>
	protected void LateUpdate()
	{
		if(babyPosition == null)
			return;

			child.transform.position = babyPosition.position;
			child.transform.rotation = babyPosition.rotation;
	}
	#endregion
	
  /// <summary>
  /// When show is true, it disables inputs, mounts the car at startPoint, seats the baby, takes
  /// over the camera, prepares the coin monitor and places obstacles and coin spots. When show is
  /// false, it undoes these steps and cancels all Invokes. In both cases it rescans inputs at the
  /// end.
  /// </summary>
  protected void setupObjects(bool show)
    {
      if (show)
      {
				inputStack.disableInputs(inputs, true);

				var carT = currentCar.transform;
				// When destroyIt is set it acts as the car's root, so that object is moved here
				// and destroyed on hide.
				if(currentCar.destroyIt != null)
				{
					carT = currentCar.destroyIt.transform;
				}
				
				carT.parent = startPoint;
				carT.localPosition = Vector3.zero;
				carT.localRotation = Quaternion.identity;
				carT.localScale = Vector3.one;
			

			Transform position = currentCar.babyPosition;

			// Stops the car's own collider from hitting the colliders on the baby's seat.
			if(position != null)
			{
				foreach(Collider child in position.GetComponentsInChildren<Collider>())
				{
					Physics.IgnoreCollision(currentCar.collider, child);
				}
			}
			
			if(position == null)
				position = currentCar.transform;

			babyPosition = position;
			
			LateUpdate();
			
			Transform cameraPosition = currentCar.cameraPosition;
			if(cameraPosition == null)
				cameraPosition = defaultCameraPosition;

			this.oldParent = camera.transform.parent;
			this.oldFov = camera.fieldOfView;
			camera.transform.parent = cameraPosition;
			camera.transform.localPosition = Vector3.zero;
			camera.transform.localRotation = Quaternion.identity;
			camera.fieldOfView = fov;
			
			currentCar.monitor = this.coinMonitor;
			currentCar.reset();

			this.coinMonitor.extraPoints = 0;
			this.coinMonitor.alternativeTotal = totalCoins;
			this.coinMonitor.alternativeMode = true;
			this.coinMonitor.refreshFast();
			

				//Add obstacles
				int currentObstacle = 0;
				// Each obstacle gets one random sort key, which shuffles the list. obstaclePlaces
				// needs at least as many entries as obstacles.
				foreach(var obstacle in obstacles.OrderBy(x => r.NextDouble()))
				{
					var instantiatedObject = (Instantiate(Resources.Load(obstacle, typeof(GameObject))) as GameObject).transform;
					instantiatedObject.parent = obstaclePlaces[currentObstacle++];
					instantiatedObject.localPosition = Vector3.zero;
					instantiatedObject.localRotation = Quaternion.identity;
					instantiatedObject.localScale = Vector3.one;
				}

				// Needs at least totalCoins coinPlaces, because showCoin indexes coinPositions up
				// to totalCoins - 1.
				coinPositions = coinPlaces.OrderBy(x => r.NextDouble()).Take(totalCoins).ToArray();
				currentCoin = 0;


			if(currentCoinTransform != null)
			{
				Destroy(currentCoinTransform.gameObject);
			}

			currentCoinTransform = null;

			if(slidesObject != null)
			{
				slidesObject.receiver = this.gameObject;
			}
			timeShowCoin = -1f;
      timeHideCoin = -1f;

			startSlidesTime = -1f;
    }
        else
        {
				camera.transform.parent = this.oldParent;
				camera.fieldOfView = this.oldFov;

					camera.transform.localPosition = Vector3.zero;
					camera.transform.localRotation = Quaternion.identity;
			    Destroy(currentCar.destroyIt != null? currentCar.destroyIt : currentCar.gameObject);

					child.transform.parent = backTarget;
					child.transform.localPosition = Vector3.zero;
					child.transform.localRotation = Quaternion.identity;

          babyPosition = null;

			    coinMonitor.alternativeMode = false;
          if (completedObjective)
          {
            coinMonitor.finalize();
          }

			    coinMonitor.extraPoints = 0;
			    coinMonitor.refreshFast();

				//Remove obstacles
				foreach(var obstacle in obstaclePlaces)
				{
					foreach (Transform t in obstacle)            {
						Destroy(t.gameObject);
					}
				}

				this.CancelInvoke();

				if(currentCoinTransform != null)
				{
					Destroy(currentCoinTransform.gameObject);
				}
				
				currentCoinTransform = null;

				if(slidesObject != null)
				{
					slidesObject.receiver = null;
				}
        }

      inputStack.rescan(false);
    }

    /// <summary>
    /// Switches scene objects and GUI for the game view before calling setupObjects. On hide, bars
    /// expand instantly; on show, each pushableGUI is disabled and its show timer reset.
    /// </summary>
    protected void setup(bool show)
    {
      foreach(var h in hideObjects)
      {
        h.SetActive(!show);
      }

      foreach(var h in showObjects)
      {
        h.SetActive(show);
      }

			if(!show)
			{
				foreach(var bar in bars)
				{
					bar.instantExpansion(true);
				}
			}
			
			foreach(var pushableGUI in this.pushableGUIs)
			{
				if(show)
				{
					pushableGUI.nextShowTime = 0f;
					pushableGUI.nextShowCount = 2f;
				}
				pushableGUI.enabled = !show;
			}

      setupObjects(show);

			if(helpAction != null)
			{
				helpAction.actived = !show;
				slidesObject.actived = show;
				slidesObject.stop ();
			}
    }

	/// <summary>
	/// Takes true when help slides open and false when they close. The first pause records the time
	/// and cancels every Invoke. Resuming passes the paused duration to restoreShowHide and clears
	/// the mark.
	/// </summary>
	public void slides(bool currently)
	{
		paused = currently;
		horizontalPad.blockSwipe = paused;
		verticalPad.blockSwipe = paused;

		if(currently && startSlidesTime < 0f)
		{
			startSlidesTime = Time.time;
			CancelInvoke();//All events are frozen!
		}
		else
		{
			restoreShowHide(Time.time - startSlidesTime);
			startSlidesTime = -1f;
		}
	}

	/// <summary>
	/// Moves fadeCamera.factor from 0 to 1 over fadeTime, or from 1 to 0 when fadeIn is false, one
	/// step per frame. Example: fadeTime 2 with 0.5 s elapsed gives 0.25 fading in and 0.75 fading
	/// out.
	/// </summary>
	protected IEnumerator fade(bool fadeIn = true)
	{
		float time = Time.time;
		
		while(true)
		{
			yield return null;
			
			var t = Mathf.Clamp((Time.time - time)/fadeTime, 0, 1);

			if(!fadeIn)
			{
				t = Mathf.Clamp(1-t, 0, 1);
			}

			fadeCamera.factor = t;

			
			if((t >= 1f && fadeIn)
			   || (t <= 0 && !fadeIn))
			{
				break;
			}
		}
	}

  /// <summary>
  /// Only the end of a forward playAnimation starts the start coroutine. Any running start or stop
  /// is stopped first, so the two do not run together.
  /// </summary>
  protected void endPlayAnimation(bool reverse)
  {
	  if(reverse)
	  {
			return;
	  }
	  
	  if(currentAnimation != null)
	  {
		  StopCoroutine(currentAnimation);
	  }
	  
	  currentAnimation = start ();
	  
	  StartCoroutine(currentAnimation);
  }
	
	protected void startPlayAnimation(bool reverse)
	{
		StopCoroutine("animate");

		if(!reverse)
		{
			return;
		}
		
		if(currentAnimation != null)
		{
			StopCoroutine(currentAnimation);
		}
		
		currentAnimation = stop ();
	
		StartCoroutine(currentAnimation);
	}

	protected IEnumerator start()
	{
		// Cancels a return queued by an earlier run, which would otherwise go back during this
		// one.
		StopCoroutine("goBackLater");
		completedObjective = false;

		foreach(var ciuccio in this.ciucci)
		{
			ciuccio.delete();
		}

		yield return StartCoroutine(fade ());

    foreach(var bar in this.bars)
    {
      bar.instantExpansion(false);//it will be setup in the beginning of the animation
    }

		setup (true);

		if(slidesObject != null)
		{
			slidesObject.receiver = this.currentCar.gameObject;
		}

		if(this.characterBase == null)
		{
			this.characterBase = child.GetComponentInChildren<CharacterBase>();
		}

    var chstate = characterBase.state;
    chstate.car = true;
    chstate.carHit = false;
    characterBase.state = chstate;
    //Force the update to avoid the transition to directly start from another state!
    characterBase.setupAnimationNow(false);
    //Or nested!

		if(!objectsData.helpCarDone)
		{
			objectsData.helpCarDone = true;
			objectsData.change();
			slidesObject.ButtonClicked();
		}

    // Started by name so that StopCoroutine("animate") in startPlayAnimation, start and stop can
    // find it.
    StopCoroutine("animate");
    StartCoroutine("animate");
		yield return StartCoroutine(fade (false));

	}

	/// <summary>
	/// Schedules the first coin and enables the car after initialWait. It then waits for
	/// completedObjective, reports the objective, waits waitAtEnd and any pause, and finally starts
	/// goBackLater.
	/// </summary>
	protected IEnumerator animate()
	{
		Invoke("showCoin", waitForCoins);

		yield return new WaitForSeconds(initialWait);

		inited = true;
    currentCar.enabled = true;
		
		while(!completedObjective)
		{
			yield return null;
		}

		if(objective != null)
		{
			objective.tryDone();
		}

		yield return new WaitForSeconds(waitAtEnd);

		while(currentCar.paused || paused)
		{
			yield return null;
		}

    StartCoroutine ("goBackLater");
	}

  /// <summary>
  /// Started by name so that a new start can cancel it. After another waitAtEnd, it goes back
  /// through the back stack.
  /// </summary>
  protected IEnumerator goBackLater()
  {
    yield return new WaitForSeconds(waitAtEnd);

    backStack.goBack(playAnimation);
  }

	public void setupHitAnimation()
	{
		if(this.characterBase == null)
		{
			this.characterBase = child.GetComponentInChildren<CharacterBase>();
		}

    var chstate = characterBase.state;
    chstate.carHit = true;
    characterBase.state = chstate;
	}
	
	protected IEnumerator stop()
	{
		yield return StartCoroutine(fade ());

		StopCoroutine ("animate");

		child.parent = backTarget;
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;

    if(this.characterBase == null)
    {
      this.characterBase = child.GetComponentInChildren<CharacterBase>();
    }
    var chstate = characterBase.state;
    chstate.car = false;
    characterBase.state = chstate;
    //Force the update to avoid the transition to directly start from another state!
    characterBase.setupAnimationNow(false);

		inputStack.enableInputs();

		setup(false);
		completedObjective = false;
		
		if(slidesObject != null)
		{
			slidesObject.receiver = null;
		}
		
		yield return StartCoroutine(fade (false));
	}
}
