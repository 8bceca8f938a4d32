/*
 * On ActionSelected, initializes notifications and then enables or disables them according to
 * activateNotifications.
 */
using UnityEngine;

public class ChangeNotificationState : MonoBehaviour
{
    public bool activateNotifications;

    protected void ActionSelected()
    {
        MySceneManager.initializeNotifications();

        UTNotifications.Manager.Instance.SetNotificationsEnabled(activateNotifications);
    }
}
