/*
 * Decides whether a GUI element's configured conditions currently hold by comparing its flags with
 * shared scene state. match finds the scene's GUIInfo and ObjectsData when needed. It then checks
 * each flag whose require switch is on against GUIInfo, the baby state, an IllnessObjective found
 * in the scene, listed objectives, accepter components, renderers, premium data and a dresses
 * manager. The first failing check returns false. If every check passes, the result depends on
 * whether the current place is in the places list, or outside it when invertedPlace is set.
 * GUISync, which is required on the same object, reads these states to turn its controls on or
 * off.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(GUISync))]
public class GUIState : MonoBehaviour
{
    /// <summary>
    /// Scene-wide GUI state that most checks compare against; it is looked up automatically when
    /// left empty.
    /// </summary>
    public GUIInfo info;
    public Place[] places;

    /// <summary>
    /// When changeClick or changeDrag is set and this is the first matching state, clickable or
    /// draggable here replace GUISync's defaults.
    /// </summary>
    public bool changeClick;
    public bool changeDrag;
    public bool clickable;
    public bool draggable;

    /// <summary>
    /// Each require flag enables one comparison in match, and the bool after it is the value the
    /// scene must have; for example, requireFeed with feed false passes only while info.feed is
    /// false.
    /// </summary>
    public bool requireFeed;
    public bool feed = true;
    public bool requireWash;
    public bool wash = true;
    public bool requireWashActived;
    public bool washActived = true;
    public bool requireDrLive;
    public bool drLive = true;
    public bool requireGift;
    public bool gifts = true;
    public bool invertedPlace;
    public bool requirePremium;
    public bool premium = true;
    public bool requireQuiltUp;
    public bool quiltUp;
    public bool requireSleeping;
    public bool sleeping;
    public bool requireAwake;
    public bool awake;
    public bool requireInHugAction;
    public bool inHugAction = true;
    public bool requireTurnableLight;
    public bool turnableLight = true;
    public bool requireCameraActived;
    public bool cameraActived;
    public bool requireCameraReseted;
    public bool cameraReseted = true;
    public bool dressesLockedRequired;
    public bool dressesLocked;
    public bool requireSubCamera;
    public bool subCamera;
    public bool requireIllnessActive;
    public bool illnessActive = true;
    public bool requireCureActive;
    public bool cureActive;
    public bool requireWithPhotos;
    public bool withPhotos = true;
    /// <summary>
    /// Disease indices allowed while a disease is in progress; an empty array means no restriction.
    /// </summary>
    public int[] illnesses;

    /// <summary>
    /// Unlike the other flags, the light check is on by default and expects the scene to be lit.
    /// </summary>
    public bool requireLight = true;
    public bool lighted = true;

    /// <summary>
    /// GUISync makes these draggable only while this state is the first one that matches.
    /// </summary>
    public ObjectViewerInfo[] draggableObjects;

    public Objective[] requiredObjectives;
    public Objective[] refusedObjectives;
    /// <summary>
    /// Key into the scene's data table for the objects data that the premium check reads.
    /// </summary>
    public string objectsDataString = "objects";

    public MonoBehaviour[] accepters;
    public MonoBehaviour[] refusers;

    public Renderer[] requiredEnabled;
    public Renderer[] requiredDisabled;

    /// <summary>
    /// Picks the quilt source: the baby's state when false, GUIInfo's own flag when true; exactly
    /// one of the two quilt checks runs when requireQuiltUp is set.
    /// </summary>
    public bool quiltUpFromInfo;

    public Transform childForManageDresses;

    /// <summary>
    /// Returns null when no scene is found and leaves objectsData unchanged; otherwise it also
    /// caches the scene's objects data under objectsDataString.
    /// </summary>
    protected GUIInfo getInfo()
    {
        var swapScene = SwapScene.GetScene(null);
        if (swapScene == null) return null;
        objectsData = swapScene.data[objectsDataString].data as ObjectsData;
        return swapScene.GetComponentInChildren<GUIInfo>();
    }

    /// <summary>
    /// Fills info only if it was not assigned; match repeats this, so it also works when called
    /// before Awake.
    /// </summary>
    protected void Awake()
    {
        if (info == null)
        {
            info = getInfo();
        }
    }

    /// <summary>
    /// Returns true only when every enabled check passes and the place filter accepts the current
    /// place.
    /// </summary>
    public bool match()
    {
        if (info == null)
        {
            info = getInfo();
        }
        if (requireFeed)
        {
            if (feed != info.feed) {
                return false;
            }
        }
        if (requireWash)
        {
            if (wash != info.wash)
            {
                return false;
            }
        }
        if (requireWashActived)
        {
            if (washActived != info.washActived)
            {
                return false;
            }
        }
        if (requireDrLive)
        {
            if (drLive != info.drLive)
            {
                return false;
            }
        }
        if (requireGift)
        {
            if (gifts != info.gifts)
            {
                return false;
            }
        }
        if (requireLight)
        {
            if (lighted != info.lighted)
            {
                return false;
            }
        }
        if (requireInHugAction)
        {
            if (inHugAction != info.inHugAction)
            {
                return false;
            }
        }
        if (requireTurnableLight)
        {
            if (turnableLight != info.turnableLight)
            {
                return false;
            }
        }
        if (requireQuiltUp && !quiltUpFromInfo)
        {
            if (quiltUp != info.baby.state.quiltUp)
            {
                return false;
            }
        }
        if (requireQuiltUp && quiltUpFromInfo)
        {
            if (quiltUp != info.quiltUp) return false;
        }
        if (requireSleeping)
        {
            if (sleeping != info.baby.state.sleeping)
            {
                return false;
            }
        }
        if (requireAwake)
        {
            if (awake != info.baby.state.sleeping)
            {
                return false;
            }
        }
        if (requireCameraActived)
        {
            if (cameraActived != info.cameraActived)
            {
                return false;
            }
        }
        if (requireCameraReseted)
        {
            if (cameraReseted != info.cameraReseted)
            {
                return false;
            }
        }
        if (requireSubCamera)
        {
            if (subCamera != info.subCamera)
            {
                return false;
            }
        }
        if (requireWithPhotos)
        {
            if (withPhotos != info.withPhotos)
            {
                return false;
            }
        }
        // The IllnessObjective is looked up and cached in the public field; if none exists, the
        // illness check, the cure check and the illness list filter are all skipped.
        if (illnessObjective == null)
        {
            illnessObjective = FindObjectOfType<IllnessObjective>();
        }
        if (requireIllnessActive && illnessObjective != null)
        {
            // Illness counts as active only when daysToIllness is exactly zero and the objective
            // is current.
            if (illnessActive != (illnessObjective.daysToIllness == 0 && illnessObjective.current))
            {
                return false;
            }
        }
        if (requireCureActive && illnessObjective != null)
        {
            // A cure counts as active while healtyAtTicks is zero or more, and as inactive when it
            // is negative.
            if (cureActive != (illnessObjective.healtyAtTicks >= 0))
            {
                return false;
            }
        }
        // With a non-empty list, a disease in progress (currentDisease zero or more) must be
        // listed; for example, illnesses {2, 5} fails for currentDisease 3 and passes for
        // currentDisease -1.
        if (illnesses.Length > 0 && illnessObjective != null && 
            illnessObjective.currentDisease >= 0 && Array.IndexOf(illnesses, 
            illnessObjective.currentDisease) < 0)
        {
            return false;
        }
        // Every required objective must be current and no refused one may be; accepters and
        // refusers below follow the same all-or-none rule.
        foreach (var objective in requiredObjectives)
        {
            if (!objective.currentForSync)
            {
                return false;
            }
        }
        foreach (var objective in refusedObjectives)
        {
            if (objective.currentForSync)
            {
                return false;
            }
        }
        // Entries in accepters and refusers must implement IAccepter, because the foreach casts
        // each of them.
        foreach (IAccepter accepter in accepters)
        {
            if (!accepter.accepted())
            {
                return false;
            }
        }
        foreach (IAccepter refuser in refusers)
        {
            if (refuser.accepted())
            {
                return false;
            }
        }
        foreach (var renderer in requiredEnabled)
        {
            if (!renderer.enabled)
                return false;
        }
        foreach (var renderer in requiredDisabled)
        {
            if (renderer.enabled)
                return false;
        }
        // Premium status comes from the objects data cached by getInfo.
        if (requirePremium)
        {
            if (premium != objectsData.premium) {                
                return false;
            }
        }

        // The dresses manager is searched for under childForManageDresses once and then reused;
        // dressesLockedRequired depends on that child being set.
        if (childForManageDresses != null && manageDresses == null)
        {
            manageDresses = childForManageDresses.GetComponentInChildren<CharacterManageDresses>();
        }
        if (dressesLockedRequired)
        {
            if (dressesLocked != manageDresses.locked)
            {
                return false;
            }
        }

        var place = info.getPlace();

        // An empty places list accepts any place; otherwise invertedPlace turns the list from an
        // allow list into a deny list, so places {Bed} passes only in Bed normally and everywhere
        // except Bed when inverted.
        if (places.Length == 0) return true;

        if (invertedPlace)
        {
            foreach (var p in places)
            {
                if (p == place) return false;
            }
            return true;
        }
        else
        {
            foreach (var p in places)
            {
                if (p == place) return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Implemented by components listed in accepters or refusers to add custom conditions to match.
    /// </summary>
    public interface IAccepter
    {
        bool accepted();
    }

    /// <summary>
    /// Locations compared against the places filter at the end of match.
    /// </summary>
    public enum Place
    {
        None,
        Room,
        Store,
        Bed,
        Hug,
        Feed,
        Wash,
        Dress,
        Library,
        Shelf,
        CrawlPad,
        HighChair,
        Walker,
        RockingChair,
        Birthday,
        Carpet,
    }

    /// <summary>
    /// Can be assigned directly; otherwise match finds it in the scene on first use.
    /// </summary>
    public IllnessObjective illnessObjective;
    protected CharacterManageDresses manageDresses;
    protected ObjectsData objectsData;
}
