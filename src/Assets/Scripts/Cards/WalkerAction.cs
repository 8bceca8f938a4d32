using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using UnityEngine;

using Random = System.Random;

public class WalkerAction : MonoBehaviour 
{
	public float fadeTime = 1.0f;
	public float initialWait = 2.0f;
	public float waitAtEnd = 2.0f;
	public float waitEnding = 7.0f;
	
	public float speed = 1;
	
	public float fov = 80;

	public GameObject[] hideObjects;
	public GameObject[] showObjects;

	public Transform child;
	public Transform[] targets; //oggetti dove potrebbe stare il child
	public Transform backTarget; //posizione di ritorno

	public FullscreenFade fadeCamera; //noir
	public Ciuccio[] ciucci; //ciucci da eliminare

	public PlayAnimation playAnimation;
	public ObjectiveWalker objective;
	public BarDragInfo[] bars;
	public HelpAction helpAction;
	public HelpSlides slides;
	public string objectsDataString;
	public InputObject[] inputs;
	public GameObject bookBar;
	public MyButton bookButton;
	public DragAnimation[] bookCloseAnimations;
	public DragAnimation[] bookOpenAnimations;
	public ObjectViewer book;
	
	public Transform[] paths;
	public Transform[] coinsForPaths;
	public Transform[] obstaclesForPaths;
	public int[] obstacleNumbers;
	
	public GameObject coin;

	public string[] obstacles;
	
	public DraggableObjectManager draggableObjectManager;
	
	[HideInInspector] public bool terminateSlides;
	
	public Animation path;
	public TextMonitor coinMonitor;
	public Camera camera;

	public PushableGUI[] pushableGUIs;
	
	protected List<GameObject> allocatedCoins;

	protected Random r = new Random();
	protected InputStack inputStack;
	
	protected IEnumerator currentAnimation;
	protected float startTimeOfGame;
	
	protected float currentPosition;

	protected BackStack backStack;
	protected ObjectsData objectsData;
	protected CharacterBase characterBase;
	protected bool completedObjective;
	
	protected Character character;
	
	protected WalkerInGame currentWalker;
	
	protected Transform oldParent;
	protected float oldFov;

	public void setup(GameObject walker)
	{
		// The prefab must hold a WalkerInGame in its children; the rest of this class uses it
		// without null checks.
		currentWalker = Instantiate(walker).GetComponentInChildren<WalkerInGame>();
	}

	protected void Start()
	{
		backStack = BackStack.getBackStack();
		
		var scene = SwapScene.GetScene(transform);
		// objectsDataString must be a key of the scene data.
		objectsData = scene.data[objectsDataString].data as ObjectsData;
		inputStack = scene.inputStack;
	}

	protected void setupObjects(bool show)
	{
		if(show)
		{
			var obstacleString = new List<string>();

			//sorgente dinamico
			var i = UnityEngine.Random.Range(0, paths.Length);

			//ostacoli disponibili alla partenza
			var passingTransforms = new List<Transform>();
			// The same random index selects paths, obstaclesForPaths and coinsForPaths, so these
			// arrays must run in parallel.
			foreach(Transform p in obstaclesForPaths[i]) 
			{
				passingTransforms.Add(p);
			}
			
			//posti per le monete
			var passingCoinsTransforms = new List<Transform>();
			foreach(Transform p in coinsForPaths[i]) 
			{
				passingCoinsTransforms.Add(p);
			}

			//copio su stringhe gli ostacoli
			var passingQuantity = Mathf.Min(obstacles.Length, obstacleNumbers.Length);
			// Each obstacle is repeated obstacleNumbers times; obstacles {A,B} with numbers {2,1}
			// give A,A,B. Extra entries in the longer array are ignored.
			for(var p = 0; p < passingQuantity; p++)
			{
				var maxObstable = obstacleNumbers[p];
				for(var ii = 0; ii < maxObstable; ii++)
				{
					obstacleString.Add(obstacles[p]);
				}
			}
				
			//mischio
			var passingObstacles = obstacleString.ToArray();
			for(var ii = 0; ii < passingObstacles.Length; ii++)
			{
				var passingObstacle = passingObstacles[ii];
				// Swaps each slot with a random one at or after it; the upper bound is exclusive,
				// so every order is equally likely.
				var passingOffset = UnityEngine.Random.Range(ii, passingObstacles.Length);
				passingObstacles[ii] = passingObstacles[passingOffset];
				passingObstacles[passingOffset] = passingObstacle;
			}
			
			//spawno
			var allInputs = new List<InputObject>();
			// Only as many obstacles are spawned as there are both spawn points and shuffled
			// names; the surplus is dropped.
			for(var ii = 0; ii < Mathf.Min(passingTransforms.Count, passingObstacles.Length); ii++)
			{
				allInputs.AddRange(draggableObjectManager.add(
					Resources.Load<GameObject>(passingObstacles[ii]),
					passingTransforms[ii].transform));
			}
			
			draggableObjectManager.walker = currentWalker;
			inputStack.disableInputs(
				allInputs.Concat(inputs).ToArray(),
				true);

			allocatedCoins = new List<GameObject>();
			foreach(var t in passingCoinsTransforms)
			{
				var go = Instantiate(coin, t.position, t.rotation);
				go.transform.parent = t;
				allocatedCoins.Add(go);
			}
			// The path is played frozen at time 0; the walker drives it through anim.
			path[path.clip.name].speed = 0;
			path[path.clip.name].time = 0;
			path.Play();

			//animazione
			currentWalker.anim = path;

			//mi sposto il pavimento, fatto casting su worldwalker
			var finalTransform = currentWalker.transform;
			// When destroyIt is set, that object is moved here and destroyed at the end instead of
			// the walker.
			if(currentWalker.destroyIt != null) finalTransform = currentWalker.destroyIt.transform;
			finalTransform.parent = paths[i];
			finalTransform.localPosition = Vector3.zero;
			finalTransform.localRotation = Quaternion.identity;
			
			//mi sposto il bambino, devo trovare la posizione dove metterlo, se c'è
			var finalBabyTransform = currentWalker.babyPosition;
			if(finalBabyTransform == null) finalBabyTransform = currentWalker.transform;
			child.transform.parent = finalBabyTransform;
			child.transform.localPosition = Vector3.zero;
			child.transform.localRotation = Quaternion.identity;
			
			//mi sposto la camera
			var finalCameraTransform = currentWalker.cameraPosition;
			if(finalCameraTransform == null) finalCameraTransform = currentWalker.transform;
			// The camera's previous parent and fov are kept here for the hide branch.
			oldParent = camera.transform.parent;
			oldFov = camera.fieldOfView;
			camera.transform.parent = finalCameraTransform;
			camera.transform.localPosition = Vector3.zero;
			camera.transform.localRotation = Quaternion.identity;
			camera.fieldOfView = fov;

			//setup monitor
			currentWalker.monitor = coinMonitor;
			coinMonitor.extraPoints = 0;
			coinMonitor.alternativeTotal = passingCoinsTransforms.Count;
			coinMonitor.alternativeMode = true;
			coinMonitor.refreshFast();
		}else{
			camera.transform.parent = oldParent;
			camera.fieldOfView = oldFov;
			camera.transform.localPosition = Vector3.zero;
			camera.transform.localRotation = Quaternion.identity;
			
			draggableObjectManager.deleteAll();
			draggableObjectManager.walker = null;
			
			foreach(var o in allocatedCoins) Destroy(o);
			allocatedCoins = null;
			
			//elimino l'oggetto attivo, attento ai destroyIt magari non voluti
			Destroy(currentWalker.destroyIt == null ? currentWalker.gameObject : currentWalker.destroyIt);
			
			//riporto la cameretta al punto di partenza
			child.transform.parent = backTarget;
			child.transform.localPosition = Vector3.zero;
			child.transform.localRotation = Quaternion.identity;
			
			coinMonitor.alternativeMode = false;
			// Finalize runs before extraPoints is reset, and only for a completed run.
			if(completedObjective) coinMonitor.finalize();
			coinMonitor.extraPoints = 0;
			coinMonitor.refreshFast();
		}
		inputStack.rescan(false);
	}

	protected void setup(bool show)
	{
		foreach(var o in hideObjects)
		{
			o.SetActive(!show);
		}
		foreach(var o in showObjects)
		{
			o.SetActive(show);
		}
		// Hiding marks the walker state as ended.
		changeState(show, !show);
		foreach(var p in pushableGUIs)
		{
			if(show)
			{
				p.nextShowTime = 0;
				p.nextShowCount = 2;
			}
			p.enabled = !show;
		}
		setupObjects(show);
		helpAction.actived = !show;
		slides.actived = show;
		slides.stop();
	}

	protected IEnumerator fade(bool fadeIn = true)
	{
		float s = Time.time;
		for(;;)
		{
			yield return null;
		
			var value = Mathf.Clamp((Time.time - s) / fadeTime, 0, 1);
			if(!fadeIn) value = Mathf.Clamp(1 - value, 0, 1);
			fadeCamera.factor = value;
			
			if((value >= 1 && fadeIn) || (value <= 0 && !fadeIn)) break;
		}
	}
	protected void endPlayAnimation(bool reverse)
	{
		if(reverse) return;
		if(currentAnimation != null) StopCoroutine(currentAnimation);
		currentAnimation = start();
		StartCoroutine(currentAnimation);
	}
	protected void startPlayAnimation(bool reverse)
	{
		// Stopping by name only affects coroutines started by name, which is why animate is always
		// started with a string.
		StopCoroutine("animate");
		
		if(!reverse) return;
		if(currentAnimation != null) StopCoroutine(currentAnimation);
		currentAnimation = stop();
		StartCoroutine(currentAnimation);
	}
	protected IEnumerator start()
	{
		// Stops a return still pending from the previous run.
		StopCoroutine("goBackLater");
		
		completedObjective = false;
		
		//elimino i ciucci
		foreach(var c in ciucci) c.delete();
		
		//nascondo il fondo
		yield return StartCoroutine(fade());
		
		//sposto il ciuccio dove piace a me uwu
		var target = targets[r.Next(0, targets.Length)];
		child.parent = target;
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;
		
		//disattivo gli input al bambino
		foreach(var b in bars) b.instantExpansion(false);

		//setup
		setup(true);
		
		//abilito la gif nella vignetta del buco nero
		slides.receiver = currentWalker.gameObject;

		//faccio partire il motorino
		StopCoroutine("animate");
		StartCoroutine("animate");

		//mostro il tutto
		yield return StartCoroutine(fade(false));
	}

	protected void changeState(bool show, bool ended = false)
	{
		if(characterBase == null) characterBase = child.GetComponentInChildren<CharacterBase>();
		
		var s = characterBase.state;
		
		//sempre semplice, tra i vecchi valori ci sono i nuovi
		s.walker = show;
		s.walkerHit = false;
		s.walkerAccelerate = false;
		s.walkerDecelerate = false;
		s.walkerForward = true;
		s.walkerRun = false;
		s.walkerMove = false;
		s.walkerEnded = ended;
		
		characterBase.state = s;
		characterBase.setupAnimationNow(false);
	}

	protected IEnumerator waitPauseForTime(float time)
	{
		var initialTime = Time.time;
		do
		{
			// Time spent paused still counts toward the total, since initialTime is never shifted.
			yield return StartCoroutine(waitPause());
		}while(Time.time - initialTime < time);
	}

	protected IEnumerator waitPause()
	{
		//salvo il tempo in cui ero qui
		var currentTime = Time.time;
		
		//flag per sapere se qualcosa è cambiato
		var waited = false;
		
		if(character == null) character = child.GetComponentInChildren<Character>();

		// The character is paused again every frame while slides are shown.
		while(terminateSlides)
		{
			character.pause = true;
			waited = true;
			yield return null;
		}

		if(waited)
		{
			//aggiungo al tempo di inizio la quantità di tempo che è durata questa funzione
			startTimeOfGame += Time.time - currentTime;
			//assicuriamoci !pause
			character.pause = false;
		}
	}

	protected IEnumerator animate() 
	{
		//sleep prima di far partire il motorino
		yield return new WaitForSeconds(initialWait);

		//abilito il motorino
		currentWalker.enabled = true;
		
		//attendo la fine
		while(!currentWalker.ended)
		{
			yield return null;
		}
		
		//forzo il ciuccio in simil fermo
		changeState(true, true);
		currentWalker.endCamera();
		
		yield return new WaitForSeconds(waitEnding);

		//quando non ci sono problemi assegno un trofeo
		while(currentWalker.paused) 
		{
			yield return null;
		}
		
		//aumento il danaro e marco come completata la missione
		objective.tryDone();
		completedObjective = true;
		
		//e dopo qualche secondo si esce
		StartCoroutine("goBackLater");
	}
	protected IEnumerator goBackLater()
	{
		yield return new WaitForSeconds(waitAtEnd);
		backStack.goBack(playAnimation);
	}
	protected IEnumerator stop()
	{
		//prima ancora del va e vieni, attendo che sia completamente scomparso
		yield return StartCoroutine(fade());
		
		//interrompo l'animazione
		StopCoroutine("animate");
		
		//sposto il ciuccio nel posto originale
		child.parent = backTarget;
		child.localPosition = Vector3.zero;
		child.localRotation = Quaternion.identity;
		
		//mi riporto allo stato originale
		//disegna, caricando lo stato originale che avevo saltato al momento dell'animazione
		if(characterBase == null) characterBase = child.GetComponentInChildren<CharacterBase>();
		var s = characterBase.state;
		//disegna svuoto e tolgo il dressing e svuoto il resto, poi al risveglio recupero questo stato
		//ma senza mutande per evitare casini
		s.dressing = false;
		characterBase.goAwake(false, s);
		characterBase.setupAnimationNow(false);

		//riattivo tutto
		foreach(var b in bars) b.instantExpansion(true);
		inputStack.enableInputs();

		//chiudo libri
		if(completedObjective)
		{
			//chiudo il libro immediatamente
			book.skipNextDisabling = true;
			foreach(var b in bookCloseAnimations) b.expandFast(false, true);
			foreach(var b in bookOpenAnimations) b.expandFast(true, true);
			
			// completedObjective must stay set until setup(false), which reads it to finalize the
			// coin monitor.
			bookBar.SendMessage("ButtonClicked", bookButton.gameObject);
		}
		
		//setup
		setup(false);

		//azzero il completato
		completedObjective = false;
		//disabilito la gif nella vignetta del buco nero
		slides.receiver = null;

		//mostro il tutto
		yield return StartCoroutine(fade(false));
	}
}
