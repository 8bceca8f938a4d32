/*
 * Builds the room scene around a spawned baby character and drives it each frame. Awake clones the
 * child prefab, shares baby data through the scene data store, loads sex-specific textures and
 * registers every catalogue object with the stored object data. It also rebuilds the pending gift
 * list and, on a first run, seeds starter items. Update recomputes a day/night LightState from the
 * clock and pushes it to textures, lights and the GUI. It also turns extra gifts and elapsed
 * premium time into new gifts through selectObject. getSeconds is the single time source for
 * lighting, the lamp toggle window and inTime checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class GenerateChildren : MonoBehaviour
{
    /// <summary>
    /// Snapshot of the room lighting produced by getState and consumed by update.
    /// </summary>
    public struct LightState
    {
        /// <summary>
        /// Blend weight from 0 to 1: 0 gives maximumIntensity and the first texture mix, 1 gives
        /// minimumIntensity; it is forced to 0 when state is Light.
        /// </summary>
        public float factor;
        public LightStateEnum state;
        /// <summary>
        /// True before the midpoint between minSeconds and maxSeconds, false after it; update uses
        /// it to pick the positive or negative rotation pair for the transforming lights.
        /// </summary>
        public bool sign;

        public LightState(float _factor, LightStateEnum _state, bool _sign)
        {
            factor = _factor;
            state = _state;
            sign = _sign;
        }
    }

    public enum LightStateEnum
    {
        DayNight,
        Light
    }

    /// <summary>
    /// Texture paths are built as basePath/sexPath/folder/textureName and loaded with
    /// Resources.Load, so these folders must exist under a Resources directory.
    /// </summary>
    public string basePath = "stanzetta";
    public string malePath = "boy";
    public string femalePath = "girl";

    public SwapScene scene;
    public Transform child;

    public GameObject[] boyObjects;
    public GameObject[] girlObjects;

    /// <summary>
    /// Paired by index with textures; only the first min(renderers, textures) entries are used.
    /// </summary>
    public Renderer[] renderers;
    public Renderer[] constantRenderers;

    public string[] textures;
    public string[] constantTextures;

    public Light[] lights;
    /// <summary>
    /// Per-light intensity bounds indexed like lights; both arrays must be at least as long as
    /// lights.
    /// </summary>
    public float[] maximumIntensity;
    public float[] minimumIntensity;


    public string dayPath = "day";
    public string nightPath = "night";
    public string lightPath = "light";
    public string alwaysPath = "always";

    public Light[] dayNightLights;
    public Light[] ligthLights;

    public Light[] transformingLights;
    public Transform[] transformingLightsPositiveMax;
    public Transform[] transformingLightsPositiveMin;

    public Transform[] transformingLightsNegativeMax;
    public Transform[] transformingLightsNegativeMin;

    public bool lighted;
    public bool autolight;
    public ObjectViewer dressViewer;
    public GameObject areas;

    public float powFactor = 2;

    /// <summary>
    /// Daylight window in seconds of the day (7:00 to 20:00 by default); outside it getState treats
    /// the time as night with factor 1.
    /// </summary>
    public float minSeconds = 7 * 3600;
    public float maxSeconds = 20 * 3600;
    /// <summary>
    /// Used twice in getState: as the fraction of the daylight window still counted as night, and
    /// as the factor above which autolight switches to the Light state.
    /// </summary>
    public float autolightMaximumFactor = 0.3f;

    /// <summary>
    /// Window in which the lamp cannot be toggled; update sets canLight only outside it.
    /// </summary>
    public float turnableStartTime = 4 * 3600;
    public float turnableStopTime = 20 * 3600;

    /// <summary>
    /// Paired by index with objectDataStrings in Start.
    /// </summary>
    public ObjectOwnerCollection[] objectOwnerCollections;
    public string[] objectDataStrings;

    /// <summary>
    /// When set, time comes from baseFakeSeconds, advanced by speedFakeSeconds per real second and
    /// wrapped to one day.
    /// </summary>
    public bool fakeSeconds;
    public float baseFakeSeconds;
    public float speedFakeSeconds;

    public int correctionDays;

    /// <summary>
    /// A value of zero or more overrides the time only for getSeconds(true) calls; negative
    /// disables it.
    /// </summary>
    public float fixedSeconds = -1;

    public SwipeAction[] dressCathegories;
    public SwipeAction[] homeCathegories;
    public int objectsPerCathegory = 1;

    public ReorderableListBoxCollider dressesObjects;
    public ReorderableListBoxCollider homeObjects;
    public ReorderableListBoxCollider gamesObjects;
    public ReorderableListBoxCollider otherObjects;
    public ReorderableListBoxCollider hairObjects;

    public ObjectViewerInfo[] additionalObjects;


    public string objectsDataString = "objects";

    /// <summary>
    /// Interval between premium gifts, three days by default (259200 seconds).
    /// </summary>
    public int secondsForGift = 3 * 60 * 60 * 24;
    /// <summary>
    /// Objects queued as gifts; its indices are persisted in objectData.gifts and it also serves as
    /// the skip list for selectObject.
    /// </summary>
    public List<ObjectViewerInfo> giftList = new List<ObjectViewerInfo>();
    public GiftAction giftAction;

    public bool forceGiftGeneration = false;

    public Transform baseDresses;

    public QuiltState quiltState;

    /// <summary>
    /// Reference id searched among the baby's Reference components to hook up the diaper viewer.
    /// </summary>
    public int diaperReference = 10;
    public ObjectViewer diaperViewer;

    /// <summary>
    /// Offset added to the real clock in getSeconds; copied from the stored baby data in Awake.
    /// </summary>
    public int deltaSeconds;

    public string babyStatusDataString = "babyStatus";

    protected bool unselectable;

    protected bool male;
    protected string sexPath;
    protected Transform baby;

    protected ObjectsData objectData;
    protected GUIInfo guiInfo;
    protected BabyStatusData babyStatusData;

    protected System.Random r = new System.Random();

    /// <summary>
    /// Gift picking variant: all four lists, any category, skipping objects already queued, and
    /// withAll so non-random or non-generable gift objects are also eligible.
    /// </summary>
    public ObjectViewerInfo selectObject(List<ObjectViewerInfo> skipObjects)
    {
        return selectObject(true, true, true, true, null, skipObjects, true);
    }

    /// <summary>
    /// Collects every eligible ObjectViewerInfo from the enabled lists and returns one at random,
    /// or null if none qualifies. Example: maximumObjects 2, totalObjects 1 and one copy already in
    /// skipObjects gives maxCount 1, so 1 &gt;= 1 and the object is skipped.
    /// </summary>
    public ObjectViewerInfo selectObject(bool withDressesObjects = true, bool withHomeObjects = true, bool withGameObjects = true, bool withOtherObjects = true, SwipeAction cathegory = null, List<ObjectViewerInfo> skipObjects = null, bool withAll = false)
    {
        List<ObjectViewerInfo> objects = new List<ObjectViewerInfo>();
        // The two arrays are matched by index; hairObjects is never searched here.
        ReorderableListBoxCollider[] testLists = { dressesObjects, homeObjects, gamesObjects, otherObjects };
        bool[] selections = { withDressesObjects, withHomeObjects, withGameObjects, withOtherObjects };

        for (int i = 0; i < testLists.Length; i++)
        {
            var list = testLists[i];
            var select = selections[i];

            if (!select)
                continue;

            for (int j = 0; j < list.list.Count; j++)
            {
                var obj = list.list[j].GetComponent<ObjectViewerInfo>();

                if (obj == null)
                    continue;

                if (cathegory != null && cathegory.cathegory != obj.swipeCathegory)
                    continue;
                // In normal mode an object must be for the baby, and either randomly generated and
                // generable or, with withAll, generable or flagged giveAsGift; in
                // generateAllTheGifts mode only testGift matters.
                if (!generateAllTheGifts)
                {
                    if (!withAll && !obj.isGeneratedRandom)
                        continue;
                    if (!obj.forBaby)
                        continue;
                    if (!obj.generable && !withAll)
                        continue;
                    if (!obj.generable && !obj.giveAsGift)
                        continue;
                }
                else
                {
                    if (!obj.testGift)
                        continue;
                }

                int maxCount = obj.maximumObjects;
                // Each occurrence in skipObjects counts as one more owned copy, so an object can
                // be queued only up to its maximum.
                if (skipObjects != null)
                {
                    maxCount -= (from x in skipObjects
                                 where x == obj
                                 select x).Count();
                }

                if (obj.totalObjects >= maxCount)
                    continue;

                objects.Add(obj);
            }
        }

        if (objects.Count == 0)
            return null;

        return objects[r.Next(objects.Count)];
    }

    /// <summary>
    /// Applies the premium always-give rule after premium status changes: on an empty owned set
    /// objects are inserted directly, otherwise unowned and not yet queued ones are appended to
    /// giftList. Callers must persist and refresh gift display themselves.
    /// </summary>
    public void refreshPremiumGifts()
    {
        bool firstTime = (objectData.owned.Count == 0);

        ReorderableListBoxCollider[] testLists = { dressesObjects, homeObjects, gamesObjects, otherObjects };
        for (int i = 0; i < testLists.Length; i++)
        {
            var list = testLists[i];
            for (int j = 0; j < list.list.Count; j++)
            {
                var obj = list.list[j].GetComponent<ObjectViewerInfo>();
                if (objectData.premium && obj.giveAlwaisToPremium && obj.forBaby && !obj.buyed)
                {
                    if (firstTime)
                    {
                        obj.insert(false);
                        obj.owned = true;
                    }
                    else if (!obj.owned && !objectData.gifts.Contains(obj.index))
                    {
                        giftList.Add(obj);
                    }
                }
            }
        }
    }

    public ObjectViewerInfo premiumObject;
    public GrowthManager growthManager;

    /// <summary>
    /// Setup order matters: baby data must be linked before generateChild.initialize, objectData
    /// must be loaded before the gift list is rebuilt, and babyStatusData must be set before
    /// updateGifts.
    /// </summary>
    protected void Awake()
    {
        premiumObject.tryPremiumInsert();

        guiInfo = GetComponentInParent<GUIInfo>();

        // The baby is a clone of the child template, reset to this transform's origin with
        // identity rotation and unit scale.
        baby = Instantiate(child);
        baby.gameObject.SetActive(true);
        baby.parent = transform;
        baby.localPosition = Vector3.zero;
        baby.localRotation = Quaternion.identity;
        baby.localScale = Vector3.one;

        var generateChild = baby.GetComponent<CharacterGenerateChild>();

        this.characterBase = baby.GetComponent<CharacterBase>();
        this.characterBase.quiltState = quiltState;
        this.characterBase.updateCollections();

        if (characterBase != null)
        {
            characterBase.generateChildren = this;
        }

        // If the scene already stores baby data, it is adopted, with cap cleared and deltaSeconds
        // taken from it; otherwise the generator's own data is stored so later scenes share it.
        var babyData = scene.data["baby"].data as BabyData;
        if (babyData != null)
        {
            babyData.cap = false;
            babyData.change();
            deltaSeconds = babyData.deltaSeconds;
        }

        if (babyData != null)
        {
            generateChild.babyData = babyData;
            babyData.change();
        }
        else
            scene.data["baby"].data = generateChild.babyData;

        male = (scene.data["baby"].data as BabyData).male;

        baby.GetComponent<Character>().environment = Character.Environment.Room;
        generateChild.initialize(baby.GetComponent<Character>());

        sexPath = male ? malePath : femalePath;

        foreach (var gameObject in male ? boyObjects : girlObjects)
            gameObject.SetActive(true);

        // Constant renderers get fixed textures from the always folder that never change with
        // time.
        for (int i = 0; i < Mathf.Min(constantRenderers.Length, constantTextures.Length); i++)
        {
            string path = System.IO.Path.Combine(basePath, sexPath);
            path = System.IO.Path.Combine(path, alwaysPath);
            path = System.IO.Path.Combine(path, constantTextures[i]);

            Texture2D tex2D = Resources.Load(path) as Texture2D;
            constantRenderers[i].material.mainTexture = tex2D;
        }

        // Night textures go into the _SecondTex slot once; update later swaps the main texture and
        // blends the two through _MixFactor.
        for (int i = 0; i < Mathf.Min(renderers.Length, textures.Length); i++)
        {
            Material material = renderers[i].material;
            if (material.HasProperty("_SecondTex"))
            {
                string path = System.IO.Path.Combine(basePath, sexPath);
                path = System.IO.Path.Combine(path, nightPath);
                path = System.IO.Path.Combine(path, textures[i]);

                Texture2D tex2D = Resources.Load(path) as Texture2D;
                material.SetTexture("_SecondTex", tex2D);
            }
        }

        // Passing true forces the first update to load the main textures and switch the light
        // groups.
        update(getState(), true);

        objectData = scene.data[objectsDataString].data as ObjectsData;
        // The object list is rebuilt from scratch each Awake before loadObjects restores stored
        // state onto these instances.
        objectData.objects = new List<ObjectViewerInfo>();

        ReorderableListBoxCollider[] testLists = { dressesObjects, homeObjects, gamesObjects, otherObjects, hairObjects };
        for (int i = 0; i < testLists.Length; i++)
        {
            var list = testLists[i];
            for (int j = 0; j < list.list.Count; j++)
            {
                objectData.objects.Add(list.list[j].GetComponent<ObjectViewerInfo>());
            }
            objectData.objects.AddRange(additionalObjects);
        }

        objectData.loadObjects();

        foreach (var collider in hairObjects)
        {
            var info = collider.GetComponent<ObjectViewerInfo>();
            if (info != null && info.hairCurrent)
                info.owned = true;
        }

        {
            // The stored gift indices are resolved back to objects; an index with no match makes
            // First throw, and that entry is dropped.
            var testListsNext = dressesObjects.Concat(homeObjects).Concat(gamesObjects).Concat(otherObjects);

            var objs = from x in testListsNext
                       select x.GetComponent<ObjectViewerInfo>();

            var objs1 = from x in objs
                        where x != null
                        select x;

            foreach (string gift in objectData.gifts)
            {
                try
                {
                    var selected = (from x in objs1
                                    where x.index == gift
                                    select x).First();
                    if (selected != null && selected.forBaby)
                        giftList.Add(selected);
                }
                catch { }
            }

            {
                int lengthNow = giftList.Count;

                // Duplicates and gifts already owned (totalObjects above zero) are removed, and
                // the stored index list is rewritten to match; data is marked changed only if the
                // count shrank.
                giftList = (from x in giftList.Distinct()
                            where x.totalObjects == 0
                            select x).ToList();

                objectData.gifts = (from x in giftList
                                    select x.index).ToList();
                if (lengthNow != giftList.Count)
                    objectData.change();
            }

            // An empty owned set marks a first run: always-given objects are inserted at once
            // instead of being queued as gifts.
            bool firstTime = (objectData.owned.Count == 0);

            if (!generateAllTheGifts)
            {
                for (int i = 0; i < 4; i++)
                {
                    var list = testLists[i];
                    for (int j = 0; j < list.list.Count; j++)
                    {
                        var obj = list.list[j].GetComponent<ObjectViewerInfo>();

                        if ((objectData.premium && obj.giveAlwaisToPremium) || obj.giveAlways || obj.giveAlwaysToGold)
                        {
                            if (obj.forBaby && !obj.buyed)
                            {
                                if (firstTime)
                                {
                                    obj.insert(false);
                                    obj.owned = true;
                                }
                                else if (!obj.owned && !objectData.gifts.Contains(obj.index))
                                {
                                    giftList.Add(obj);
                                }
                            }
                        }
                    }
                }
            }

            giftAction.updateObjects(false);

            // On a first run, or when forced, each dress and home category receives
            // objectsPerCathegory random objects, plus the same number of game objects, and the
            // gift clock starts now.
            if (firstTime || forceGiftGeneration)
            {
                if (!generateAllTheGifts)
                {
                    foreach (SwipeAction swipeAction in dressCathegories)
                    {
                        for (int i = 0; i < objectsPerCathegory; i++)
                        {
                            ObjectViewerInfo object_ = selectObject(true, false, false, false, swipeAction);
                            if (object_ == null)
                                continue;
                            object_.owned = true;
                            object_.insert(false);
                        }
                    }
                    foreach (SwipeAction swipeAction in homeCathegories)
                    {
                        for (int i = 0; i < objectsPerCathegory; i++)
                        {
                            ObjectViewerInfo object_ = selectObject(false, true, false, false, swipeAction);
                            if (object_ == null)
                                continue;
                            object_.owned = true;
                            object_.insert(false);
                        }
                    }
                    for (int i = 0; i < objectsPerCathegory; i++)
                    {
                        ObjectViewerInfo object_ = selectObject(false, false, true, false);
                        if (object_ == null)
                            continue;
                        object_.owned = true;
                        object_.insert(false);
                    }

                    objectData.date = DateTime.Now;
                    objectData.change();

                    giftAction.updateObjects(true);
                }
            }

            giftDate = objectData.date;
        }

        // rescan waits one frame before telling the areas to rescan.
        StartCoroutine(rescan());

        // Only the first Reference whose id matches diaperReference is wired to the diaper viewer.
        foreach (var reference in baby.GetComponentsInChildren<Reference>())
        {
            if (reference.reference == diaperReference)
            {
                reference.referenced.GetComponent<OpenObjectViewer>().target = diaperViewer;
                diaperViewer.reference = reference.referenced.GetComponent<SphereCollider>();
                break;
            }
        }

        babyStatusData = scene.data[babyStatusDataString].data as BabyStatusData;
        babyStatusData.generateChildren = this;

        updateGifts();

        StartCoroutine(initializeGrowth());
    }

    /// <summary>
    /// Growth initialisation is delayed by one frame.
    /// </summary>
    protected IEnumerator initializeGrowth()
    {
        yield return null;
        if (growthManager != null)
        {
            growthManager.initialize();
        }
    }

    /// <summary>
    /// Clears the back reference so the status data does not keep pointing at a destroyed
    /// component.
    /// </summary>
    protected void OnDestroy()
    {
        babyStatusData.generateChildren = null;
    }

    protected bool updating;
    /// <summary>
    /// Turns parent points into extra gifts. Each threshold in giftPoints that basePoints reaches
    /// adds its giftAdded value and shows its marker. extra is the total minus the amount already
    /// granted. Example: 2 already granted, thresholds now worth 5, so extra is 3 and extraGifts
    /// grows by 3. The updating flag makes a nested call return at once.
    /// </summary>
    public void updateGifts()
    {
        if (updating)
            return;
        updating = true;

        // giftMarkers is indexed alongside these two arrays, so it must be at least count long.
        int count = Mathf.Min(giftPoints.Length, giftAdded.Length);

        int extra = -objectData.extraGiftsFromPointsGiven;
        int basePoints = babyStatusData.parentPoints;

        int allGifts = 0;

        for (int i = 0; i < count; i++)
        {
            bool has = basePoints >= giftPoints[i];
            if (has)
            {
                extra += giftAdded[i];
                allGifts += giftAdded[i];
            }
            giftMarkers[i].SetActive(has);
        }

        objectData.extraGiftsFromPointsGiven = allGifts;
        objectData.extraGifts += extra < 0 ? allGifts : extra;
        objectData.change();

        updating = false;
    }

    protected IEnumerator rescan()
    {
        yield return null;
        areas.BroadcastMessage("rescanAreas");
    }

    protected bool doGeneration;

    /// <summary>
    /// Only raises a flag.
    /// </summary>
    public void generate()
    {
        doGeneration = true;
    }

    /// <summary>
    /// Each RoomData named in objectDataStrings loads the owner collection at the same index.
    /// </summary>
    protected void Start()
    {
        for (int i = 0; i < objectDataStrings.Length; i++)
        {
            (scene.data[objectDataStrings[i]].data as RoomData).loadOwners(new ObjectOwnerCollection[] { objectOwnerCollections[i] });
        }
    }

    protected bool firstTime = true;

    [HideInInspector]
    public static LightState staticState;

    /// <summary>
    /// Each frame the lighting state is recomputed; textures and light groups are reloaded only
    /// when the enum state changes or forceUpdate is set, while blend factors and intensities are
    /// refreshed every frame.
    /// </summary>
    protected void Update()
    {
        if (firstTime)
        {
            firstTime = false;
            // Dresses are loaded once on the first frame, not in Awake.
            baby.GetComponent<CharacterManageDresses>().load(baseDresses.GetComponentsInChildren<ObjectViewerInfo>(true), this);
        }
        var state = getState();
        staticState = state;
        update(state, state.state != currentState.state || forceUpdate);
        forceUpdate = false;

        // New extra gifts clear the flag that blocks gift generation after the pool ran empty.
        if (objectData.extraGifts > 0)
            unselectable = false;

        if (!unselectable)
        {
            // Gift generation runs only for premium users, in generate-all mode, or when extra
            // gifts are pending.
            if (!(!objectData.premium && !generateAllTheGifts && objectData.extraGifts == 0))
            {
                if (!endedGifts)
                {
                    // Example: premium, one extra gift, seven days since objectData.date with the
                    // default interval gives 1 + 2 = 3 gifts to pick.
                    int generateGifts = objectData.extraGifts;

                    if (objectData.premium)
                        generateGifts +=
                            (int)(DateTime.Now.Subtract(objectData.date).TotalSeconds / secondsForGift);
                    if (generateAllTheGifts)
                        generateGifts = 1;

                    if (generateGifts > 0)
                    {
                        // In generate-all mode the loop keeps going until selectObject returns
                        // null.
                        for (int i = 0; i < generateGifts || generateAllTheGifts; i++)
                        {
                            var object_ = selectObject(giftList);

                            if (object_ == null)
                            {
                                unselectable = true;
                                endedGifts = true;
                                break;
                            }

                            giftList.Add(object_);
                            // Extra gifts are consumed first; after that each gift moves the gift
                            // date forward by one interval, so unused time carries over.
                            if (objectData.extraGifts > 0)
                            {
                                objectData.extraGifts--;
                            }
                            else
                                objectData.date = objectData.date.Add(new TimeSpan(0, 0, secondsForGift));
                        }

                        objectData.change();
                        giftAction.updateObjects(false);
                    }
                }
            }
        }

        // Fake time wraps at 86400 seconds, the length of one day.
        if (fakeSeconds)
            baseFakeSeconds += speedFakeSeconds * Time.deltaTime;
        baseFakeSeconds %= 24 * 3600;
    }

    public float timeSpeed()
    {
        if (fakeSeconds)
            return speedFakeSeconds;
        return 1;
    }

    /// <summary>
    /// For start &lt; stop this is the half-open range [start, stop); example with 4:00 to 20:00,
    /// 10:00 (36000) returns true.
    /// </summary>
    public bool inTime(float start, float stop, bool onlyInRoom = false)
    {
        float seconds = getSeconds(onlyInRoom);
        if (start < stop)
            return start <= seconds && seconds < stop;
        else
            return start >= seconds && seconds > stop;
    }

    /// <summary>
    /// Returns the time of day in seconds from 0 to 86400, from fixedSeconds (room calls only),
    /// fake time, or the real clock plus deltaSeconds.
    /// </summary>
    public float getSeconds(bool onlyRoom = false)
    {
        if (fixedSeconds >= 0)
        {
            if (onlyRoom)
                return fixedSeconds;
        }

        if (fakeSeconds)
            return baseFakeSeconds;

        float now = (float)DateTime.Now.TimeOfDay.TotalSeconds + deltaSeconds;

        // Adds whole days until the value is not negative; example 00:30 (1800) with deltaSeconds
        // -3600 gives -1800, then 84600.
        for (; now < 0; now += 24 * 3600) ;
        return now % (24 * 3600);
    }

    [HideInInspector]
    public LightState? forceLightState;
    [HideInInspector]
    public static bool isNight;
    /// <summary>
    /// giftPoints holds thresholds on parent points; giftAdded holds the gifts each one grants.
    /// </summary>
    public int[] giftPoints;
    public int[] giftAdded;
    public GameObject[] giftMarkers;

    public bool generateAllTheGifts;

    /// <summary>
    /// Maps time to a LightState and also writes factor, ext and isNight. Example with defaults at
    /// 12:00: x = 18000/46800 ≈ 0.385, cos(0.385π) ≈ 0.355, squared gives factor ≈ 0.126 with sign
    /// true; at 13:30 x is 0.5 and factor 0.
    /// </summary>
    protected LightState getState()
    {
        if (forceLightState != null)
            return forceLightState.Value;
        float seconds = getSeconds(true);
        float x = (seconds - minSeconds) / (maxSeconds - minSeconds);
        float fact = Mathf.Cos(x * Mathf.PI);
        var sign = fact > 0;
        factor = Mathf.Pow(Mathf.Abs(fact), powFactor);
        ext = seconds < minSeconds || seconds > maxSeconds;

        // Outside the daylight window the blend is fully at the night end.
        if (ext)
            factor = 1;
        // Night also covers the first autolightMaximumFactor fraction of the window (up to about
        // 10:54 with defaults).
        if (ext || x < autolightMaximumFactor)
        {
            isNight = true;
            if (lighted || autolight)
                return new LightState(0, LightStateEnum.Light, sign);
            else
                return new LightState(factor, LightStateEnum.DayNight, sign);
        }
        else
        {
            isNight = false;
            // In daytime the DayNight state stays unless the lamp is on manually, or autolight is
            // on and factor exceeds autolightMaximumFactor near the ends of the window.
            if ((!lighted || autolight) && !(autolight && factor > autolightMaximumFactor))
                return new LightState(factor, LightStateEnum.DayNight, sign);
            else
                return new LightState(0, LightStateEnum.Light, sign);
        }
    }

    protected LightState currentState;
    protected bool oldLight;

    [HideInInspector]
    public float factor;
    [HideInInspector]
    public bool ext;
    [HideInInspector]
    public DateTime giftDate;
    [HideInInspector]
    public bool forceUpdate;
    protected bool endedGifts;

    protected bool firstTimeInit = true;

    protected CharacterBase characterBase;

    /// <summary>
    /// Applies a LightState to the GUI lamp state, renderers, light groups, rotating lights and
    /// intensities; all selects whether main textures are reloaded and light groups switched.
    /// </summary>
    protected void update(LightState state, bool all)
    {
        var lightState = (state.state == LightStateEnum.Light);

        var canLight = !inTime(turnableStartTime, turnableStopTime, true);
        // guiInfo.turnableLight holds the value last pushed, so a mismatch means toggle
        // availability changed since the previous call.
        bool guiLighted = (canLight != guiInfo.turnableLight);

        if (!canLight)
        {
            // When the lamp becomes non-toggleable, a manual lamp setting is cleared.
            if (guiLighted)
                lighted = false;
        }

        var isLighted = lighted || autolight || !canLight;
        // The GUI is notified only on a change or on the first call.
        if (guiLighted || (isLighted != oldLight) || firstTimeInit)
        {
            oldLight = isLighted;
            guiInfo.turnableLight = canLight;
            guiInfo.lighted = isLighted;
            guiInfo.change();
        }

        for (int i = 0; i < Mathf.Min(renderers.Length, textures.Length); i++)
        {
            Material material = renderers[i].material;

            if (all)
            {
                // The Light state uses textures from the light folder, otherwise the day folder.
                string tmpPath = lightState ? lightPath : dayPath;
                string path = System.IO.Path.Combine(basePath, sexPath);
                path = System.IO.Path.Combine(path, tmpPath);
                path = System.IO.Path.Combine(path, textures[i]);

                Texture2D tex2D = Resources.Load(path) as Texture2D;
                material.mainTexture = tex2D;
            }

            if (material.HasProperty("_MixFactor"))
            {
                material.SetFloat("_MixFactor", state.factor);
            }
        }

        if (all)
        {
            foreach (var light in dayNightLights)
            {
                light.gameObject.SetActive(!lightState);
            }

            foreach (var light in ligthLights)
            {
                light.gameObject.SetActive(lightState);
            }
        }

        // In the DayNight state each transforming light is slerped from its Max to its Min
        // rotation by factor, using the positive pair before midday and the negative pair after.
        if (!lightState)
        {
            for (int i = 0; i < transformingLights.Length; i++)
            {
                transformingLights[i].transform.localRotation =
                    Quaternion.Slerp(state.sign ? transformingLightsPositiveMax[i].localRotation : transformingLightsNegativeMax[i].localRotation,
                                     state.sign ? transformingLightsPositiveMin[i].localRotation : transformingLightsNegativeMin[i].localRotation,
                                     state.factor);
            }
        }

        for (int i = 0; i < lights.Length; i++)
        {
            // Linear blend: factor 0.25 with maximum 1 and minimum 0.2 gives 0.75 + 0.05 = 0.8.
            lights[i].intensity = (1 - state.factor) * maximumIntensity[i] + state.factor * minimumIntensity[i];
        }

        currentState = state;

        // Every GenerateChildrenOperation on this object runs once, after the first lighting pass.
        if (firstTimeInit)
        {
            foreach (var operation in GetComponents<GenerateChildrenOperation>())
            {
                operation.operate();
            }
        }

        firstTimeInit = false;
    }
}
