/*
 * Represents one grid square. It stores its row and column in Cell_Grid and can spawn a unit on
 * itself, giving the unit the cell's position and rotation and copying the cell's coordinates plus
 * the given HP and Type into the unit's AIBehaviour.
 */
using UnityEngine;

public class GridCell : MonoBehaviour {

    public CellProperties Cell_Grid;
    AIBehaviour TempAI;
    public void CacheMatrix(int x, int y)
    {
        Cell_Grid.RowIndex = x;
        Cell_Grid.ColumnIndex = y;
    }

    public void SpawnObject(int ID, GameObject Obj, Transform Parent, CellProperties ObjectProperties)
    {
        GameObject Spawn = Instantiate(Obj, transform.position, Quaternion.identity);
        TempAI = Spawn.GetComponent<AIBehaviour>();

        Spawn.transform.SetParent(Parent);
        Spawn.transform.rotation = transform.rotation;
        TempAI.Row = this.Cell_Grid.RowIndex;
        TempAI.Column = this.Cell_Grid.ColumnIndex;
        TempAI.HP = ObjectProperties.HP;
        TempAI.CharType = ObjectProperties.Type;

        // Team is chosen by the exact name of the parent object; any other parent name leaves Team
        // unchanged.
        if(Parent.name == "TeamA: Objects")
        {
            TempAI.Team = Teams.TEAM_A;
        }
        else if (Parent.name == "TeamB: Objects")
        {
            TempAI.Team = Teams.TEAM_B;
        }

    }

}
