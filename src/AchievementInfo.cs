/// <summary>
/// One row of AchievementHandler's table: display name, description, the ID used in prefs and
/// Game Center, the Google Play ID, the requirement and its direction. achieved starts false each
/// session; the lasting record is the "achievement_"+ID pref.
/// </summary>
[System.Serializable]
public class AchievementInfo {
    public string name;
    public string desc;
    public string ID;
    public string androidID;
    public float requirement;
    /// <summary>
    /// True: a value of at least requirement qualifies. False: a value of at most requirement.
    /// </summary>
    public bool higherThanRequirement;
    public bool achieved;

    public AchievementInfo(string name, string desc, string ID, string androidID, float requirement, bool higherThanRequirement) {
        this.name = name;
        this.desc = desc;
        this.ID = ID;
        this.androidID = androidID;
        this.requirement = requirement;
        this.higherThanRequirement = higherThanRequirement;
        achieved = false;
    }
}
