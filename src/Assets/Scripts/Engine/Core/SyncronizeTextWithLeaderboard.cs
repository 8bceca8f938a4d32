/*
 * Fills one leaderboard row, with three formatters for position, name and points, from the
 * waiter's results. updating hides every status object while a query is pending. waiterCompleted
 * then shows the error or disconnected objects and either blanks the row or writes the entry at
 * index position.
 */
using UnityEngine;
using static PlayGames;

public class SyncronizeTextWithLeaderboard: MonoBehaviour {
    //0 position, 1 name, 2 points.
    public FontFormatterBase[] formatters;
    public UpdaterWaiterLeaderboard waiter;
    public int position;
    public GameObject[] enableInError;
    public GameObject[] enableWhenDisconnected;
    public GameObject[] disableInError;
    public GameObject[] disableWhenDisconnected;
    public Color baseColor;
    public Color highlightedColor;
    public bool eraseOld=true;
    protected PlayGamesData playGamesData;
    public string playGamesDataString="playGames";

    public void updating() {
        foreach(GameObject g in enableInError) {
            g.SetActive(false);
        }
        foreach(GameObject g in disableInError) {
            g.SetActive(false);
        }
        foreach(GameObject g in enableWhenDisconnected) {
            g.SetActive(false);
        }
        foreach(GameObject g in disableWhenDisconnected) {
            g.SetActive(false);
        }
        if(eraseOld)
            foreach(FontFormatterBase f in formatters)
                f.rawText=string.Empty;
    }

    public void waiterCompleted() {
        bool inError=waiter.error || waiter.playGames.leaderboard==null;
        foreach(GameObject g in enableInError) {
            g.SetActive(inError);
        }
        foreach(GameObject g in disableInError) {
            g.SetActive(!inError);
        }
        // Taken once from the data of SwapScene.GetScene(null) under playGamesDataString, then
        // cached.
        if(playGamesData == null)
            playGamesData=SwapScene
                .GetScene(null).data[playGamesDataString].data as PlayGamesData;

        foreach(GameObject g in enableWhenDisconnected) {
            g.SetActive(!playGamesData.connected);
        }
        foreach(GameObject g in disableWhenDisconnected) {
            g.SetActive(playGamesData.connected);
        }
        if(inError) {
            foreach(FontFormatterBase f in formatters)
                f.rawText=string.Empty;
            return;
        }
        
        int listSize=waiter.playGames.leaderboardSize;
        // Only the row whose position equals leaderboardSize can be highlighted for a player
        // ranked below it.
        bool highlight=position==listSize;
        
        LeaderboardEntry entry=waiter.playGames.leaderboard[position];

        //Entries aren't queried always
        if(!entry.loaded) {
            // Blanks the row instead of showing an entry that has not been queried yet.
            foreach(FontFormatterBase f in formatters)
                f.rawText = string.Empty;
            return;
        }
        bool equals= waiter.playGames.playerPosition==position;
        // With leaderboardSize 10, row 10 is highlighted when playerPosition is 25, while row 3 is
        // highlighted only when playerPosition is 3.
        bool playerInZone=equals || 
            (waiter.playGames.playerPosition > position && highlight);
        foreach(FontFormatterBase f in formatters)
            f.textColor=playerInZone?highlightedColor:baseColor;
        // formatters needs at least three entries, in the order position, name, points.
        formatters[0].rawText = entry.position;
        formatters[1].rawText = entry.name;
        formatters[2].rawText = entry.points;
    }
}
