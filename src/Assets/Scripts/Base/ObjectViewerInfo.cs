/*
 * Tracks the shop and inventory state of one item in an object viewer: how many copies are owned,
 * bought, selected and inserted, and whether the item suits the current baby. Each bool setter
 * (owned, selected, buyed) steps its counter up or down and clamps it to between 0 and
 * maximumObjects. Each getter compares that counter with totalObjects, which is owned plus bought.
 * In premium mode the bought count and the inserted state come from the scene's ObjectsData
 * instead of the local counters. The baby status, objects and room data are looked up in the
 * SwapScene by their key strings the first time they are needed, then cached in the protected
 * fields. Inserting can add parentPoints to the baby status and mark that status as changed.
 */
using UnityEngine;

public class ObjectViewerInfo : MonoBehaviour {
    public enum Cathegory { Home = 0, Games, Dresses }
    public enum Sex { Male, Female, Both }

    /// <summary>
    /// Amount added to the baby status's parentPoints on each insert with addPoints and on each
    /// consumable insert.
    /// </summary>
    public int parentPoints = 1000;
    /// <summary>
    /// Upper clamp for the owned, bought and selected counters; buyable stays true while
    /// totalObjects is below it.
    /// </summary>
    public int maximumObjects = 1;
    public bool generable = true;
    public bool giveAlwaysToGold = true;
    /// <summary>
    /// Key into the scene's data table for the BabyStatusData, fetched on first insert.
    /// </summary>
    public string babyStatusDataString = "babyStatus";
    public bool testGift = true;
    public string connectedObjectiveParameter = string.Empty;
    public string objectsDataString = "objects";
    public string roomDataString = "room";
    public bool canBeBuyed = true;
    public bool giveAsGift = true;
    public int coinPrice = -1;
    public float feedCenter = 10f;
    public float feedHalfSize = 3f;
    public bool permanentFeedBonus = true;
    /// <summary>
    /// Hair numbers this item fits. hairCurrent looks up the baby's normalized hair number here,
    /// and canBeHair reads element 0, so the array needs at least one entry whenever canBeHair gets
    /// past its forBaby check.
    /// </summary>
    public int[] hairList = new int[0];
    public SwipeAction.Cathegory swipeCathegory;
    public string productName = string.Empty;
    public int buyQuantity = 1;
    public bool withCoins = true;
    public Sex sex = Sex.Both;
    /// <summary>
    /// ownedObjects and buyedObjects together make totalObjects. selectedObjects and
    /// insertedObjects are compared against that total.
    /// </summary>
    public int ownedObjects;
    public int buyedObjects;
    public int selectedObjects;
    public int insertedObjects;
    /// <summary>
    /// When true, owned always reads false, the bought count is 1 or 0 from ObjectsData.premium,
    /// inserted reads ObjectsData.premiumInserted, and insert does nothing.
    /// </summary>
    public bool premiumMode = false;
    [HideInInspector]
    public bool partialBuy = false;
    public bool isGeneratedRandom = false;
    public bool draggable = true;
    public string dirGift = "gifts";
    public string endGift = "_Reg";
    public string nameIndex;
    public string placeIndex;
    /// <summary>
    /// Number of leading path segments of the prefab name dropped when building giftTransform.
    /// </summary>
    public int removeDirs = 1;
    public int layer = -1;
    public bool canBeOwned = true;
    public bool transformGift = true;
    public bool giveAlways = false;
    public bool giveAlwaisToPremium = false;
    /// <summary>
    /// Scene data caches. Each stays null until the first member that needs it looks it up.
    /// </summary>
    protected BabyStatusData babyStatus;
    protected ObjectsData objectsData;
    protected RoomData roomData;

    public string index;
    public Cathegory cathegory;
    public ObjectOwnerCollection[] owners;
    public Objective objective;

    // quilt specific
    public bool quiltMode = false;

    /// <summary>
    /// In quilt mode, selected is true when the room's quiltNumber equals this value, and showed
    /// needs the two to differ.
    /// </summary>
    public int quiltNumber = 0;

    public bool buyableQuilt = false;

    public GUIState.Place[] places;

    public float ordering = 0;

    public bool outdoor;

    public int coinReceived;

    public bool feedBonus = false;

    public bool stableFeedBonus = false;

    public CharacterHairSetup hairSetup;

    public bool consumable = false;

    public string[] extraProductNames;

    public int[] extraProductQuantities;

    public bool alwaysBuyable = false;

    public bool changeCoins = false;

    public bool worksWithExclusiveMode = false;

    /// <summary>
    /// Calls setupBuyed first so premium items count the current premium flag. For example,
    /// ownedObjects 0 with premium bought gives 1.
    /// </summary>
    public int totalObjects {
        get {
            setupBuyed();
            return ownedObjects + buyedObjects;
        }
    }

    /// <summary>
    /// The getter is false in premium mode whatever the counters say. Setting false at 0 leaves 0
    /// because of the clamp.
    /// </summary>
    public bool owned {
        get {
            if (premiumMode) {
                return false;
            }
            return totalObjects > 0;
        }

        set {
            if (value) {
                ownedObjects++;
            }else {
                ownedObjects--;
            }
            ownedObjects = Mathf.Clamp(ownedObjects, 0, maximumObjects);
        }
    }

    /// <summary>
    /// Outside quilt mode this is true once selectedObjects reaches totalObjects, which includes
    /// the case where both are 0.
    /// </summary>
    public bool selected {
        get {
            if (quiltMode) {
                if (roomData == null) {
                    roomData = SwapScene.GetScene(transform).data[roomDataString].data as RoomData;
                }
                return roomData.quiltNumber == quiltNumber;
            }
            return selectedObjects >= totalObjects;
        }

        set {
            if (value) {
                selectedObjects++;
            }else {
                selectedObjects--;
            }
            selectedObjects = Mathf.Clamp(selectedObjects, 0, maximumObjects);
        }
    }

    /// <summary>
    /// Does something only in premium mode. Otherwise buyedObjects keeps whatever the buyed setter
    /// left there.
    /// </summary>
    public void setupBuyed() {
        if (premiumMode) {
            if (objectsData == null) {
                objectsData = SwapScene.GetScene(transform).data[objectsDataString].data as ObjectsData;
            }
            buyedObjects = objectsData.premium ? 1 : 0;
        }
    }

    /// <summary>
    /// Loads the objects data if it is not cached yet, then hands this item to
    /// ObjectsData.consumeObject.
    /// </summary>
    public void consume() {
        if (objectsData == null) {
            objectsData = SwapScene.GetScene(transform).data[objectsDataString].data as ObjectsData;
        }
        objectsData.consumeObject(this);
    }

    /// <summary>
    /// True once the bought copies cover the slots not already owned. With maximumObjects 3 and
    /// ownedObjects 1, it needs 2 bought. With owned equal to maximum, 0 &gt;= 0, so it is true
    /// without any purchase.
    /// </summary>
    public bool buyed {
        get {
            setupBuyed();
            return buyedObjects >= (maximumObjects - ownedObjects);
        }

        set {
            if (value) {
                buyedObjects++;
            }else {
                buyedObjects--;
            }
            buyedObjects = Mathf.Clamp(buyedObjects, 0, maximumObjects);
        }
    }

    /// <summary>
    /// Setting true goes through insert(true), so it adds points and does nothing in premium mode.
    /// Setting false only lowers the count, floored at 0, and takes no points back.
    /// </summary>
    public bool inserted {
        get {
            if (premiumMode) {
                if (objectsData == null) {
                    objectsData = SwapScene.GetScene(transform).data[objectsDataString].data as ObjectsData;
                }
                return objectsData.premiumInserted;
            }
            return insertedObjects >= totalObjects;
        }

        set {
            if (value) {
                insert(true);
            }else {
                insertedObjects--;
                insertedObjects = Mathf.Max(0, insertedObjects);
            }
        }
    }

    /// <summary>
    /// The clamp uses totalObjects rather than maximumObjects, so the selection never exceeds the
    /// copies held. With a total of 2, a selection of 2 stays 2.
    /// </summary>
    public void addObject() {
        tryInsert();
        selectedObjects = Mathf.Clamp(selectedObjects + 1, 0, totalObjects);
    }

    public void removeObject() {
        selectedObjects = Mathf.Clamp(selectedObjects - 1, 0, totalObjects);
    }

    /// <summary>
    /// Consumable items add points on every call, unless skipIfConsumable is set, and never touch
    /// insertedObjects. Other items insert only while they are not yet inserted.
    /// </summary>
    public void tryInsert(bool skipIfConsumable = false) {
        if (consumable) {
            if (!skipIfConsumable) {
                consumableInsert();
            }
        }else if (!inserted) {
            insert(true);
        }
    }

    /// <summary>
    /// Calls primitiveInsert directly to get around the premium guard in insert. objectsData is
    /// loaded by buyed only in premium mode, and tryPremiumInsert checks for that mode before
    /// calling here.
    /// </summary>
    public void tryPrimitiveInsert() {
        if (buyed && !inserted) {
            primitiveInsert(true);
            objectsData.premiumInserted = true;
            objectsData.change();
        }
    }

    public void tryPremiumInsert() {
        if (premiumMode) {
            tryPrimitiveInsert();
        }
    }

    /// <summary>
    /// Returns early once every held copy is inserted, so points are added at most once per copy.
    /// Example: total 1, inserted 0 → inserted 1 and points added; a second call does nothing.
    /// </summary>
    public void primitiveInsert(bool addPoints = false) {
        if (insertedObjects >= totalObjects) {
            return;
        }
        insertedObjects++;
        if (!addPoints) {
            return;
        }
        if (babyStatus == null) {
            babyStatus = SwapScene.GetScene(transform).data[babyStatusDataString].data as BabyStatusData;
        }
        babyStatus.parentPoints += parentPoints;
        babyStatus.change();
    }

    /// <summary>
    /// Adds points with no counter or limit, so every call adds parentPoints again.
    /// </summary>
    public void consumableInsert() {
        if (babyStatus == null) {
            babyStatus = SwapScene.GetScene(transform).data[babyStatusDataString].data as BabyStatusData;
        }
        babyStatus.parentPoints += parentPoints;
        babyStatus.change();
    }

    /// <summary>
    /// Premium items are inserted only through tryPrimitiveInsert.
    /// </summary>
    public void insert(bool addPoints = false) {
        if (premiumMode) {
            return;
        }
        primitiveInsert(addPoints);
    }

    public string giftTransformString;

    /// <summary>
    /// When giftTransformString is empty, builds a resource path from the ConnectedPrefab name:
    /// drop the first removeDirs segments, join the rest under dirGift, then append endGift.
    /// </summary>
    public string giftTransform {
        get {

            if (giftTransformString != "") {
                return giftTransformString;
            }
            // Example: segments a, b, c with removeDirs 1, dirGift "gifts" and endGift "_Reg" give
            // gifts, b, c joined by the platform separator, with "_Reg" added to the last segment.
            // RemoveAt throws if removeDirs is larger than the number of segments.
            System.Collections.Generic.List<string> path = new System.Collections.Generic.List<string>(GetComponent<ConnectedPrefab>().prefabName.Split(new char[] { System.IO.Path.DirectorySeparatorChar }, System.StringSplitOptions.RemoveEmptyEntries));
            int i = 0;
            for (; i < removeDirs; i++) {
                path.RemoveAt(0);
            }
            string generatedPath = dirGift;
            foreach (string element in path) {
                generatedPath = System.IO.Path.Combine(generatedPath, element);
            }
            return generatedPath + endGift;
        }
    }

    /// <summary>
    /// Ownable only if allowed, not selected and not owned. After that only the sex filter remains,
    /// which Sex.Both passes at once.
    /// </summary>
    public bool ownable {
        get {
            if (!canBeOwned) {
                return false;
            }
            if (selected) {
                return false;
            }
            if (owned) {
                return false;
            }
            if (sex == Sex.Both) {
                return true;
            }
            if (scene == null) {
                scene = SwapScene.GetScene(transform);
            }
            // When the scene has no baby data, the baby counts as male.
            BaseData baby = scene.data["baby"].data;
            bool male = true;
            if (baby != null) {
                male = (scene.data["baby"].data as BabyData).male;
            }
            if ((male) && (sex == Sex.Male)) {
                return true;
            }
            if ((!male) && (sex == Sex.Female)) {
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// First rejects the item when a hairSetup is set and the baby's normalized hair number is not
    /// among its colors. It then applies the same sex filter as ownable.
    /// </summary>
    public bool forBaby {
        get {
            if (scene == null) {
                scene = SwapScene.GetScene(transform);
            }
            BabyData babyData = scene.data["baby"].data as BabyData;
            if ((hairSetup != null) && (System.Array.IndexOf(hairSetup.hairColors, CharacterGenerateChild.normalizedHairNumber(babyData)) <= -1)) {
                return false;
            }
            if (sex == Sex.Both) {
                return true;
            }
            bool male = true;
            if (babyData != null) {
                male = (scene.data["baby"].data as BabyData).male;
            }
            if ((male) && (sex == Sex.Male)) {
                return true;
            }
            if ((!male) && (sex == Sex.Female)) {
                return true;
            }
            return false;
        }
    }

    public SwapScene scene;

    /// <summary>
    /// True when the item suits the baby and the baby's normalized hair number is in hairList.
    /// </summary>
    public bool hairCurrent {
        get {
            if (scene == null) {
                scene = SwapScene.GetScene(transform);
            }
            BabyData babyData = scene.data["baby"].data as BabyData;
            return forBaby && (System.Array.IndexOf(hairList, CharacterGenerateChild.normalizedHairNumber(babyData)) > -1);
        }
    }

    /// <summary>
    /// Returns the first setup whose hairColors contain hairList[0]. Returns null when the item
    /// does not suit the baby or no setup matches.
    /// </summary>
    public CharacterHairSetup canBeHair(CharacterHairSetup[] setups) {
        if (scene == null) {
            scene = SwapScene.GetScene(transform);
        }
        if (!forBaby) {
            return null;
        }
        foreach (CharacterHairSetup setup in setups) {
            if (System.Array.IndexOf(setup.hairColors, hairList[0]) > -1) {
                return setup;
            }
        }
        return null;
    }

    /// <summary>
    /// In quilt mode, a buyable quilt is hidden until bought, and otherwise shown when it is not
    /// the room's current quilt. Other items show while some held copies are unselected. Both cases
    /// also require forBaby.
    /// </summary>
    public bool showed {
        get {
            if (quiltMode) {
                if (roomData == null) {
                    roomData = SwapScene.GetScene(transform).data[roomDataString].data as RoomData;
                }
                if (buyableQuilt && !buyed) {
                    return false;
                }
                return (roomData.quiltNumber != quiltNumber) && forBaby;
            }
            return (selectedObjects < totalObjects) && forBaby;
        }
    }

    /// <summary>
    /// alwaysBuyable overrides every other check, including forBaby and canBeBuyed.
    /// </summary>
    public bool buyable {
        get {
            if (alwaysBuyable) {
                return true;
            }
            if (quiltMode) {
                return buyableQuilt && !buyed && canBeBuyed;
            }
            return (totalObjects < maximumObjects) && forBaby && ((canBeBuyed));
        }
    }
}
