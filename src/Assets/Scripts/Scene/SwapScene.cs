/*
 * Root component of each scene. It finds or creates shared services, groups the SwapSceneAction
 * components on its object by level, and runs them as the scene's fade-in or fade-out. Each
 * service is looked up on the children of the SceneManager object; failing that, it is
 * instantiated from a Resources prefab named by a string field, then cached. When a MySceneManager
 * exists, Awake registers the scene with it and disables this component; the manager later enables
 * it and calls swap. Fade-out ends with the manager's completeDisabled, which lets a pending load
 * continue.
 */
using UnityEngine;

using System.Collections;
using System.Collections.Generic;




public class SwapScene : MonoBehaviour
{

	public string sceneName;

	public InputStack currentStack;

	/// <summary>
	/// These string fields are the Resources prefab names, loaded only when the matching service is
	/// not already present under the manager.
	/// </summary>
	public string internationalizationString = "internationalization";

	public string backStackString = "backStack";

	public string dataString = "data";

	public string inputString = "input";

	public string waiterString = "waiter";
	public string destroyerString = "destroyer";

	public string shopString = "shop";

	public string playGamesString = "playGames";

    public string touchManager = "TouchManager";


	/// <summary>
	/// When true, each swap sets data.canChangeSaving to true.
	/// </summary>
	public bool canChangeSaving = true;

    public TextBoxShower boxFallback;

	/// <summary>
	/// Caches the first InputStack among the children, inactive ones included. If there is none,
	/// the value stays null and the search is repeated on each access.
	/// </summary>
	public InputStack inputStack {
		get {
			if (currentStack == null) {
				InputStack[] stacks = GetComponentsInChildren<InputStack> (true);
				if (stacks.Length > 0) {
					currentStack = stacks [0];
				}
			}
			return currentStack;
		}
	}

    public ObjectiveManager objectiveManager;


    public UnityEngine.ShaderVariantCollection shaderVariantCollection;

	
	/// <summary>
	/// Actions are keyed by level, and the SortedDictionary makes fadeRoutine run the levels in
	/// ascending order.
	/// </summary>
	protected SortedDictionary<float, List<SwapSceneAction>> actions;
	/// <summary>
	/// Set by OnEnable, so OnDisable starts no fade-out on a component that was never enabled.
	/// </summary>
	protected bool wasEnabled;

	protected MySceneManager _manager;
	/// <summary>
	/// Finds the object named SceneManager on first use. If there is none, the value stays null and
	/// the search is retried on the next access.
	/// </summary>
	public MySceneManager manager {
		get {
			if (_manager == null) {
				GameObject sceneManager = GameObject.Find ("SceneManager");
				if (sceneManager != null) {
					_manager = sceneManager.GetComponent<MySceneManager>();

				}
			}
			return _manager;
		}
	}


	protected InternationalizationBase _internationalization;
	public InternationalizationBase internationalization {
		get {
			if (_internationalization != null) {
				return _internationalization;
			} 

			// Services created here are parented under the manager, so they outlive the scene
			// object the manager destroys when loading another. Without a manager they are
			// parented under this scene.
			Transform curTransform = transform;

			if (manager != null) {
				curTransform = manager.transform;
				foreach (Transform t in curTransform) {
                    // On each child, a LanguageSelector is preferred over any other
                    // InternationalizationBase.
                    InternationalizationBase i = t.GetComponent<LanguageSelector>();
                    if (i == null)
                    {
                        i = t.GetComponent<InternationalizationBase> ();
                    }
                    
					if (i != null) {
						_internationalization = i;
                        return _internationalization;
					}
				}
			}

			GameObject internationalization = GameObject.Instantiate (Resources.Load (internationalizationString)) as GameObject;

            _internationalization = internationalization.GetComponent<LanguageSelector>();
			if (_internationalization == null) {
				_internationalization = internationalization.GetComponent<InternationalizationBase> ();
			}
			_internationalization.transform.parent = curTransform;

			return _internationalization;
		}
	}

	protected BackStack _backStack;
	/// <summary>
	/// Follows the same find-or-create pattern as internationalization: the first direct child of
	/// the manager holding the component wins.
	/// </summary>
	public BackStack backStack {
		get {
			if (_backStack != null) {
				return _backStack;
			} 
			

			Transform curTransform = transform;
			if (manager != null) {
				curTransform = manager.transform;
				foreach (Transform t in curTransform) {
					BackStack m = t.GetComponent<BackStack> ();
					if (m != null) {
						_backStack = m;
						return _backStack;
					}
				}
			}

			_backStack = (GameObject.Instantiate (Resources.Load (backStackString)) as GameObject).GetComponent<BackStack> ();
			_backStack.transform.parent = curTransform;

			return _backStack;
		}
	}
	
	protected Data _data;
	public Data data {
		get {
			if (_data != null) {
				return _data;
			} 
			
			Transform curTransform = transform;
			if (manager != null) {
				curTransform = manager.transform;
				foreach (Transform t in curTransform) {
					Data m = t.GetComponent<Data> ();
					if (m != null) {
						_data = m;
						return _data;
					}
				}
			}
			
			_data = (GameObject.Instantiate (Resources.Load (dataString)) as GameObject).GetComponent<Data> ();
			_data.transform.parent = curTransform;
			
			return _data;
		}
	}
	
	protected InputManager _input;
	public InputManager input {
		get {
			if (_input != null) {
				return _input;
			} 
			
			Transform curTransform = transform;
			if (manager != null) {
				curTransform = manager.transform;
				foreach (Transform t in curTransform) {
					InputManager m = t.GetComponent<InputManager> ();
					if (m != null) {
						_input = m;
						return _input;
					}
				}
			}
			
			_input = (GameObject.Instantiate (Resources.Load (inputString)) as GameObject).GetComponent<InputManager> ();
			_input.transform.parent = curTransform;
			
			return _input;
		}
	}
	
	protected Wait _waiter;
	public Wait waiter {
		get {
			if (_waiter != null) {
				return _waiter;
			} 
			
			Transform curTransform = transform;
			if (manager != null) {
				curTransform = manager.transform;
				foreach (Transform t in curTransform) {
					Wait m = t.GetComponent<Wait> ();
					if (m != null) {
						_waiter = m;
						return _waiter;
					}
				}
			}
			
			_waiter = (GameObject.Instantiate (Resources.Load (waiterString)) as GameObject).GetComponent<Wait> ();
			_waiter.transform.parent = curTransform;
			
			return _waiter;
		}
	}

	protected Destroyer _destroyer;
	public Destroyer destroyer {
		get {
			if (_destroyer != null) {
				return _destroyer;
			} 
			

			// Runs scene initialisation if Unity has not called Awake yet. When Awake itself
			// reaches destroyer, the initialized flag makes this nested call return at once.
			Awake ();
			Transform curTransform = transform;
			if (manager != null) {
				curTransform = manager.transform;
				foreach (Transform t in curTransform) {
					Destroyer m = t.GetComponent<Destroyer> ();
					if (m != null) {
						_destroyer = m;
						return _destroyer;
					}
				}
			}
			
			_destroyer = (GameObject.Instantiate (Resources.Load (destroyerString)) as GameObject).GetComponent<Destroyer> ();
			_destroyer.transform.parent = curTransform;
			
			return _destroyer;
		}
	}

	protected Shop _shop;
	public Shop shop {
		get {
			if (_shop != null) {
				return _shop;
			} 
			
			Transform curTransform = transform;
			if (manager != null) {
				curTransform = manager.transform;
				foreach (Transform t in curTransform) {
					Shop m = t.GetComponent<Shop> ();
					if (m != null) {
						_shop = m;
						return _shop;
					}
				}
			}
			
			_shop = (GameObject.Instantiate (Resources.Load (shopString)) as GameObject).GetComponent<Shop> ();
			_shop.transform.parent = curTransform;
			
			return _shop;
		}
	}
	
	protected PlayGames _playGames;
	public PlayGames playGames {
		get {
			if (_playGames != null) {
				return _playGames;
			} 
			
			Transform curTransform = transform;
			if (manager != null) {
				curTransform = manager.transform;
				// Unlike the other getters, this searches the manager object and its whole
				// subtree, not only direct children.
				PlayGames m = curTransform.GetComponentInChildren<PlayGames> ();
				if (m != null) {
					_playGames = m;
					return _playGames;
				}
			}
			
			_playGames = (GameObject.Instantiate (Resources.Load (playGamesString)) as GameObject).GetComponent<PlayGames> ();
			_playGames.transform.parent = curTransform;
			
			return _playGames;
		}
	}
	
	
	protected bool initialized;
	/// <summary>
	/// Guarded by initialized because the destroyer getter can also call it.
	/// </summary>
	protected void Awake() {
		if (initialized) {
			return;
		}
		initialized = true;

		// Runs before the actions are collected, broadcasting changeScene so descendants and
		// services learn which scene is current.
		setupScene ();

        actions = new SortedDictionary<float, List<SwapSceneAction>>();

		GameObject sceneManager = GameObject.Find ("SceneManager");

		MySceneManager mysceneManager = null;
		if (sceneManager != null) {
			mysceneManager = sceneManager.GetComponent<MySceneManager>();
        }

        // A scene only creates its own touch manager when it runs without a manager, because
        // MySceneManager.Start creates one itself.
        if (mysceneManager == null)
        {
            GameObject.Instantiate(Resources.Load(touchManager) as GameObject);
        }



        // Actions with the same level share one list and run together.
        foreach (SwapSceneAction a in GetComponents<SwapSceneAction>()) {
            if ((! actions.ContainsKey (a.level))) {
                actions[a.level] = new List<SwapSceneAction> ();
            }
            actions [a.level].Add (a);
        }
		
		// Under a manager the scene starts disabled, so OnEnable does not start the fade-in by
		// itself. The manager enables it and calls swap once the load is done.
		if (mysceneManager != null) {
            enabled = false;
			_manager = mysceneManager;
			_manager.sceneLoaded(this);
		}

		destroyer.cleanMemory ();


	}
	
	protected void Start () {
		Easer.Initialize ();

	}
	
	/// <summary>
	/// Tells this object's descendants and the internationalization and back stack services which
	/// scene is current, resets all text boxes, and prewarms shaders. It is called in Awake and
	/// again at each fade-in.
	/// </summary>
	public void setupScene() {
		BroadcastMessage ("changeScene", this, SendMessageOptions.DontRequireReceiver);
		internationalization.BroadcastMessage ("changeScene", this, SendMessageOptions.DontRequireReceiver);
		backStack.BroadcastMessage ("changeScene", this, SendMessageOptions.DontRequireReceiver);
        TextBoxShower.resetAll();
        
        if (shaderVariantCollection != null)
        {
            shaderVariantCollection.WarmUp();
        }
	}

	/// <summary>
	/// Stops any fade still running on this component before starting the fade-in.
	/// </summary>
	public void swap() {
		StopAllCoroutines ();
		StartCoroutine ("fadeRoutine", true);
		if (canChangeSaving) {
			data.canChangeSaving = true;
		}
	}

	protected void OnEnable() {
		wasEnabled = true;
		// With no manager, nothing else would start the fade-in, so it is started here.
		if (manager == null) {
			swap ();
		}


	}

	protected void OnDisable() {

        if (!wasEnabled) return;
        StopAllCoroutines();
        // Coroutines cannot start on an inactive GameObject, so deactivating the whole object gets
        // no fade-out.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine("fadeRoutine", false);
        }
    }

    public void exitSwap() {
		StopAllCoroutines ();
		StartCoroutine ("fadeRoutine", false);
	}
	/// <summary>
	/// Runs the actions level by level: every action in a level is stepped until all have finished,
	/// and only then does the next level start. A null yield resumes the action within the same
	/// frame; any other value resumes it on the next frame.
	/// </summary>
	protected IEnumerator fadeRoutine(bool fadeIn) {
		if (fadeIn) {
			// Fade-in stops the waiter, enables input, and re-runs setupScene before the actions
			// run. Fade-out instead disables input first.
			waiter.stopWait(true);
			InputStack i = inputStack;
			if (i != null) {
				inputStack.enableInputs();
			}
			setupScene();
		} else {
			InputStack i = inputStack;
			if (i != null) {
				inputStack.disableInputs();
			}
		}
		
		foreach (KeyValuePair<float, List<SwapSceneAction>> level in actions) {
			// Start all the coroutines
			List<IEnumerator> actives = new List<IEnumerator>();
			foreach (SwapSceneAction a in level.Value) {
				actives.Add(a.fade (fadeIn));
			}
			
			List<IEnumerator> waiting = new List<IEnumerator>();
			
			while (true) {
				// How many coroutines are still alive?
				while (actives.Count > 0) {
					List<IEnumerator> schedule = new List<IEnumerator>();
					
					foreach (IEnumerator e in actives) {
						// Move the coroutine forwards
						bool finished = e.MoveNext();
						if (! finished) {
							// The coroutine has exited completely.
							continue;
						}
						object result = e.Current;
						if (result == null) {
							// The coroutine has returned null, so it expects
							// to be resheduled instantly.
							schedule.Add(e);
						} else {
							// Some of the other types to return are also
							// supported, but they are not covered here.
							waiting.Add(e);
						}
					}
					
					// Swap the lists.
					actives = schedule;
				}
				
				// Stop the loop if all the coroutines have died.
				if (waiting.Count == 0) {
					break;
				}
				
				// Only actions that yielded a non-null value reach this point, so a level whose
				// actions only yield null finishes within one frame.
				yield return 1;
				
				// Ping-Pong the two lists.
				List<IEnumerator> swap = actives;
				actives = waiting;
				waiting = swap;
			}
		}
		

		if (fadeIn) {
			InputStack i = inputStack;
			if (i != null) {
				i.enableInputs();
			}
		} else {
			InputStack i = inputStack;
			if (i != null) {
				inputStack.disableInputs();
			}
			// The waiter is started only after all fade-out actions have finished.
			waiter.startWait(true);
		}
		// Unity's boolean test also treats a destroyed manager as absent. Calling completeDisabled
		// releases the manager's waiting loadSceneCoroutine.
		if (manager && ! fadeIn) {
			manager.completeDisabled();
		}
	}

	/// <summary>
	/// Climbs from t through its parents to the first SwapScene. With no t, or once the climb
	/// passes the root, it returns the object tagged primary scene, else the one tagged scene, else
	/// null.
	/// </summary>
	public static SwapScene GetScene(Transform t = null) {
        if (t == null)
        {
            GameObject scene = GameObject.FindWithTag("primary scene");
            if (scene == null)
            {
                scene = GameObject.FindWithTag("scene");
            }
            if (scene == null)
            {
                return null;
            }
            return scene.GetComponent<SwapScene>();

        }
		SwapScene s = t.GetComponent<SwapScene> ();
		if (s != null) {
			return s;
		}
		return GetScene (t.parent);
	}

    
	/// <summary>
	/// When GetScene finds no scene it returns null, and reading data from it then throws.
	/// </summary>
	public static Data GetData(Transform t = null) {
		return GetScene (t).data;
	}

    
	
	public static Destroyer GetDestroyer(Transform t = null) {
		return GetScene (null).destroyer;
	}

	/// <summary>
	/// Rebroadcasts a finished animation reference to all descendants as babyAnimationEnded.
	/// </summary>
	protected void babyAnimationEndedUp(string reference) {
		BroadcastMessage ("babyAnimationEnded", reference, SendMessageOptions.DontRequireReceiver);
	}

}
