/*
 * Holds account, tutorial, music, shadow, sync and two backup flags plus a last-backup time.
 * dataStream hands each field by reference, with its string key, to BaseData's dataBool and
 * dataDateTime helpers.
 */
using UnityEngine;

public class GameData : BaseData {
    public bool withAccount;
    public bool withTutorial;
    public bool backup1 = false;
    public bool backup2 = false;
    public bool withShadows = false;
    public bool withMusic = true;
    public bool autoSync = true;
    /// <summary>
    /// Until dataStream assigns it, this holds the time the object was created.
    /// </summary>
    public System.DateTime lastBackup = System.DateTime.Now;

    protected override void dataStream() {
        dataBool(ref withAccount, "withAccount");
        dataBool(ref withTutorial, "withTutorial");
        dataBool(ref withMusic, "withMusic", false);
        dataBool(ref autoSync, "autoSync", false);
        dataBool(ref backup1, "backup1", false);
        dataBool(ref backup2, "backup2", false);
        dataBool(ref withShadows, "withShadows", false);
        dataDateTime(ref lastBackup, "lastBackup", false);
    }
}
