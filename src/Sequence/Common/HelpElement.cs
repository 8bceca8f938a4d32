/*
 * An abstract help step that runs its SequenceActions through a shared Sequence with back enabled,
 * passing the HelpAction along.
 */
using UnityEngine;
using System.Linq;

public abstract class HelpElement : MonoBehaviour {
    public Sequence sequence;
    public SequenceAction[] actions;
    public int priority;

    protected void Start() {
    }
    public void execute(HelpAction helpAction) {
        // An empty list is filled once from this object's actions, sorted by order.
        if (actions.Length == 0) {
            actions = GetComponents<SequenceAction>().OrderBy(sa => sa.order).ToArray();
        }
        sequence.withBack = true;
        sequence.executeActions(actions, helpAction);
    }
	
	/// <summary>
	/// Subclasses decide availability; HelpAction checks it before choosing.
	/// </summary>
	public abstract bool actived{get;}
}
