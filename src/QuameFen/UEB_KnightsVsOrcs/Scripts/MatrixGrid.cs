/*
 * Builds the two battle grids, places each team's units on them and runs the end-of-battle flow.
 * Start creates a Rows by Columns grid of cells under both TeamA_T and TeamB_T. When GameManager's
 * SessionStatus is 1, it copies both teams' CellProperties and spawns each unit on the cell whose
 * row and column match. From then on the TeamA and TeamB lists serve as the live rosters.
 * RemoveFromGrid drops a unit, refreshes the counters and sliders, and schedules CheckBattle,
 * which after a delay shows defeat when Team A is empty, or victory and rewards when Team B is
 * empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class MatrixGrid : MonoBehaviour {

    [Header("3D Grid")]
    public int Rows;
    public int Columns;
    public int CellOffset = 5;
    public GameObject Cell;

    [Header("Grid Transforms")]
    public Transform TeamA_T;
    public Transform TeamA_Parent;
    public Transform TeamB_T;
    public Transform TeamB_Parent;

    public List<CellProperties> TeamA; 
    public List<CellProperties> TeamB;

    public List<GridCell> TeamACells = new List<GridCell>();
    public List<GridCell> TeamBCells = new List<GridCell>();


    [Header("UI Elements")]
    public Text TeamAQuantity;
    public Text TeamBQuantity;
    public Slider TeamAQtySlider;
    public Slider TeamBQtySlider;
    public Text PlayerName;
    public Text BonusCoins;
    public Text BonusXP;
    public Text StatusMessage;
    public GameObject StatusPanel;
    public GameObject ActionCamera;
    /// <summary>
    /// Latch that lets the action camera be set up at most once per scene.
    /// </summary>
    bool TriggerdActionCam = false;

    string playerName;
    bool LastState;

    /// <summary>
    /// Accumulated by CalculateBonusReward from the units that survive on Team A.
    /// </summary>
    int CoinsReward;
    int XPReward;

    void Start ()
    {
        GenerateGrid(TeamA_T, true);
        GenerateGrid(TeamB_T, false);
        PlayerName.text = SaveData.Instance.PlayerName;

        if(GameManager.Instance.SessionStatus == 1)
        {
            TeamA = new List<CellProperties>(GameManager.Instance.TeamA);
            TeamB = new List<CellProperties>(GameManager.Instance.TeamB);

            for (int i = 0; i < TeamA.Count; i++)
            {
                PopulateGrid(TeamACells, TeamA[i], TeamA_Parent, i);
            }

            for (int i = 0; i < TeamB.Count; i++)
            {
                PopulateGrid(TeamBCells, TeamB[i], TeamB_Parent, i);
            }
        }

        UpdateUIElements();

        // Slider maxima are fixed at the starting team sizes, so later values show how many of the
        // starting units remain.
        TeamAQtySlider.maxValue = TeamA.Count;
        TeamBQtySlider.maxValue = TeamB.Count;
        TeamAQtySlider.value = TeamA.Count;
        TeamBQtySlider.value = TeamB.Count;

        for (var Index = 0; Index < TeamA_T.childCount; Index++ )
        {
            TeamA_T.GetChild(Index).position = new Vector3(0,-0.36f,0);
        }

        for (var Index = 0; Index < TeamB_T.childCount; Index++)
        {
            TeamB_T.GetChild(Index).position = new Vector3(0, -0.36f, 0);
        }

        playerName = SaveData.Instance.PlayerName;
    }

    /// <summary>
    /// Only the first call has any effect; it places the camera at the target and tells it to
    /// follow that target.
    /// </summary>
    public void ActivateActionCam(Transform Target)
    {
        if (!TriggerdActionCam)
        {
            TriggerdActionCam = true;
            ActionCamera.SetActive(true);
            ActionCamera.transform.position = Target.position;
            ActionCamera.GetComponentInChildren<ActionCamera>().SetTarget(Target);
        }
    }

    /// <summary>
    /// Cells are spaced CellOffset apart in local space, with the row index along x and the column
    /// index along z. With CellOffset 5, Rows 2 and Columns 3, cells land at x 0 or 5 and z 0, 5 or
    /// 10. Cells are added to the team's list row by row, so cell (r, c) sits at index r * Columns
    /// + c.
    /// </summary>
    void GenerateGrid(Transform ParentObj, bool isPlayer)
    {
        int RowIndex = 0;

        for (int x = 0; x < Rows * CellOffset; x += CellOffset)
        {
            int y = 0;
            int col_index = 0;
            for (; y < Columns * CellOffset; y += CellOffset)
            {
                GameObject cell = Instantiate(Cell, Vector3.zero, ParentObj.rotation);
                cell.transform.SetParent(ParentObj);
                cell.transform.localPosition = new Vector3(x, 0, y);
                cell.transform.localScale = new Vector3(1, 0.03f, 1);
                // Stores the grid coordinates that PopulateGrid later matches a unit's saved row
                // and column against.
                cell.GetComponent<GridCell>().CacheMatrix(RowIndex, col_index);

                if(isPlayer)
                {
                    TeamACells.Add(cell.GetComponent<GridCell>());
                }
                else
                {
                    TeamBCells.Add(cell.GetComponent<GridCell>());
                }

                col_index += 1;
            }

            RowIndex += 1;
        }

    }

    /// <summary>
    /// Finds the cell whose cached row and column equal the unit's saved ones and spawns the unit's
    /// prefab on that cell.
    /// </summary>
    void PopulateGrid(List<GridCell> Cells, CellProperties Object, Transform Parent, int Index)
    {
        Cells.Find(i => i.Cell_Grid.ColumnIndex == Object.ColumnIndex && i.Cell_Grid.RowIndex == Object.RowIndex).SpawnObject
            (
            Index,
            Object.ObjPrefab,
            Parent,
            Object
            );
    }

    /// <summary>
    /// Removes the first roster entry at that row and column; if none matches, the list is left
    /// unchanged. The UI updates at once, while the win or loss check runs later in a coroutine.
    /// </summary>
    public void RemoveFromGrid(int row, int column, Teams team)
    {

        switch (team)
        {
            case Teams.TEAM_A:
                TeamA.Remove(TeamA.Find(i => i.RowIndex == row && i.ColumnIndex == column));
                break;
            case Teams.TEAM_B:
                TeamB.Remove(TeamB.Find(i => i.RowIndex == row && i.ColumnIndex == column));
                break;
        }

        CheckBattleStatus(team);
        UpdateUIElements();

    }

    void UpdateUIElements()
    {
        TeamAQuantity.text = TeamA.Count.ToString();
        TeamBQuantity.text = TeamB.Count.ToString();
        TeamAQtySlider.value = TeamA.Count;
        TeamBQtySlider.value = TeamB.Count;
    }

    void CheckBattleStatus(Teams team)
    {
        StartCoroutine(CheckBattle(team));
    }

    /// <summary>
    /// Checks the given team's live roster for emptiness and reports the result through LastState.
    /// </summary>
    public bool IsLastCharacter(Teams team)
    {
        switch (team)
        {
            case Teams.TEAM_A:
                if (TeamA.Count == 0)
                {
                    LastState = true;
                }
                break;

            case Teams.TEAM_B:
                if (TeamB.Count == 0)
                {
                    LastState = true;
                }
                break;
        }

        return LastState;
    }

    IEnumerator CheckBattle(Teams team)
    {
        // The one-second wait comes before the roster is read, so the check also sees any removals
        // made during that second.
        yield return new WaitForSeconds(1);
        switch (team)
        {
            case Teams.TEAM_A:
                if(TeamA.Count == 0)
                {
                    StatusPanel.SetActive(true);

                    if (GameManager.Instance.Sandbox)
                    {
                        StatusMessage.text = "CPU WINS";
                        StartCoroutine(EndSandbox());
                    }
                    else
                    {
                        StatusMessage.text = "DEFEATED";
                        StartCoroutine(LooseSinglePlayer());
                    }

                }
                break;

            case Teams.TEAM_B:
                // The panel check means victory, and the reward with it, is handled only once even
                // when several removals schedule checks.
                if (TeamB.Count == 0 && !StatusPanel.activeSelf)
                {
                    StatusPanel.SetActive(true);

                    if (GameManager.Instance.Sandbox)
                    {
                        StatusMessage.text = playerName + " VICTORY";
                        StartCoroutine(EndSandbox());
                    }
                    else
                    {
                        CalculateBonusReward();
                        StatusMessage.text = playerName + " VICTORY";
                        StartCoroutine(EndSinglePlayer());
                    }


                }
                break;
        }


    }

    IEnumerator EndSandbox()
    {
        yield return new WaitForSeconds(3);
        // Loads build index 3 three seconds after a sandbox battle ends.
        SceneManager.LoadScene(3);
    }

    IEnumerator EndSinglePlayer()
    {
        yield return new WaitForSeconds(1.5f);
        // TaskComplete is called only when GameManager's Objectives value is nonzero.
        if (GameManager.Instance.Objectives != 0)
        {
            GameManager.Instance.TaskComplete();
        }
    }

    IEnumerator LooseSinglePlayer()
    {
        yield return new WaitForSeconds(1.5f);
        // Skips the loss call when GameStatus already reads "Loose", so repeated checks report the
        // loss only once.
        if (GameManager.Instance.GameStatus != "Loose")
        {
            GameManager.Instance.GameLoose(0);
        }
    }

    /// <summary>
    /// Rewards come from the units still alive on Team A. For example, two survivors with Price 50
    /// and 30 and RewardXP 10 and 5 give 80 coins and 15 XP. Coins go straight into SaveData, while
    /// XP goes through MetaData.AddXp, which may also raise the player's rank.
    /// </summary>
    void CalculateBonusReward()
    {

        for(var i =0;i < TeamA.Count; i++)
        {
            CoinsReward += TeamA[i].Price;
            XPReward += TeamA[i].RewardXP;
        }

        BonusCoins.text = CoinsReward.ToString();
        BonusXP.text = XPReward.ToString();

        SaveData.Instance.Coins += CoinsReward;
        MetaData.Instance.AddXp(XPReward);
    }

}
