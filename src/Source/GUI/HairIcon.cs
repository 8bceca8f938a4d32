/*
 * Represents one icon in the hair bar, bound to the first of its infos that can be a hair for the
 * bar's setups. That choice is made once and cached. refreshIcon greys the icon when the hair is
 * not owned and checks it when it is the current hair. The icon's InputObject is enabled only when
 * it is activable and not already activated. Tapping passes the info to the bar.
 */
using UnityEngine;
using UnityEngine.UI;


[RequireComponent(typeof(Image))]
public class HairIcon : MonoBehaviour, TouchGesture.ITouchGesture
{
    public Color normalColor = Color.white;
    public Color disabledColor = Color.gray;
    public GameObject checkedObject;
    public ObjectViewerInfo[] infos;

    protected bool sampled;
    protected ObjectViewerInfo currentInfo;


    public bool activated
    {
        get { return _activated; }
        protected set 
        {
            _activated = value;
            // Activating also marks the icon activable, without changing its color.
            if (value) _activable = true;
            checkedObject.SetActive(value);
            GetComponent<InputObject>().enabled = _activable && !_activated;
        }
    }
    protected bool _activated;

    public bool activable
    {
        get { return _activable; }
        protected set 
        { 
            _activable = value;
            var color = (value) ? normalColor : disabledColor;
            // Keeps the current alpha, which HairBar's fade controls.
            color.a = image.color.a;
            image.color = color;
            GetComponent<InputObject>().enabled = _activable && !_activated;
        }
    }
    protected bool _activable;

    protected Image image;
    protected HairBar hairBar;
    protected int currentHair;

    protected void setup()
    {
        if(image == null)
        {
            image = GetComponent<Image>();
            hairBar = GetComponentInParent<HairBar>();
        }
    }

    protected ObjectViewerInfo getCurrentInfo()
    {
        setup();
        // sampled is set before the search, so a null result is cached too, and later calls return
        // null without searching again.
        if (sampled) return currentInfo;
        sampled = true;
        foreach(var info in infos)
        {
            if(info.canBeHair(hairBar.setups) != null)
            {
                currentInfo = info;
                return info;
            }
        }
        return null;
    }

    public bool setupIcon()
    {
        return getCurrentInfo() != null;
    }

    public void refreshIcon()
    {
        var info = getCurrentInfo();
        if (info == null) return;
        // activable is set first so that activated's input check uses the current ownership.
        activable = info.owned;
        activated = info.hairCurrent;
    }

    protected void OnEnable()
    {
        refreshIcon();
    }

    void TouchGesture.ITouchGesture.act()
    {
        hairBar.setupHair(getCurrentInfo());
    }
}
