/*
 * Applies one options-menu choice when its item is selected, with public flags picking the action:
 * music, auto-sync, account erase, purchase restore, cloud load or save, going back, or a social
 * connection. Start reads the shared game and objects data from the scene, and for load or save
 * items it subscribes to the DataSync completion event, which OnDestroy removes. Long-running
 * actions show the waiter and disable input, and actionComplete or endRetrieve then restore input
 * or show the retrieve box.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChangeOptions : MonoBehaviour
{
    public string gameDataString = "game";
    public string objectsDataString = "objects";
    public SwapScene scene;
    public bool changeMusic;
    public bool music;
    public bool eraseAccount;
    public bool restorePurchases;
    public bool changeSync;
    public bool sync;
    public bool load;
    public bool save;
    public bool changeFacebook;
    public bool connectFacebook;
    public changeContinue change;
    public TextBoxShower retrieveBox;
    public TextBoxShower goBackBox;
    public changeContinue continueButton;

    protected GameData game;
    protected ObjectsData objectsData;
    protected SelectableText selectableText;
    protected DataSync dataSync;


    protected void Start()
    {
        game = scene.data[gameDataString].data as GameData;
        objectsData = scene.data[objectsDataString].data as ObjectsData;
        selectableText = GetComponent<SelectableText>();

        // Only load or save items look up DataSync, so dataSync stays null for every other item
        // and the sync branch in ActionSelected is skipped.
        if (load || save)
        {
            dataSync = FindObjectOfType(typeof(DataSync)) as DataSync;
            
        }

        if (dataSync != null)
        {
            // Load takes precedence, so an item with both load and save set listens only to
            // loaded.
            if (load)
            {
                dataSync.loaded += actionComplete;
            }
            else
            {
                dataSync.saved += actionComplete;
            }
        }

        setup(true);
    }

    protected void OnDestroy()
    {
        if (dataSync != null)
        {
            if (load)
            {
                dataSync.loaded -= actionComplete;
            }
            else
            {
                dataSync.saved -= actionComplete;
            }
        }
    }

    /// <summary>
    /// On success input comes back and the optional continue button is triggered; on failure
    /// retrieveBox is shown and input stays disabled.
    /// </summary>
    protected void actionComplete(bool success)
    {
        scene.waiter.stopWait();

        if (success)
        {
            scene.inputStack.enableInputs();
            if (continueButton != null)
            {
                continueButton.selectFunction();
            }
        }
        else
        {
            retrieveBox.show();
        }
    }

    protected void setup(bool fast=false)
    {
        if (eraseAccount)
        {
            // Only the erase item is refreshed here, and its enabled state follows
            // game.withAccount.
            selectableText.enable(game.withAccount, fast, -1, false);
        }
    }

    protected void ActionSelected()
    {
        if (changeMusic)
        {
            game.withMusic = music;
        }

        if (changeSync)
        {
            game.autoSync = sync;
        }

        if (eraseAccount)
        {
            selectableText.skipNext = true;
            game.withAccount = false;
            // Erasing replaces the owned-object list with an empty one before objectsData is
            // notified and both backup saves are deleted.
            objectsData.objects = new List<ObjectViewerInfo>();
            change.selectFunction();
            objectsData.change();
            scene.data.backup1.deleteSave();
            scene.data.backup2.deleteSave();
        }

        if (restorePurchases)
        {
            scene.waiter.startWait();
            scene.inputStack.disableInputs();
            // The object list is emptied before the shop coroutine runs; endRetrieve receives its
            // result and ends the wait.
            objectsData.objects = new List<ObjectViewerInfo>();
            StartCoroutine(scene.shop.retrievePurchases((r) => endRetrieve(r)));
        }

        if (dataSync != null)
        {
            scene.waiter.startWait();
            scene.inputStack.disableInputs();
            if (load)
            {
                dataSync.loadNow();
            }
            else
            {
                // Save items call discardUpdate, and completion is reported through the event
                // subscribed in Start.
                dataSync.discardUpdate();
            }
        }

        if(goBackBox != null)
        {
            BackStack.getBackStack().goBack(goBackBox);    
        }

        if (Social.instance != null && changeFacebook)
        {
            if (connectFacebook)
            {
                Social.instance.connect();
            }
            else
            {
                Social.instance.disconnect();
            }
        }

        // game.change runs after every selection, even when no flag altered game data, and setup
        // then refreshes the erase item's state.
        game.change();
        setup();
    }

    protected void endRetrieve(bool result)
    {
        scene.waiter.stopWait();
        if (result)
        {
            scene.inputStack.enableInputs();
        }
        else
        {
            retrieveBox.show();
        }
    }
}
