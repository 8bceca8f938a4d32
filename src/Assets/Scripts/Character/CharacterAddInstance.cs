/*
 * Instantiates a copy of model and registers its Animation with the character. The copy is then
 * either parented under baseAnimation with an identity local transform, or moved every LateUpdate
 * so its reference bone sits at the location and rotation of position. reinit replaces the copy
 * with a fresh one.
 */
using UnityEngine;

public class CharacterAddInstance : CharacterModifier
{
    public Transform model;
    public Transform position;
    public string reference;
    public Transform baseAnimation;
    public bool skipTransforms;
    [HideInInspector]
    public Animation instance;
    protected Transform refBone;
    protected Character character;

    /// <summary>
    /// Removes and destroys the current copy, then enables and initializes again to make a new one.
    /// </summary>
    public void reinit()
    {
        if (character == null)
        {
            return;
        }
        character.removeModel(instance);
        if (instance != null) Destroy(instance.gameObject);
        enabled = true;
        initialize(character);
    }

    public void show (bool s)
    {
        if (instance == null)
        {
            return;
        }
        foreach (Renderer r in instance.GetComponentsInChildren<Renderer>(true))
        {
            r.enabled = s;
        }
    }

    /// <summary>
    /// Broadcasts the layer to every component under the instance; objects without hideWithLayer
    /// are skipped.
    /// </summary>
    public void hide(int l)
    {
        if (instance == null)
        {
            return;
        }
        instance.BroadcastMessage("hideWithLayer", l, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// The instance is added to the character before being reparented. With skipTransforms, enabled
    /// ends false, so LateUpdate stops running; otherwise it stays true.
    /// </summary>
    public override void initialize(Character c)
    {
        character = c;
        if (!enabled)
        {
            return;
        }
        instance = Instantiate(model).GetComponent<Animation>();
        if (!skipTransforms)
        {
            // An empty reference uses the instance root as the bone to align.
            refBone = reference == string.Empty ? instance.transform : find(instance.transform, reference);
        }
        character.addModel(instance);
        if (baseAnimation)
        {
            instance.transform.parent = baseAnimation;
        }
        if (skipTransforms)
        {
            instance.transform.localPosition = Vector3.zero;
            instance.transform.localRotation = Quaternion.identity;
            instance.transform.localScale = Vector3.one;
        }
        enabled = !skipTransforms;
    }

    /// <summary>
    /// Depth-first search: direct children first through Transform.Find, then each child's subtree
    /// in turn; returns null if nothing is found.
    /// </summary>
    protected Transform find(Transform parent, string name)
    {
        if (parent.childCount == 0)
        {
            return null;
        }
        Transform result = parent.Find(name);
        if (result != null)
        {
            return result;
        }
        foreach (Transform child in parent)
        {
            result = find(child, name);
            if (result != null)
            {
                return result;
            }
        }
        return null;
    }

    public Transform find(string name)
    {
        return find(instance.transform, name);
    }

    protected void LateUpdate()
    {
        if (instance == null || skipTransforms)
        {
            return;
        }
        instance.transform.localPosition = Vector3.zero;
        instance.transform.localRotation = Quaternion.identity;
        instance.transform.localScale = Vector3.one;
        // Translates the whole instance by the gap between refBone and position, then rotates it
        // around refBone by the rotation that takes the rotation of refBone to that of position.
        instance.transform.position -= refBone.position - position.position;
        Quaternion diff = position.rotation * Quaternion.Inverse(refBone.rotation);
        float angle = 0.0f;
        Vector3 axis = Vector3.zero;
        diff.ToAngleAxis(out angle, out axis);
        instance.transform.RotateAround(refBone.position, axis, angle);
    }
}
