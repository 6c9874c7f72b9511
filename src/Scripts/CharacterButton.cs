/*
 * A single entry in the placement screen's character panel. BattlePlacement fills
 * CharacterProperties and calls SetButtonProperties. A click calls SelectCharacter, which moves
 * the shared outline onto this button and copies the unit's data into
 * MetaData.Instance.TempCharacter, where grid cells read it when placing.
 */
using UnityEngine;
using UnityEngine.UI;

public class CharacterButton : MonoBehaviour
{
    public CharactersMeta CharacterProperties;
    public Text Name;
    public Text Price;
    public Text HP;
    public Image Icon;
    public GameObject LockedState;
    public Image RankIcon;

    private BattlePlacement BP;

    /// <summary>
    /// Finds the BattlePlacement that SelectCharacter uses, then applies a fixed layout: height
    /// scaled to 0.75 and set positions for the HP text and icon.
    /// </summary>
    private void Start()
    {
        BP = FindObjectOfType<BattlePlacement>();

        print("Hhhhh" + this.gameObject.name );
        RectTransform recttransform = gameObject.GetComponent<RectTransform>();

        recttransform.localScale = new Vector3(1f, 0.75f, 1f);

        HP.rectTransform.localPosition = new Vector3(20f, 3.576279f, 0f);
        Icon.rectTransform.localPosition = new Vector3(0f, 32f, 0f);
        print("Hehfjkdsb : " + recttransform);
    }

    #region Set Character Properties
    public void SetButtonProperties(string Team)
    {
        Name.text = CharacterProperties.Name;
        Price.text = CharacterProperties.Price.ToString();
        HP.text = CharacterProperties.HP.ToString();
        
        // The team picks which of the unit's two icons is shown.
        switch (Team)
        {
            case "TeamA":
                Icon.sprite = CharacterProperties.IconA;
                break;
            case "TeamB":
                Icon.sprite = CharacterProperties.IconB;
                break;
        }

        if (GameManager.Instance.Sandbox)
        {
            LockedState.SetActive(false);
            gameObject.GetComponent<Button>().interactable = true;
        }
        else if (!GameManager.Instance.Sandbox)
        {
            // A unit unlocks once the player's rank reaches RequiredRank. For example, a rank 2
            // unit unlocks at player rank 3 but stays locked at rank 1, where it shows its rank
            // badge.
            if (CharacterProperties.RequiredRank <= SaveData.Instance.CurrentRank)
            {
                //Unlock Troop
                LockedState.SetActive(false);
                gameObject.GetComponent<Button>().interactable = true;
            }
            else
            {
                //Lock Troop
                gameObject.GetComponent<Button>().interactable = false;
                RankIcon.sprite = MetaData.Instance.GetRankBadge(CharacterProperties.RequiredRank);
            }
        }
    }
    #endregion

    #region Character Selection
    public void SelectCharacter()
    {
        //Enable Outline Object and Parent it to the selected character
        BP.OutlineObject.transform.SetParent(this.gameObject.transform);
        // These offsets stretch the outline 6 units past the button's left and right edges and 8
        // past its top and bottom.
        BP.OutlineObject.GetComponent<RectTransform>().offsetMin = new Vector2(-6, -8);
        BP.OutlineObject.GetComponent<RectTransform>().offsetMax = new Vector2(6, 8);

        BP.OutlineObject.SetActive(true);

        AddtoSelection();
    }

    /// <summary>
    /// The stored icon is the team icon shown on this button. Setting ObjPrefab is what lets grid
    /// cells accept clicks.
    /// </summary>
    private void AddtoSelection()
    {
        MetaData.Instance.TempCharacter.Price = CharacterProperties.Price;
        MetaData.Instance.TempCharacter.Icon = Icon.sprite;
        MetaData.Instance.TempCharacter.HP = CharacterProperties.HP;
        MetaData.Instance.TempCharacter.RewardXP = CharacterProperties.RewardXP;
        MetaData.Instance.TempCharacter.ObjPrefab = CharacterProperties.Prefab;
        MetaData.Instance.TempCharacter.Type = CharacterProperties.Type;
    }
    #endregion
}
