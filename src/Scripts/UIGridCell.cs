/*
 * One clickable cell of a placement grid. When a character is selected, a click places it if the
 * grid has room and coins suffice, filling Cell_Grid and passing it to BattlePlacement.AddToTeam.
 * Clicking again with the same character removes it through RemoveFromTeam and resets the cell.
 * ClearCell resets the cell when the whole grid is cleared and refunds its price.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIGridCell : MonoBehaviour
{
    /// <summary>
    /// Unit data for this cell; this is what is handed to the team lists.
    /// </summary>
    public CellProperties Cell_Grid;
    public Image Icon;
    public Teams Team;

    public bool Occupied;

    private BattlePlacement BP;

    #region Start();
    private void Start()
    {
        BP = FindObjectOfType<BattlePlacement>();

        Occupied = false;
        print(this.gameObject.GetComponent<Image>().name);
    }
    #endregion

    #region Class Initializers

    /// <summary>
    /// The first argument is the row and the second the column.
    /// </summary>
    public void CacheMatrix(int x, int y)
    {
        Cell_Grid.RowIndex = x;
        Cell_Grid.ColumnIndex = y;
    }
    #endregion

    #region User Input
    /// <summary>
    /// Clicks are ignored until a character is selected. An occupied cell holding a different
    /// prefab also ignores the click.
    /// </summary>
    public void ToggleGridCell()
    {
        if (MetaData.Instance.TempCharacter.ObjPrefab != null)
        {
            if (!Occupied)
            {
                //Character has not been occupied

                //Check total blocks
                if (BP.CheckGridValue())
                {
                    // The price is written before the coin check so CheckCoinAmount can use it,
                    // and it is set back to 0 if the check fails.
                    Cell_Grid.Price = MetaData.Instance.TempCharacter.Price;

                    if (BP.CheckCoinAmount(Cell_Grid.Price))
                    {
                        Icon.sprite = MetaData.Instance.TempCharacter.Icon;
                        Icon.enabled = true;

                        //Caching properties
                        Cell_Grid.ObjPrefab = MetaData.Instance.TempCharacter.ObjPrefab;
                        Cell_Grid.HP = MetaData.Instance.TempCharacter.HP;
                        Cell_Grid.Type = MetaData.Instance.TempCharacter.Type;
                        Cell_Grid.Icon = MetaData.Instance.TempCharacter.Icon;
                        Cell_Grid.RewardXP = MetaData.Instance.TempCharacter.RewardXP;

                        Team = BP.CurrentTeam;
                        Occupied = true;

                        BP.AddToTeam(Cell_Grid);
                    }
                    else
                        Cell_Grid.Price = 0;
                }
            }
            else if (Occupied && MetaData.Instance.TempCharacter.ObjPrefab == Cell_Grid.ObjPrefab)
            {
                // RemoveFromTeam runs before the price is zeroed because it refunds Item.Price.
                BP.RemoveFromTeam(Cell_Grid);
                Icon.sprite = null;
                Icon.enabled = false;
                Cell_Grid.ObjPrefab = null;
                Cell_Grid.Icon = null;
                Cell_Grid.HP = 0;
                Cell_Grid.Price = 0;
                Cell_Grid.RewardXP = 0;

                Occupied = false;
            }
        }
    }
    #endregion

    #region Clear Cell
    /// <summary>
    /// Adds this cell's price back to TempCoins, then zeroes it, so clearing the cell again adds
    /// nothing more.
    /// </summary>
    public void ClearCell()
    {
        //Restore Coins
        BP.TempCoins += Cell_Grid.Price;

        Icon.sprite = null;
        Icon.enabled = false;
        Cell_Grid.ObjPrefab = null;
        Cell_Grid.Icon = null;
        Cell_Grid.HP = 0;
        Cell_Grid.Price = 0;
        Cell_Grid.RewardXP = 0;

        Occupied = false;
    }
    #endregion
}
