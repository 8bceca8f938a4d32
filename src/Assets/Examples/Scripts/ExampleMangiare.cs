using UnityEngine;
/*
  In una scena ci deve essere un DragSpoon associato l'azione creata qui.
  Come funzionamento vuole che si attivi due oggetti, uno visibile e uno no per simulare cio' che 
  accade quando renderemo visibile il cucchiaio prendendolo o meno e lo rendiamo invisibile quando lo 
  posiamo.
 */

public class ExampleMangiare : MonoBehaviour {

	public GameObject sphere;
	public GameObject biberon;

	public void DragAction() {
		// Each call flips both objects, so starting them in opposite states keeps exactly one of
		// them visible.
		biberon.SetActive(!biberon.activeInHierarchy);
		sphere.SetActive(!sphere.activeInHierarchy);
		}
	}
