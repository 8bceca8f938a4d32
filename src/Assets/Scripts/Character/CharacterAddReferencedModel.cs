/*
 * Loads a model from Resources by the path in model, instantiates it under this transform with an
 * identity local transform, and registers its Animation with the character. Loading waits until
 * matched is true and happens once. Registration also waits for the character.
 */
using UnityEngine;

public class CharacterAddReferencedModel : CharacterModifier
{
    public string model;
    protected GameObject _reference;    
    /// <summary>
    /// Reading this loads the model if it is not loaded yet, so callers get the object without
    /// enabling this component.
    /// </summary>
    public GameObject reference
    {
        get
        {
            enable();
            return _reference;
        }
        protected set
        {
            _reference = value;
        }
    }

    protected Character character;
    protected bool firstTime = true;

    protected void enable()
    {
        if (!firstTime)
        {
            return;
        }
        if (!matched)
        {
            return;
        }
        if (_reference == null)
        {
            reference = Instantiate(Resources.Load(model)) as GameObject;
            _reference.SetActive(true);
            _reference.transform.parent = transform;
            _reference.transform.localPosition = Vector3.zero;
            _reference.transform.localRotation = Quaternion.identity;
            _reference.transform.localScale = Vector3.one;
        }
        // If the model is loaded before initialize, firstTime stays true, and a later enable
        // registers the same instance without loading again.
        if (character == null)
        {
            return;
        }
        firstTime = false;
        character.addModel(_reference.GetComponent<Animation>());
    }

    protected void OnEnable()
    {
        enable();
    }

    public override void initialize(Character _character)
    {
        character = _character;
        if (enabled)
        {
            enable();
        }
    }
}
