/*
 * Handles the shop's buy action and the price text over the viewed item. ActionSelected saves and
 * disables the exclusive inputs, finds the central object of the first expanded viewer, and runs
 * the shop's buy coroutine while a waiter is shown. endBuy stops the waiter and either restores
 * the saved inputs or shows a text box that will restore them. setupOverlayText fills the named
 * text parameters for the next central object and refreshes the synchronizers.
 */
using System; using System.Collections;
using System.Collections.Generic; using System.Globalization;
using UnityEngine; using TMPro;

public class BuyAction : MonoBehaviour
{
    public ObjectViewer[] viewers;
    public SwapScene scene;
    public SyncronizeOverText[] syncronizers;
    public Objective objective;
    public TextBoxShower textBox;

    protected ObjectsData objectsData;
    public bool coins;
    protected TMP_Text textMesh;
    protected ResizeTextElements resizeTextElements;
    protected InputObject[] oldInputs;

    public string objectsDataString = "objects";
    public string priceParameter = "store_price";
    public string pointsParameter = "store_points";
    public bool withCoins = true;
    public string normalString = "<quad material=0 size={1} x=0 y=0 width=0 height=0 /> {0}";
    public string coinsString = "<quad material=1 size={1} x=0 y=0 width=1 height=1 /> {0}";
    public float sizeMultiplier = 50.0f;
    public string coinsParameter = "store_coins";
    public String coinsGivenParameter = "store_coinsGiven";

    public Color startColor = Color.white;
    public Color endColor = Color.gray;

    protected void Awake()
    {
        textMesh = GetComponent<TMP_Text>();
        resizeTextElements = GetComponent<ResizeTextElements>();

        objectsData = (ObjectsData)scene.data[objectsDataString].data;
    }

    protected void ActionSelected()
    {
        ObjectViewerInfo info = null;
        ObjectViewer _viewer = null;

        oldInputs = scene.inputStack.exclusiveObjects.ToArray();
        scene.inputStack.disableInputs((List<InputObject>)null, true);

        foreach (ObjectViewer viewer in viewers)
        {
            if (viewer.expanded && viewer.centralObject >= 0)
            {
                info = viewer.objectsToExpand.list[viewer.centralObject].GetComponent<ObjectViewerInfo>();
                _viewer = viewer;
                break;
            }
        }
        if (info == null) return;

        if (!info.buyable) return;

        scene.waiter.startWait(false);
        StartCoroutine(scene.shop.buyObject(info.index, (bool r) => { endBuy(_viewer, info, r); }
            , info, info.buyedObjects, withCoins));
    }

    protected void setupOverlayText(ObjectViewer viewer)
    {
        ObjectViewerInfo info = viewer.nextCentralObject < 0 ? null :
            viewer.objectsToExpand.list[viewer.nextCentralObject].GetComponent<ObjectViewerInfo>();

        if (viewer.nextCentralObject >= 0)
        {
            // Quad size for the text tags: a font size of 2 with multiplier 50 gives 100, which is
            // rounded before formatting.
            float height = textMesh.fontSize * sizeMultiplier;

            ShopEntry entry = scene.shop[info.index];
            string priceText = String.Empty;

            // normalString takes the price as {0} and the rounded size as {1}; without a shop
            // entry the price text stays empty.
            if (entry != null) priceText = String.Format(normalString, entry.price, (int)Mathf.Round(height));
            NumberFormatInfo nfi = (NumberFormatInfo)CultureInfo.InvariantCulture.NumberFormat.Clone();
            nfi.NumberGroupSeparator = " ";

            InternationalizationNamedParameter.setupValue(priceParameter, priceText);

            InternationalizationNamedParameter.setupValue(pointsParameter,
                String.Format("<nobr>{0}</nobr>", info.parentPoints.ToString("# ### ### ### ### ###", nfi).Trim()));

            InternationalizationNamedParameter.setupValue(coinsGivenParameter,
                String.Format("<nobr>{0}</nobr>", info.coinReceived.ToString("# ### ### ### ### ###", nfi).Trim()));

            if (coins)
            {
                String coinsText = String.Format(coinsString, Mathf.Max(info.coinPrice, 0), (int)Mathf.Round(height));
                InternationalizationNamedParameter.setupValue(coinsParameter, coinsText);

                // The text is greyed when the coin price is negative or above the unused coins; a
                // negative price is shown as 0.
                if (info.coinPrice < 0 || info.coinPrice > objectsData.unusedCoins) textMesh.color = endColor;
                else textMesh.color = startColor;
            }
            else textMesh.color = startColor;
        }

        // Synchronizers refresh even when there is no next central object.
        foreach (SyncronizeOverText sot in syncronizers) sot.update();
    }

    protected void endBuy(ObjectViewer viewer, ObjectViewerInfo info, bool result)
    {
        scene.waiter.stopWait(false);
        if (info != null) info.partialBuy = true;

        if (result)
        {
            info.tryPremiumInsert();

            if (info != null && !info.buyable)
                if (!info.consumable) viewer.setupMaterial(info, null);
            if (objective != null)
                if (objective.current) objective.done = true;

            scene.inputStack.disableInputs(oldInputs, true);
        }
        else
        {
            // On failure the saved inputs go to the text box instead of being restored here.
            textBox.nextInputs = oldInputs;
            textBox.show();
        }
    }
}
