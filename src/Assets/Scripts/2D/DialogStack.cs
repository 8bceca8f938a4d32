/*
 * Shows dialogs one at a time in arrival order. The first queued dialog starts at once. Each
 * removeDialog call, made by a dialog finishing its fade-out, drops the head and starts the next.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class DialogStack : MonoBehaviour
{
    protected Queue<Dialog> queue = new Queue<Dialog>();

    public void addDialog(Dialog dialog)
    {
        queue.Enqueue(dialog);
        dialog.dialogStack = this;

        if (queue.Count == 1)
        {
            dialog.start();
        }
    }

    public void removeDialog()
    {
        queue.Dequeue();

        if (queue.Count > 0)
        {
            queue.Peek().start();
        }
    }
}
