/*
 * Runs the pre-battle placement screen. It builds two clickable grids of UIGridCell, one per team,
 * and fills a shared panel with one CharacterButton per unit of the selected army. It also holds
 * the unit lists, block counts and coin budget, which the cells change through AddToTeam and
 * RemoveFromTeam. Only one team is shown at a time: SwitchTeam sets CurrentTeam, and every later
 * call uses it to pick its grid, list and counter. Sandbox mode gives a huge budget and lets the
 * whole grid be filled, while level mode takes coins from SaveData and the cap from the current
 * level. Play hands both teams to GameManager and loads the battle scene.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;

public class BattlePlacement : MonoBehaviour
{
    [Header("Teams")]
    public Teams CurrentTeam;
    public Button TeamAButton;
    public Button TeamBButton;

    [Header("UI Grid")]
    public int Rows;
    public int Columns;
    public GameObject UICell;
    public Sprite GridASprite;
    public Sprite GridBSprite;
    /// <summary>
    /// Highlight for the selected character button. SelectCharacter moves it under that button, so
    /// it has to be detached before the panel's buttons are destroyed.
    /// </summary>
    public GameObject OutlineObject;

    [Header("Grid A")]
    public Transform GridA;
    /// <summary>
    /// Number of occupied cells in grid A; CheckGridValue compares it with TotalBlocks.
    /// </summary>
    public int GridA_Blocks;

    [Header("Grid B")]
    public Transform GridB;
    public int GridB_Blocks;

    [Header("Characters")]
    public GameObject CharacterButton;

    [Header("Orcs")]
    public Transform OrcsPanel;

    [Header("Interface")]
    public GameObject SandBoxMode;
    public GameObject LevelsMode;
    public Text GridBlocksAmount;
    public Text CoinsAmount;
    public Text CoinsAmountInfinite;
    public Button PlayButton;

    public AudioClip AddtoTeam;
    public AudioClip RemovefromTeam;

    private LevelCreator Levels;
    private AudioSource Audio;

    /// <summary>
    /// Units placed by each team; Play copies these into GameManager.
    /// </summary>
    public List<CellProperties> TeamA = new List<CellProperties>();
    public List<CellProperties> TeamB = new List<CellProperties>();

    public List<UIGridCell> GridA_Cells = new List<UIGridCell>();
    public List<UIGridCell> GridB_Cells = new List<UIGridCell>();

    /// <summary>
    /// Coins left to spend, and only team A placements take from it. These defaults hold until
    /// InitializeUI overwrites them.
    /// </summary>
    public int TempCoins = 100000;
    public int TotalBlocks = 100;

    /// <summary>
    /// Holds CheckGridValue's result; it keeps its last value if CurrentTeam matches neither case.
    /// </summary>
    bool state;

    /// <summary>
    /// Awake runs before Start, so the team A panel and labels are first built while TotalBlocks
    /// still holds its default. InitializeUI then sets the real cap and refreshes the labels.
    /// </summary>
    private void Awake()
    {
        SwitchTeam("TeamA");
        Audio = GetComponent<AudioSource>();
    }

    private void Start()
    {
        InitializeUI();
    }

    /// <summary>
    /// The LevelCreator is found first because level mode reads the current level's entry from it.
    /// </summary>
    public void InitializeUI()
    {
        Levels = FindObjectOfType<LevelCreator>();

        GenerateUIGrid(GridA, 1);
        GenerateUIGrid(GridB, 2);

        //Handle each Mode differently
        if (GameManager.Instance.Sandbox)
        {
            GameManager.Instance.CurrentLevel = 1;

            TempCoins = 999999999;
            // The cap is the whole grid, e.g. 5 x 6 gives 30.
            TotalBlocks = Rows * Columns;

            SandBoxMode.SetActive(true);
            LevelsMode.SetActive(false);
        }
        else
        {
            TempCoins = SaveData.Instance.Coins;
            // CurrentLevel counts from 1, so level 3 reads GameLevels[2].
            TotalBlocks = Levels.GameLevels[GameManager.Instance.CurrentLevel - 1].MaxAllowedUnits;

            SandBoxMode.SetActive(false);
            LevelsMode.SetActive(true);
        }

        // Labels team A's button with the saved player name.
        TeamAButton.GetComponentInChildren<Text>().text = SaveData.Instance.PlayerName;

        UpdateInterface();
    }

    #region Switch Teams
    /// <summary>
    /// Only "TeamA" and "TeamB" are handled; any other string still clears the character panel but
    /// changes nothing else. The active team's button is disabled so it can't be pressed again.
    /// </summary>
    public void SwitchTeam(string Team)
    {
        ClearCharacterPanel();

        switch (Team)
        {
            case "TeamA":
                {
                    TeamAButton.interactable = false;
                    TeamBButton.interactable = true;

                    GridA.gameObject.SetActive(true);
                    GridB.gameObject.SetActive(false);

                    CurrentTeam = Teams.TEAM_A;

                    // Both teams draw from the same selected army. An army value outside these
                    // four cases leaves the panel empty.
                    switch ((Army)GameManager.Instance.SelectedArmy)
                    {
                        case Army.ORCS:
                            GenerateCharacterPanel(OrcsPanel, "TeamA", MetaData.Instance.Orcs);
                            break;
                        case Army.KNIGHTS:
                            GenerateCharacterPanel(OrcsPanel, "TeamA", MetaData.Instance.Knights);
                            break;
                        case Army.SKELETONS:
                            GenerateCharacterPanel(OrcsPanel, "TeamA", MetaData.Instance.Skeletons);
                            break;
                        case Army.GOBLINS:
                            GenerateCharacterPanel(OrcsPanel, "TeamA", MetaData.Instance.Goblins);
                            break;
                    }

                    break;
                }

            case "TeamB":
                {
                    TeamAButton.interactable = true;
                    TeamBButton.interactable = false;

                    GridA.gameObject.SetActive(false);
                    GridB.gameObject.SetActive(true);

                    CurrentTeam = Teams.TEAM_B;

                    switch ((Army)GameManager.Instance.SelectedArmy)
                    {
                        case Army.ORCS:
                            GenerateCharacterPanel(OrcsPanel, "TeamB", MetaData.Instance.Orcs);
                            break;
                        case Army.KNIGHTS:
                            GenerateCharacterPanel(OrcsPanel, "TeamB", MetaData.Instance.Knights);
                            break;
                        case Army.SKELETONS:
                            GenerateCharacterPanel(OrcsPanel, "TeamB", MetaData.Instance.Skeletons);
                            break;
                        case Army.GOBLINS:
                            GenerateCharacterPanel(OrcsPanel, "TeamB", MetaData.Instance.Goblins);
                            break;
                    }

                    break;
                }
        }

        UpdateInterface();
    }
    #endregion

    #region Play
    public void Play()
    {
        GameManager.Instance.TeamA = TeamA;
        // In level mode the team B grid is not used; the enemy comes from the level's own TeamB
        // list.
        GameManager.Instance.TeamB = GameManager.Instance.Sandbox ? TeamB : Levels.GameLevels[GameManager.Instance.CurrentLevel - 1].TeamB;
        GameManager.Instance.SessionStatus = 1;
        GameManager.Instance.Objectives = 1;
        GameManager.Instance.GameStatus = "Playing";

        // Loads the scene at build index 4.
        SceneManager.LoadScene(4);
    }
    #endregion

    #region Check Values
    /// <summary>
    /// Returns true while the active team's grid still has room for another unit.
    /// </summary>
    public bool CheckGridValue()
    {
        switch (CurrentTeam)
        {
            case Teams.TEAM_A:
                {
                    state = CheckValue(GridA_Blocks);
                    break;
                }

            case Teams.TEAM_B:
                {
                    state = CheckValue(GridB_Blocks);
                    break;
                }
        }

        return state;
    }

    /// <summary>
    /// Sandbox needs at least one unit on each side before Play is enabled. Levels need only team
    /// A, because team B comes from the level data.
    /// </summary>
    public void CheckTroops()
    {
        if (GameManager.Instance.Sandbox)
        {
            if (TeamA.Count > 0 && TeamB.Count > 0)
                PlayButton.interactable = true;
            else
                PlayButton.interactable = false;
        }
        else
        {
            if (TeamA.Count > 0)
                PlayButton.interactable = true;
            else
                PlayButton.interactable = false;
        }
    }

    #endregion

    #region Grid Values

    /// <summary>
    /// Only equality is tested, because the counts rise one at a time from zero. With a cap of 10,
    /// a count of 9 gives true and a count of 10 gives false.
    /// </summary>
    private bool CheckValue(int amount)
    {
        //False == Max Blocks were Reached
        //True == Max Blocks haven't been reached

        if (amount == TotalBlocks)
            return false;

        return true;
    }

    #endregion

    #region Coins 

    /// <summary>
    /// A price equal to the remaining coins is allowed: with 100 coins, a unit priced 100 can be
    /// bought, leaving 0.
    /// </summary>
    public bool CheckCoinAmount(int amount)
    {
        if (TempCoins >= amount)
            return true;
        else
            return false;
    }

    #endregion

    #region Cache Team Info
    /// <summary>
    /// A grid cell calls this after its block and coin checks pass. Team B placements raise the
    /// block count but cost nothing.
    /// </summary>
    public void AddToTeam(CellProperties Item)
    {
        Audio.PlayOneShot(AddtoTeam);

        switch (CurrentTeam)
        {
            case Teams.TEAM_A:
                TeamA.Add(Item);
                GridA_Blocks++;
                TempCoins -= Item.Price;
                break;
            case Teams.TEAM_B:
                TeamB.Add(Item);
                GridB_Blocks++;
                break;
        }

        UpdateInterface();
    }

    public void RemoveFromTeam(CellProperties Item)
    {
        Audio.PlayOneShot(RemovefromTeam);

        switch (CurrentTeam)
        {
            case Teams.TEAM_A:
                // The entry is found by its row and column, not by the reference passed in. Only
                // team A placements get their price refunded.
                TeamA.Remove(TeamA.Find(i => i.ColumnIndex == Item.ColumnIndex && i.RowIndex == Item.RowIndex));
                GridA_Blocks--;
                TempCoins += Item.Price;
                break;
            case Teams.TEAM_B:
                TeamB.Remove(TeamB.Find(i => i.ColumnIndex == Item.ColumnIndex && i.RowIndex == Item.RowIndex));
                GridB_Blocks--;
                break;
        }

        UpdateInterface();
    }
    #endregion

    #region CLear Team 
    /// <summary>
    /// Resets every cell of the active grid. Each UIGridCell.ClearCell adds its own price back into
    /// TempCoins, so this method leaves the coins alone.
    /// </summary>
    public void ClearGrid()
    {
        switch (CurrentTeam)
        {
            case Teams.TEAM_A:
                {
                    for (int a = 0; a < GridA_Cells.Count; ++a)
                    {
                        GridA_Cells[a].ClearCell();

                        GridA_Blocks = 0;
                        TeamA.Clear();
                        TeamA.TrimExcess();
                    }
                    break;
                }
            case Teams.TEAM_B:
                {
                    for (int a = 0; a < GridB_Cells.Count; ++a)
                    {
                        GridB_Cells[a].ClearCell();

                        GridB_Blocks = 0;
                        TeamB.Clear();
                        TeamB.TrimExcess();
                    }
                    break;
                }
        }

        UpdateInterface();
    }
    #endregion

    #region User Interface
    /// <summary>
    /// Runs after every change to refresh the Play button, the "placed / cap" label (e.g. "3 / 10")
    /// and the coin display.
    /// </summary>
    private void UpdateInterface()
    {
        CheckTroops();

        //Blocks
        switch (CurrentTeam)
        {
            case Teams.TEAM_A:
                GridBlocksAmount.text = ("" + GridA_Blocks + " / " + TotalBlocks);
                break;
            case Teams.TEAM_B:
                GridBlocksAmount.text = ("" + GridB_Blocks + " / " + TotalBlocks);
                break;
        }

        //Coins
        if (GameManager.Instance.Sandbox)
        {
            CoinsAmount.gameObject.SetActive(false);
            CoinsAmountInfinite.gameObject.SetActive(true);
        }
        else
        {
            CoinsAmount.gameObject.SetActive(true);
            CoinsAmountInfinite.gameObject.SetActive(false);

            CoinsAmount.text = TempCoins.ToString();
        }
    }
    #endregion

    #region Generate UI
    /// <summary>
    /// Cells are created row by row, so each list is in row-major order. GridIndex 1 fills grid A
    /// and 2 fills grid B.
    /// </summary>
    private void GenerateUIGrid(Transform Parent, int GridIndex)
    {
        Parent.GetComponent<GridLayoutGroup>().constraintCount = Columns;

        for (int y = 0; y < Rows; ++y)
        {
            for (int x = 0; x < Columns; ++x)
            {
                GameObject GridCell = Instantiate(UICell, Parent.position, Quaternion.identity);
                GridCell.transform.SetParent(Parent);
                // SetParent keeps the world transform, so the local scale is set back to 1 to keep
                // each cell at its prefab size.
                GridCell.transform.localScale = new Vector3(1f, 1f, 1f);
                // Passes the row first, then the column.
                GridCell.GetComponent<UIGridCell>().CacheMatrix(y, x);

                switch (GridIndex)
                {
                    case 1:
                        {
                            GridCell.GetComponent<Image>().sprite = GridASprite;
                            GridA_Cells.Add(GridCell.GetComponent<UIGridCell>());
                            break;
                        }

                    case 2:
                        {
                            GridCell.GetComponent<Image>().sprite = GridBSprite;
                            GridB_Cells.Add(GridCell.GetComponent<UIGridCell>());
                            break;
                        }
                }
            }
        }
    }

    /// <summary>
    /// Creates one button per army entry, in list order.
    /// </summary>
    private void GenerateCharacterPanel(Transform Parent, string TeamIdentifier, List<CharactersMeta> Characters)
    {
        for (int i = 0; i < Characters.Count; ++i)
        {
            GameObject Character = Instantiate(CharacterButton, Parent.position, Quaternion.identity);
            Character.transform.SetParent(Parent);
            Character.transform.localScale = new Vector3(1f, 1f, 1f);
            AssignCharacterProperties(Characters[i], Character.GetComponent<CharacterButton>(), TeamIdentifier);
        }
    }

    /// <summary>
    /// Copies each field into the button's own CharactersMeta, then lets the button fill its labels
    /// and lock state for the given team.
    /// </summary>
    private void AssignCharacterProperties(CharactersMeta Character, CharacterButton Button, string TeamIdentifier)
    {
        Button.CharacterProperties.Index = Character.Index;
        Button.CharacterProperties.Name = Character.Name;
        Button.CharacterProperties.Price = Character.Price;
        Button.CharacterProperties.HP = Character.HP;
        Button.CharacterProperties.RewardXP = Character.RewardXP;
        Button.CharacterProperties.IconA = Character.IconA;
        Button.CharacterProperties.IconB = Character.IconB;
        Button.CharacterProperties.Prefab = Character.Prefab;
        Button.CharacterProperties.RequiredRank = Character.RequiredRank;
        Button.CharacterProperties.Type = Character.Type;

        Button.SetButtonProperties(TeamIdentifier);
    }
    #endregion

    #region Clear Character Panel
    /// <summary>
    /// With TempCharacter's prefab cleared, grid clicks do nothing until a character is picked
    /// again.
    /// </summary>
    private void ClearCharacterPanel()
    {
        //Clear the outline object
        MetaData.Instance.TempCharacter.ObjPrefab = null;
        // Detached first because the outline may be a child of a button that is about to be
        // destroyed.
        OutlineObject.transform.SetParent(null);
        OutlineObject.SetActive(false);

        //Destroy Characters
        foreach (Transform Character in OrcsPanel)
        {
            // Destroy takes effect at the end of the frame, so the loop still visits every child.
            Destroy(Character.gameObject);
        }
    }

    #endregion
}
