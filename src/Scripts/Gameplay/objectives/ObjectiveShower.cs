/*
 * Plays the on-screen reveal for one objective through a shared proxy. show enables the component,
 * and OnEnable fills the proxy's icon, points and optional coins, sets up the share button from
 * the chosen language component, blocks skipInputs and starts the intro animation. animationEnded
 * blocks the remaining inputs and records where the icon should fly, and setupPosition moves the
 * icon toward that point. act either skips the intro to its end or plays the end animation;
 * endAnimationEnded restores input and hides everything, which disables the component.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectiveShower : MonoBehaviour {
    public GameObject[] showed;
    public GameObject[] hideAtEnd;
    public Animator anim;
    public string animName;
    public string endAnimName;
    public string baseString = string.Empty;
    public ObjectiveShowerProxy proxy;
    public InputObject[] skipInputs;
    public InputObject[] inputs;
    public Transform targetIcon;
    public Transform targetPosition;
    public Camera referenceCameraTargetIcon;
    public string icon;
    public string coins;
    public string points;
    public float coinsPos;
    public float pointsPos;
    public bool showCoins;
    public SyncronizeOverText syncronizer;
    public string baseName = "Shower";
    public string specificBaseName = "ShowerName";
    public string specificBaseNameParameter = "ShowerNameParameter";
    public string objectiveName;
    public AudioSource sound;

    protected Vector3 pos;
    protected Vector3 size;
    protected Vector3 targetPos;
    protected Vector3 targetSize;
    protected ObjectiveShowerLanguage showerLanguage;
    protected InputStack inputStack;
    protected InternationalizationBase database;
    protected bool ended = false;
    public bool exclusiveMode;

    protected void Awake()
    {
        string currentLang = ((LanguageSelector)MySceneManager.getCurrent().internationalization).currentLanguage(null).lang;

        // A component with an empty language is the fallback; the first one matching the current
        // language replaces it and ends the search.
        foreach (var elemLang in GetComponents<ObjectiveShowerLanguage>())
        {
            if (elemLang.language == string.Empty)
            {
                showerLanguage = elemLang;
                continue;
            }


            if (elemLang.language == currentLang)
            {
                showerLanguage = elemLang;
                break;
            }
        }
        inputStack = SwapScene.GetScene().inputStack;
        database = GetComponentInParent<SwapScene>().internationalization;
    }

    /// <summary>
    /// Records the icon's start pose and converts targetPosition, read as screen fractions, to a
    /// world point at the icon's depth. For example, x 0.9 on a 1920-pixel-wide screen gives 1728
    /// pixels. The target scale is zero, so the icon shrinks as it moves.
    /// </summary>
    protected void setupBasePosition()
    {
        pos = targetIcon.position;
        size = targetIcon.localScale;

        targetSize = Vector3.zero;
        Vector3 normTargetPos = targetPosition.position;
        normTargetPos.x = normTargetPos.x * Screen.width;
        normTargetPos.y = normTargetPos.y * Screen.height;
        normTargetPos.z = pos.z;

        targetPos = referenceCameraTargetIcon.ScreenToWorldPoint(normTargetPos);
    }

    /// <summary>
    /// Interpolates from the recorded start (t = 0) to the target (t = 1). It is ignored until the
    /// intro has ended and while the component is disabled.
    /// </summary>
    public void setupPosition(float t)
    {
        if (!enabled)
        {
            return;
        }

        if (!ended)
        {
            return;
        }

        targetIcon.position = Vector3.Lerp(pos, targetPos, t);
        targetIcon.localScale = Vector3.Lerp(size, targetSize, t);
    }

    protected void resetPosition()
    {
        targetIcon.position = pos;
        targetIcon.localScale = size;
    }

    public bool terminated
    {
        get {
            return enabled;
        }
    }

    /// <summary>
    /// Shared show and hide path. Showing activates the objects, loads fresh texture copies from
    /// Resources and places the points and coin elements. Hiding clears the textures, asks the
    /// scene destroyer to free memory, deactivates the proxy objects, detaches from the proxy and
    /// disables this component.
    /// </summary>
    protected void setup(bool show)
    {

        foreach (GameObject obj in showed)
        {
            obj.SetActive(show);
        }

        foreach (GameObject obj in showerLanguage.showed)
        {
            obj.SetActive(show);
        }

        if (show)
        {
            foreach (GameObject obj in proxy.objects)
            {
                obj.SetActive(true);
            }
        }

        if (!show)
        {
            foreach (GameObject hide in hideAtEnd)
            {
                hide.SetActive(false);
            }
        }

        if (show)
        {
            if (syncronizer != null)
            {
                syncronizer.baseString = baseString;
                syncronizer.update();
            }

            proxy.icon.material.mainTexture =  Instantiate(Resources.Load(icon)) as Texture;
            if (!showCoins)
            {
                proxy.coinsElement.SetActive(false);
            }
            else
            {
                proxy.coinsElement.SetActive(true);
                proxy.coins.material.mainTexture = Instantiate(Resources.Load(coins)) as Texture;
                Vector3 coinsPosition = proxy.coinsPos.localPosition;
                coinsPosition.x = coinsPos;
                proxy.coinsPos.localPosition = coinsPosition;
            }
            proxy.points.material.mainTexture = Instantiate(Resources.Load(points)) as Texture;
            Vector3 pointsPosition = proxy.pointsPos.localPosition;
            pointsPosition.x = pointsPos;
            proxy.pointsPos.localPosition = pointsPosition;
        }
        else
        {
            proxy.icon.material.mainTexture = null;
            proxy.coins.material.mainTexture = null;
            proxy.points.material.mainTexture = null;

            SwapScene.GetScene(transform).destroyer.cleanMemory();
        }

        if (!show)
        {
            foreach (GameObject obj in proxy.objects)
            {
                obj.SetActive(false);
            }
            proxy.shower = null;
        }

        this.enabled = show;
    }

    public void show()
    {
        enabled = true;
    }

    /// <summary>
    /// Runs on every enable: claims the proxy, sets the named text parameter for this objective,
    /// and fills the share button from localized keys before showing.
    /// </summary>
    public void OnEnable()
    {
        proxy.shower = this;

        InternationalizationNamedParameter.setupValue(specificBaseNameParameter, specificBaseName + objectiveName);

        showerLanguage.button.caption = database.getValue(baseName + showerLanguage.caption);
        showerLanguage.button.description = database.getValue(baseName + showerLanguage.description);
        showerLanguage.button.name = database.getValue(baseName + showerLanguage.name);

        showerLanguage.button.image = showerLanguage.image;
        showerLanguage.button.link = showerLanguage.link;
        showerLanguage.button.iOSLink = showerLanguage.iOSLink;
        showerLanguage.button.postReceiver = gameObject;
        ended = false;
        setup(true);
        inputStack.disableInputs(skipInputs, true);
        anim.Play(animName);
        sound.Play();
    }

    /// <summary>
    /// Lets proxy children rebuild their rectangles, blocks the inputs list and allows
    /// setupPosition to move the icon.
    /// </summary>
    public void animationEnded()
    {
        proxy.BroadcastMessage("generateRectMessage", SendMessageOptions.DontRequireReceiver);
        inputStack.disableInputs(inputs, true);
        setupBasePosition();
        ended = true;
    }

    public void endAnimationEnded()
    {
        inputStack.enableInputs();
        setup(false);
        resetPosition();
    }

    /// <summary>
    /// Before the intro ends, a tap jumps the intro animation to normalized time 1; afterwards it
    /// blocks input and plays the end animation.
    /// </summary>
    public void act()
    {
        if (ended)
        {
            inputStack.disableInputs((List<InputObject>) null, true);
            anim.Play(endAnimName);
        }
        else
        {
            anim.Play(animName, -1, 1.0f);
        }
    }

    /// <summary>
    /// Handled the same way as a tap.
    /// </summary>
    public void posted()
    {
        act();
    }
}
