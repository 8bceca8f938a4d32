/*
 * Menu entry for one numbered backup: Start sets its SelectableText activated when the scene data
 * reports that backup as not ready, and selecting it loads the backup, shows box if one is set,
 * then runs change.selectFunction.
 */
using UnityEngine;

[RequireComponent(typeof(SelectableText))]
public class BackupAction : MonoBehaviour
{
  public int backupNumber;
  public TextBoxShower box;
  public changeContinue change;
  protected SelectableText selectableText;
  protected SwapScene scene;
  // Use this for initialization
  protected void Start ()
  {
    scene = SwapScene.GetScene(transform);
    //Check if it is installed...
    selectableText = GetComponent<SelectableText>();
    selectableText.activated = !scene.data.backupReady(backupNumber);
    selectableText.setup();
  }

  protected void ActionSelected()
  {
    scene.data.loadBackup(backupNumber);
    if (box != null)
    {
      box.show();
    }
    change.selectFunction();
  }
}
