/*
 * Runs a repeating coroutine that reconnects to the games service when the stored data says it
 * should be connected, refreshes the leaderboard, and on success broadcasts waiterCompleted to
 * child objects. It then waits refreshTime seconds, or until setupConnection is set, which marks
 * the data connected and calls change.
 */
using System;
using System.Collections; using System.Collections.Generic;
using UnityEngine; using UnityEngine.UI; using TMPro; using Facebook.Unity;

public class Leaderboard : MonoBehaviour
{
    public SwapScene scene;
    public float refreshTime = 60.0f;
    protected bool inUpdate;

    protected PlayGames.PlayGamesData playGamesData;
    protected bool setupConnection;
    protected PlayGames playGames;
    public String playGamesDataString = "playGames";

    protected void Start()
    {
        playGamesData = (PlayGames.PlayGamesData)scene.data[playGamesDataString].data;
        playGames = scene.playGames;

        entering();
    }

    public void entering()
    {
        if (inUpdate) return;
        inUpdate = true;
        // Started by name so that exiting can stop it by the same name; inUpdate keeps a second
        // copy from starting.
        StartCoroutine("update");
    }
    public void exiting()
    {
        StopCoroutine("update");
        inUpdate = false;
    }

    protected IEnumerator update()
    {
        for (; ; )
        {
            while (playGames.isChangingState()) yield return null;

            // When the service is disconnected and the data does not ask for a connection, success
            // stays false and nothing is refreshed.
            bool success = playGames.isConnected();
            if (!playGames.isConnected() && playGamesData.connected)
            {
                yield return StartCoroutine(playGames.connect((string err) => { success = err == null; }, true));
            }
            if (success)
            {
                yield return StartCoroutine(playGames.refreshLeaderboard((string err) => { success = err == null; }));
            }

            if (success) updateLeaderboard();

            float t = Time.time;
            while (Time.time - t < refreshTime && !setupConnection) yield return null;

            if (setupConnection)
            {
                setupConnection = false;
                if (!playGamesData.connected)
                {
                    playGamesData.connected = true;
                    playGamesData.change();
                }
            }
        }
    }

    protected void updateLeaderboard()
    {
        BroadcastMessage("waiterCompleted", SendMessageOptions.DontRequireReceiver);
    }
}
