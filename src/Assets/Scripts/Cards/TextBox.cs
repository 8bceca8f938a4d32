using System.Linq;
using System.Collections;
using UnityEngine;
using TMPro;

[RequireComponent(typeof(TouchGesture), typeof(DropAreaRect))]
public class TextBox : MonoBehaviour, TouchGesture.ITouchGesture {
	public TextBoxExit exit;
	public InputObject[] others;
	public Transform referenceTransform;
	public Camera referenceCamera;
	
	//se è il master
	public TopLevelGUI top;
	
	public TextBoxSyncronizer[] syncronizers;
	
	public TextMeshPro extraElement;
	public SelectableText mutualSelectableText;
	public int mutual;

	public int charMax = 10;
	public string text = string.Empty;
	public float speed = 2.0f;
	public float margin = 0.05f;
	public float resizeFactor = 0.2f;
	public float resizeTime = 0.2f;
	
	protected float position;
	
	protected bool skip;

	protected TextMesh textMesh;
	protected TextMeshPro textMeshPro;
	protected TouchScreenKeyboard keyboard;
	protected DropAreaRect rect;

	public void generateRect(bool fast = false) 
	{
		var rectTransform = GetComponent<RectTransform>();
		var position = transform.position;
		Vector2[] allVectors = new Vector2[] {
			(Vector2) referenceCamera.WorldToScreenPoint(position + referenceTransform.TransformDirection(rectTransform.rect.min)),
			(Vector2) referenceCamera.WorldToScreenPoint(position + referenceTransform.TransformDirection(rectTransform.rect.max))
		};
		if(extraElement != null)
		{
			//rettangolo manuale per l'extrae element
			var extraRectTransform = extraElement.GetComponent<RectTransform>();
			var extraPosition = extraElement.transform.position;
			Vector2[] extraVectors = new Vector2[] {
				(Vector2) referenceCamera.WorldToScreenPoint(extraPosition + referenceTransform.TransformDirection(extraRectTransform.rect.min)),
				(Vector2) referenceCamera.WorldToScreenPoint(extraPosition + referenceTransform.TransformDirection(extraRectTransform.rect.max))
			};
			allVectors = allVectors.Union<Vector2>(extraVectors).ToArray();
		}
		var allX = (from v in allVectors select v.x).ToArray();
		var allY = (from v in allVectors select v.y).ToArray();
		if(rect == null) rect = GetComponent<DropAreaRect>();
		rect.rect = Rect.MinMaxRect(
			allX.Min(), 
			allY.Min(), 
			allX.Max(), 
			allY.Max()
		);

		if(!fast)
		{
			StartCoroutine(nextGeneration());
		}
	}

	protected IEnumerator nextGeneration() 
	{
		yield return false;
		generateRect(true);
	}

	// Use this for initialization
	protected void Start () 
	{
		generateRect(false);
		position = referenceTransform.position.y;
		textMeshPro = GetComponent<TextMeshPro>();
		if(textMeshPro == null)
		{
			textMesh = GetComponent<TextMesh>();
			text = textMesh.text;
		}else{
			text = textMeshPro.text;
		}
	}

	//disabilito gli altri, abilito la uscita
	void TouchGesture.ITouchGesture.act()
	{
		if(skip) return;

		//prima syncronizzo per permettere di attivare l'uscita se necessario
		foreach(var s in syncronizers) s.syncronize();

		StopAllCoroutines();
		StartCoroutine(doAction());
	}

	public void end() 
	{
		//disabilito gli elementi per uscire
		if(exit != null) exit.enabled = false;

		//per evitare di fare in loop questa funzione per causa del controller
		//perchè per alcuni problemi sotto android attivo la tastiera due volte
		if(keyboard != null)
		{
			keyboard.active = false;
			//ora posso anche azzerarlo per il controller visto che sono già fuori
			if(top != null) top.activeText = this;
		}

		skip = false;
		StopAllCoroutines();

		if(exit != null) exit.enabled = false;
		foreach(var o in others)
		{
			o.skipNextEnabling = true;
			o.enabled = true;
		}
		if(top != null) top.activeText = null;
		
		foreach(var s in syncronizers) s.syncronize();
	}


	protected IEnumerator changePosition(bool up)
	{
		//se up è vera significa che devo andare verso l'alto
		if(exit != null) exit.enabled = true;
		float dest;
		if(up)
		{
			//nella posizione originale ha una certa quota
			//attraverso pixel lo converto in quota universale
			//rispetto a quel punto nell'area disponibile del device lo porto verso l'alto finchè sulla quota
			//diventa quota - ( distanza del margine ) raggiunto quello, skippo il margine e calcolo la quota finale
			//come quota originale - margine - quota attuale = quota assoluta indietro ( un valore negativo per andare verso il basso )
			var toWorld = transform.position;
			dest = toWorld.y;
			var toScreen = referenceCamera.WorldToScreenPoint(toWorld);
			toScreen.y = TouchScreenKeyboard.area.yMin;
			toWorld = referenceCamera.ScreenToWorldPoint(toScreen);

			//valore finale massimo
			dest = Mathf.Max(toWorld.y - margin, dest);

			//calcolo quello relativo al mio punto
			dest -= transform.position.y;
		}else{
			dest = position;
		}
		
		for(;;)
		{
			yield return null;
			var current = referenceTransform.localPosition;
			if(up) 
			{
				current.y = Mathf.Min(current.y + speed * Time.deltaTime, dest);
			}else{
				current.y = Mathf.Max(current.y - speed * Time.deltaTime, dest);
			}

			referenceTransform.localPosition = current;
			generateRect(false);

			if(current.y == dest) break;
		}
	}
	
	protected IEnumerator doAction()
	{
		//attivo l'uscita
		if(exit != null) exit.enabled = true;

		//disabilito gli altri
		foreach(var o in others) o.enabled = false;
		//disabilito l'attributo del top
		if(top != null) top.activeText = this;

		//apro la tastiera
		TouchScreenKeyboard.hideInput = false;
		bool autocorrection = true;
		var continuousUpdating = false;
#if UNITY_EDITOR
	//per test rapidi
	autocorrection = false;
#endif
		if(keyboard != null) keyboard.active = false; //se era attiva una precedente la disattivo
		keyboard = TouchScreenKeyboard.Open(text, TouchScreenKeyboardType.Default, autocorrection);
		bool oldEmpty = string.IsNullOrEmpty(text);
		do
		{
			var workingString = keyboard.text.Substring(0, Mathf.Min(keyboard.text.Length, charMax));
			if(workingString.Length < keyboard.text.Length) keyboard.text = workingString;
			
			if(textMeshPro == null)
			{
				textMesh.text = workingString;
			}else{
				textMeshPro.text = workingString;
			}

			if(continuousUpdating) text = keyboard.text;

			generateRect(false);
			yield return null;
		}while(!keyboard.done && !keyboard.wasCanceled);

		//iOS il testo corrente viene perso quando viene cancellato
		if(keyboard.wasCanceled)
		{
			if(textMeshPro == null)
			{
				textMesh.text = text;
			}else{
				textMeshPro.text = text;
			}
		}else{
			text = keyboard.text;
		}

		//spedico
		BroadcastMessage("textChanged", SendMessageOptions.DontRequireReceiver);

		var empty = string.IsNullOrEmpty(text);
		if(mutualSelectableText != null && empty != oldEmpty) mutualSelectableText.enable(true, false, mutual, empty);

		generateRect(false);
		end();
	}
}
