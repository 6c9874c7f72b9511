/*
 * Fills in the enemy side of the current level before battle. For each CellProperties in that
 * level's TeamB list, it finds the cell's prefab in MetaData's character lists and copies that
 * character's HP and Type onto the cell. Both lookups search Orcs, Knights and Skeletons in that
 * order and stop at the first list that holds the prefab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LevelCreator : MonoBehaviour {

    [Serializable]
    public class Level
    {
        public int MaxAllowedUnits;
        public List<CellProperties> TeamB = new List<CellProperties>();
    }

    public Level[] GameLevels;

    private int tempHP;
    private CharacterTypes temptype;

    void Start ()
    {
        // CurrentLevel counts from one, so level 1 reads GameLevels[0].
        CacheProperties(GameLevels[GameManager.Instance.CurrentLevel-1]);

    }

    void CacheProperties(Level CurrentLevel)
    {
        for(var i = 0; i < CurrentLevel.TeamB.Count; i++)
        {
            CurrentLevel.TeamB[i].HP = FindCharacterDetails(CurrentLevel, i);
            CurrentLevel.TeamB[i].Type = FindCharacterType(CurrentLevel, i);
        }
    }

    int FindCharacterDetails(Level CurrentLevel, int Index)
    {
        // This HP is used when the prefab is found in none of the searched lists.
        tempHP = 100;

        if (MetaData.Instance.Orcs.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab) != null)
        {
            tempHP = MetaData.Instance.Orcs.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab).HP;
        }
        else if (MetaData.Instance.Knights.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab) != null)
        {
            tempHP = MetaData.Instance.Knights.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab).HP;
        }
        else if (MetaData.Instance.Skeletons.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab) != null)
        {
            tempHP = MetaData.Instance.Skeletons.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab).HP;
        }

        return tempHP;
    }

    CharacterTypes FindCharacterType(Level CurrentLevel, int Index)
    {
        
        // The search order and the prefab-reference match are the same as in FindCharacterDetails,
        // so HP and Type always come from the same list entry.
        if (MetaData.Instance.Orcs.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab) != null)
        {
            temptype = MetaData.Instance.Orcs.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab).Type;
        }
        else if (MetaData.Instance.Knights.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab) != null)
        {
            temptype = MetaData.Instance.Knights.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab).Type;
        }
        else if (MetaData.Instance.Skeletons.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab) != null)
        {
            temptype = MetaData.Instance.Skeletons.Find(j => j.Prefab == CurrentLevel.TeamB[Index].ObjPrefab).Type;
        }


        return temptype;
    }
}
