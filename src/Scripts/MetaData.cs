/*
 * Persistent singleton that holds game data read from XML text assets: the rank table, plus one
 * character list per faction whose entries come with icons and a prefab loaded from Resources.
 * Awake keeps the first instance alive across scene loads and destroys any later ones. Start fills
 * all the lists, so they stay empty until it has run. AddXp adds XP in SaveData and walks the rank
 * table to promote the player, then saves progress. When the app is paused into the background or
 * quits, a one-off local reminder notification is scheduled.
 */
using System.Collections.Generic;
using System.Xml;
using VoxelBusters.NativePlugins;
using UnityEngine;
using System.Collections;
using System;
using System.IO;
using UnityEngine.SceneManagement;

[System.Serializable]
public class PlayerRanks
{
    public int RankIndex;
    public string RankName;
    public int RequiredXP;
    public Sprite RankIcon;
    public Rank GameRank;

    public PlayerRanks(int index, string name, int xp, Sprite icon, Rank rank)
    {
        RankIndex = index;
        RankName = name;
        RequiredXP = xp;
        RankIcon = icon;
        GameRank = rank;
    }
}

public class MetaData : MonoBehaviour {

    public static MetaData Instance { get; private set; }

    [Header("Player Meta", order = 1)]
    public TextAsset RankData;
    public Rank CurrentRank;
    public List<PlayerRanks> Ranks = new List<PlayerRanks>();

    [Header("Character Meta", order = 2)]
    [Header("Orcs", order = 3)]
    public TextAsset OrcsData;
    public List<CharactersMeta> Orcs = new List<CharactersMeta>();

    [Header("Knights Meta", order = 2)]
    [Header("Knights", order = 3)]
    public TextAsset KnightsData;
    public List<CharactersMeta> Knights = new List<CharactersMeta>();

    [Header("Skeletons", order = 3)]
    [Header("Skeletons Meta", order = 2)]
    public TextAsset SkeletonsData;
    public List<CharactersMeta> Skeletons = new List<CharactersMeta>();


    [Header("Goblins", order = 3)]
    [Header("Goblins Meta", order = 2)]
    public TextAsset GoblinsData;
    public List<CharactersMeta> Goblins = new List<CharactersMeta>();


    public CellProperties TempCharacter;

    NotificationType m_notificationType;

    /// <summary>
    /// Delay in seconds before the reminder fires; 21600 seconds is six hours.
    /// </summary>
    private const int mFireAfterSec = 21600;

    /// <summary>
    /// Builds a notification set to fire _fireAfterSec seconds after the local time of the call. It
    /// carries iOS and Android extras and a "data" user-info entry.
    /// </summary>
    CrossPlatformNotification CreateNotification(long _fireAfterSec, eNotificationRepeatInterval _repeatInterval)
    {

        IDictionary _userInfo = new Dictionary<string, string>();
        _userInfo["data"] = "reminder_orcs";

        CrossPlatformNotification.iOSSpecificProperties _iOSProperties = new CrossPlatformNotification.iOSSpecificProperties()
        {
            HasAction = true,
            AlertAction = "Battle Now !"
        };

        CrossPlatformNotification.AndroidSpecificProperties _androidProperties = new CrossPlatformNotification.AndroidSpecificProperties()
        {
            ContentTitle = "Ultimate Epic Battle",
            TickerText = "Hey Warlord ! Your army needs you !",
            LargeIcon = "icon.png"
        };


        // Create notification
        return new CrossPlatformNotification()
        {
            AlertBody = "Hey Warlord ! Your army needs you !",
            FireDate = DateTime.Now.AddSeconds(_fireAfterSec),
            RepeatInterval = _repeatInterval,
            UserInfo = _userInfo,
            SoundName = "Sound.wav",
            iOSProperties = _iOSProperties,
            AndroidProperties = _androidProperties
        };

    }

    private void OnApplicationPause(bool pauseState)
    {
        //ONLY SCHEDULE LOCAL NOTIFICATION WHEN APP GOES IN BACKGROUND
        if (pauseState == true)
        {
            CrossPlatformNotification schedNotif = CreateNotification(mFireAfterSec, eNotificationRepeatInterval.NONE);
            NPBinding.NotificationService.ScheduleLocalNotification(schedNotif);
        }
    }

    /// <summary>
    /// Quitting schedules the same six-hour reminder as pausing does.
    /// </summary>
    private void OnApplicationQuit()
    {
        CrossPlatformNotification schedNotif = CreateNotification(mFireAfterSec, eNotificationRepeatInterval.NONE);
        NPBinding.NotificationService.ScheduleLocalNotification(schedNotif);
    }

    private void Awake()
    {
        // DestroyImmediate removes a duplicate at once, so only the first instance remains as
        // Instance.
        if (Instance != null)
            DestroyImmediate(this.gameObject);
        else
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
        }
    }

    private void Start()    
    {
        CacheRankData();
        CacheCharacterData(OrcsData, "Orcs", Orcs);
        CacheCharacterData(KnightsData, "Knights", Knights);
        CacheCharacterData(SkeletonsData, "Skeletons", Skeletons);
        CacheCharacterData(GoblinsData, "Goblins", Goblins);
    }

    /// <summary>
    /// Reads each child of the document's last top-level node as one character, which must have
    /// name, index, price, hp, xp and rank elements. A missing element, a non-numeric number or an
    /// unknown rank name throws. Assets are loaded from Resources under Database/Identifier/index,
    /// so Orcs entry 3 uses Icon/A, Icon/B and Prefab/3 there; Resources.Load returns null for a
    /// missing asset.
    /// </summary>
    void CacheCharacterData(TextAsset File, string Identifier, List<CharactersMeta> Characters)
    {
        XmlDocument _xml = new XmlDocument();
        _xml.LoadXml(File.text);

        XmlNode _Characters = _xml.LastChild;

        for (int i = 0; i < _Characters.ChildNodes.Count; i++)
        {
            XmlNode character = _Characters.ChildNodes[i];
            string _name = character["name"].InnerText;
            string _index = character["index"].InnerText;
            string _price = character["price"].InnerText;
            string _hp = character["hp"].InnerText;
            string _xp = character["xp"].InnerText;
            string _rank = character["rank"].InnerText;
            Rank _requiredRank = (Rank)System.Enum.Parse(typeof(Rank), _rank);
            // The character type is parsed from the text asset's own name, not from Identifier, so
            // the asset must be named after a CharacterTypes value.
            CharacterTypes _type = (CharacterTypes)System.Enum.Parse(typeof(CharacterTypes), File.name);

            Characters.Add(new CharactersMeta
                (_name, int.Parse(_index), int.Parse(_price), int.Parse(_hp), int.Parse(_xp),
                 Resources.Load<Sprite>("Database/" + Identifier + "/" + _index + "/Icon/A"),
                 Resources.Load<Sprite>("Database/" + Identifier + "/" + _index + "/Icon/B"),
                 Resources.Load<GameObject>("Database/" + Identifier + "/" + _index + "/Prefab/" + _index),
                 _requiredRank,
                 _type
                 ));
        }
    }

    /// <summary>
    /// Reads the rank file in the same way, expecting index, name, requiredxp and id elements for
    /// each rank. Each rank's icon is loaded from Database/RankSystem/Icons/index.
    /// </summary>
    void CacheRankData()
    {
        XmlDocument _xml = new XmlDocument();
        _xml.LoadXml(RankData.text);

        XmlNode _Ranks = _xml.LastChild;

        for (int i = 0; i < _Ranks.ChildNodes.Count; i++)
        {
            XmlNode rank = _Ranks.ChildNodes[i];
            string _index = rank["index"].InnerText;
            string _rankName = rank["name"].InnerText;
            string _requiredXP = rank["requiredxp"].InnerText;
            string _id = rank["id"].InnerText;
            Rank _rank = (Rank)System.Enum.Parse(typeof(Rank), _id);

            Ranks.Add(new PlayerRanks(int.Parse(_index), _rankName, int.Parse(_requiredXP), Resources.Load<Sprite>("Database/RankSystem/Icons/" + _index), _rank));
        }
    }

    public void CachePlayerRank()
    {
        CurrentRank = SaveData.Instance.CurrentRank;
    }

    /// <summary>
    /// XP is added before the rank check, so CalculateRank sees the new total.
    /// </summary>
    public void AddXp(int Amount)
    {
        SaveData.Instance.XP += Amount;
        CalculateRank();
    }

    void CalculateRank()
    {
        //Check if is already max rank or no
        //Get current Rank Index

        for (var i = 0; i < Ranks.Count; i++)
        {
            // When the entry for the current rank is found, XP beyond the next rank's RequiredXP
            // is carried over after promotion. For example, with 150 XP and a next threshold of
            // 100, the rank rises and 50 XP remain. Because CachePlayerRank refreshes CurrentRank
            // inside the loop, the next entry then matches too, so leftover XP can promote the
            // player again in the same call.
            if (CurrentRank == Ranks[i].GameRank)
            {
                print("XP : " + SaveData.Instance.XP);
                print("Rank " + Ranks[i].GameRank);
                print("Current Rank  : " + CurrentRank);
                print("Required XP  : " + Ranks[i].RequiredXP);

                // A current rank whose name is "Ten" gets no promotion check.
                if (SaveData.Instance.CurrentRank.ToString() != "Ten")
                {
                    if (SaveData.Instance.XP > Ranks[i + 1].RequiredXP)
                    {
                        SaveData.Instance.XP -= Ranks[i + 1].RequiredXP;
                        SaveData.Instance.CurrentRank = Ranks[i + 1].GameRank;
                    }
                    else if (SaveData.Instance.XP == Ranks[i + 1].RequiredXP)
                    {
                        SaveData.Instance.XP = 0;
                        SaveData.Instance.CurrentRank = Ranks[i + 1].GameRank;
                    }
                }


                // Progress is saved each time the current rank's entry is matched, whether or not
                // a promotion happened.
                GSF_SaveLoad.SaveProgress();
                CachePlayerRank();
            }
        }
    }

    int GetXP;
    /// <summary>
    /// Returns the RequiredXP of the rank after the current one; GetXP is not updated when the
    /// current rank is the last entry.
    /// </summary>
    public int GetRequiredXP()
    {
        for (int i = 0; i < Ranks.Count; i++)
        {
            if (CurrentRank == Ranks[i].GameRank)
            {
                if (i != Ranks.Count - 1)
                {
                    GetXP = Ranks[i + 1].RequiredXP;
                }
            }
        }

        return GetXP;

    }

    string RankName;
    /// <summary>
    /// Scans all ranks, and the last entry matching CurrentRank supplies the name.
    /// </summary>
    public string GetCurrentRankName()
    {
        for (int i = 0; i < Ranks.Count; i++)
        {
            if (Ranks[i].GameRank == CurrentRank)
            {
                RankName = Ranks[i].RankName;
            }
        }

        return RankName;
    }

    Sprite Badge;
    /// <summary>
    /// Scans all ranks, and the last entry with the given rank supplies the icon.
    /// </summary>
    public Sprite GetRankBadge(Rank GetRank)
    {

        for (int i = 0; i < Ranks.Count; i++)
        {
            if (Ranks[i].GameRank == GetRank)
            {
                Badge = Ranks[i].RankIcon;
            }
        }

        return Badge;
    }

}

/// <summary>
/// Record of one unit's placement: the grid cell it occupies, plus the stats that are copied onto
/// its AIBehaviour when it spawns or read for rewards.
/// </summary>
[System.Serializable]
public class CellProperties
{
    public int RowIndex;
    public int ColumnIndex;
    public int Price;
    public int HP;
    public int RewardXP;
    public Sprite Icon;
    public GameObject ObjPrefab;
    public CharacterTypes Type;
}

/// <summary>
/// One character definition from a faction XML file, together with its icons and prefab loaded from
/// Resources.
/// </summary>
[System.Serializable]
public class CharactersMeta
{
    public string Name;
    public int Index;
    public int Price;
    public int HP;
    public int RewardXP;
    public Sprite IconA;
    public Sprite IconB;
    public GameObject Prefab;
    public Rank RequiredRank;
    public CharacterTypes Type;

    public CharactersMeta(string name, int index, int price, int hp, int rewardxp, Sprite iconA, Sprite iconB, GameObject prefab, Rank requiredRank, CharacterTypes type)
    {
        Index = index;
        Name = name;
        Price = price;
        HP = hp;
        RewardXP = rewardxp;
        IconA = iconA;
        IconB = iconB;
        Prefab = prefab;
        RequiredRank = requiredRank;
        Type = type;
    }
}
