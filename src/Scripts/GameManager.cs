/*
 * Keeps one session object across scene loads, holding the chosen level, mode and army, the two
 * teams and a count of open objectives. The first instance loads the save in Awake, and any later
 * instance destroys itself at once. TaskComplete counts objectives down and at zero marks the game
 * Complete and saves, while GameLoose marks it Loose without saving.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    public static GameManager Instance { get; private set; }

    [Header("Session")]
    public int CurrentLevel = 1;
    public bool Sandbox;
    public int SelectedArmy;
    public int SessionStatus;

    [Header("Teams")]
    public List<CellProperties> TeamA = new List<CellProperties>();
    public List<CellProperties> TeamB = new List<CellProperties>();

    [Header("Objectives")]
    public int Objectives;
    public string GameStatus;

    private void Awake()
    {
        if (Instance != null)
            DestroyImmediate(this.gameObject);
        else
        {
            Instance = this;
            DontDestroyOnLoad(this.gameObject);
            GSF_SaveLoad.LoadProgress();
        }
    }

    private void Start()
    {
        MetaData.Instance.CachePlayerRank();
    }

    #region Objectives
    public void TaskComplete()
    {
        Objectives--;

        if (Objectives == 0)
        {
            GameStatus = "Complete";
            GSF_SaveLoad.SaveProgress();
        }
    }

    public void GameLoose(int Objective)
    {
        GameStatus = "Loose";
    }
    #endregion
}
