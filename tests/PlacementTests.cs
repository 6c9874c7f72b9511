/*
 * Drives the placement screen through its own handlers: sandbox and level setup, the army panel
 * per team, rank locks, placing and removing units by clicking cells, the coin and unit limits,
 * clearing the grid and the level data for team B. Each test opens the screen through
 * Game.Placement with a fresh save of 1000 coins at rank One.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlacementTests
{
    [Fact]
    public void SandboxHasEndlessCoinsAllBlocksAndPlaysWithBothTeams()
    {
        BattlePlacement placement = Game.Placement(true, Army.ORCS);

        // Sandbox gives 999999999 coins and every cell of the grid, and shows the sandbox panel
        // and the infinite-coins sign.
        Assert.Equal(new object[] { 999999999, Scenes.Rows * Scenes.Columns, true, false },
            new object[] { placement.TempCoins, placement.TotalBlocks, placement.SandBoxMode.activeSelf, placement.LevelsMode.activeSelf });
        Assert.True(placement.CoinsAmountInfinite.gameObject.activeSelf);
        Assert.Equal("Warlord", placement.TeamAButton.GetComponentInChildren<Text>().text);
        // The Warchief is selectable in sandbox even at rank One, but Play stays off until team B
        // has a unit too.
        Assert.True(Game.Button(placement, 3).GetComponent<Button>().interactable);
        Game.Place(placement, 3, 0);
        Assert.False(placement.PlayButton.interactable);

        placement.SwitchTeam("TeamB");
        Host.Frame();
        Game.Place(placement, 0, 5);
        Assert.Equal(new[] { 1, 1 }, new[] { placement.TeamA.Count, placement.TeamB.Count });
        Assert.True(placement.PlayButton.interactable);
    }

    [Fact]
    public void LevelModeUsesSavedCoinsAndTheLevelsUnitLimitAndPlaysWithTeamA()
    {
        BattlePlacement placement = Game.Placement(false, Army.ORCS, 2);

        // Level mode starts from the saved 1000 coins and level 2's limit of 8 units, and Play
        // needs only one team A unit.
        Assert.Equal(new object[] { 1000, 8, false, true, "1000", "0 / 8" },
            new object[] { placement.TempCoins, placement.TotalBlocks, placement.SandBoxMode.activeSelf, placement.LevelsMode.activeSelf,
                placement.CoinsAmount.text, placement.GridBlocksAmount.text });
        Assert.False(placement.PlayButton.interactable);
        Game.Place(placement, 0, 0);
        Assert.True(placement.PlayButton.interactable);
    }

    [Fact]
    public void TheChosenArmyFillsThePanelAndSwitchingTeamSwapsTheGrids()
    {
        BattlePlacement placement = Game.Placement(true, Army.SKELETONS);
        // The panel holds the chosen army's three characters; the Bone Guard shows price 110, HP
        // 180 and its team A icon.
        Assert.Equal(3, placement.OrcsPanel.childCount);
        Assert.Equal("Bone Guard", Game.Button(placement, 1).Name.text);
        Assert.Equal(new object[] { "110", "180", "Bone Guard A" },
            new object[] { Game.Button(placement, 1).Price.text, Game.Button(placement, 1).HP.text, Game.Button(placement, 1).Icon.sprite.name });

        placement.SwitchTeam("TeamB");
        Host.Frame();
        // After the switch and one frame only grid B shows, the team B button is the disabled one
        // and the icons change to the B set.
        Assert.Equal(new object[] { Teams.TEAM_B, false, true, true, false, 3 },
            new object[] { placement.CurrentTeam, placement.GridA.gameObject.activeSelf, placement.GridB.gameObject.activeSelf,
                placement.TeamAButton.interactable, placement.TeamBButton.interactable, placement.OrcsPanel.childCount });
        Assert.Equal("Bone Guard B", Game.Button(placement, 1).Icon.sprite.name);
    }

    [Fact]
    public void InALevelACharacterAboveThePlayersRankIsLockedWithItsBadge()
    {
        BattlePlacement placement = Game.Placement(false, Army.KNIGHTS);
        CharacterButton knight = Game.Button(placement, 1);
        CharacterButton paladin = Game.Button(placement, 3);

        // At rank One the Knight is usable, while the Paladin is disabled, shown locked and badged
        // with the rank 5 it needs.
        Assert.True(knight.GetComponent<Button>().interactable);
        Assert.False(knight.LockedState.activeSelf);
        Assert.False(paladin.GetComponent<Button>().interactable);
        Assert.True(paladin.LockedState.activeSelf);
        Assert.Equal("Rank 5", paladin.RankIcon.sprite.name);
    }

    [Fact]
    public void ClickingACellPlacesTheSelectedUnitAndClickingItAgainRemovesIt()
    {
        BattlePlacement placement = Game.Placement(false, Army.ORCS);
        UIGridCell cell = Game.Cell(placement, 6);

        Game.Place(placement, 1, 6);
        Assert.True(placement.OutlineObject.activeSelf);
        Assert.Same(Game.Button(placement, 1).transform, placement.OutlineObject.transform.parent);
        // Placing the Brute in cell 6 takes its 120 price (1000 − 120 = 880) and one block; cell 6
        // is row 1 column 2.
        Assert.Equal(new object[] { 880, 1, true, "Brute A", 200, 20 },
            new object[] { placement.TempCoins, placement.GridA_Blocks, cell.Occupied, cell.Icon.sprite.name, cell.Cell_Grid.HP, cell.Cell_Grid.RewardXP });
        CellProperties unit = Assert.Single(placement.TeamA);
        Assert.Equal(new object[] { 1, 2, CharacterTypes.Orcs }, new object[] { unit.RowIndex, unit.ColumnIndex, unit.Type });

        // Clicking the occupied cell with the Grunt selected leaves the coins at 880; clicking it
        // with the Brute removes the unit, refunds 120 and hides the icon.
        Game.Place(placement, 0, 6);
        Assert.Equal(880, placement.TempCoins);
        Game.Place(placement, 1, 6);
        Assert.Equal(new object[] { 1000, 0, false, false }, new object[] { placement.TempCoins, placement.GridA_Blocks, cell.Occupied, cell.Icon.enabled });
        Assert.Empty(placement.TeamA);
    }

    [Fact]
    public void NothingIsPlacedWithTooFewCoinsOrAtTheBlockLimit()
    {
        BattlePlacement placement = Game.Placement(false, Army.ORCS);
        // 60 coins are fewer than the Brute's 120, so the cell stays empty and records no price.
        placement.TempCoins = 60;

        Game.Place(placement, 1, 0);
        Assert.Equal(new object[] { 60, false, 0 }, new object[] { placement.TempCoins, Game.Cell(placement, 0).Occupied, Game.Cell(placement, 0).Cell_Grid.Price });

        placement.TempCoins = 100000;
        // With coins to spare, the sixth Grunt is refused because level 1 allows five units.
        for (int i = 0; i < 6; i++) Game.Place(placement, 0, i);
        Assert.Equal(5, placement.TeamA.Count);
        Assert.False(Game.Cell(placement, 5).Occupied);
    }

    [Fact]
    public void ClearGridEmptiesTheTeamAndGivesTheCoinsBack()
    {
        BattlePlacement placement = Game.Placement(false, Army.ORCS);
        Game.Place(placement, 0, 0);
        Game.Place(placement, 1, 1);
        // Grunt 50 plus Brute 120 leaves 830; clearing refunds both and turns Play off again.
        Assert.Equal(830, placement.TempCoins);

        placement.ClearGrid();
        Assert.Equal(new object[] { 1000, 0, 0, false, false },
            new object[] { placement.TempCoins, placement.GridA_Blocks, placement.TeamA.Count, placement.PlayButton.interactable, Game.Cell(placement, 1).Occupied });
    }

    [Fact]
    public void LevelCreatorFillsTheLevelsTeamBFromTheData()
    {
        Game.Placement(false, Army.ORCS, 2);
        // GameLevels counts from zero, so entry 1 is level 2, whose team B has five units.
        LevelCreator.Level level = Object.FindObjectOfType<LevelCreator>().GameLevels[1];

        Assert.Equal(new[] { 110, 220, 70, 200, 100 }, level.TeamB.ConvertAll(u => u.HP).ToArray());
        Assert.Equal(new[] { CharacterTypes.Knights, CharacterTypes.Knights, CharacterTypes.Skeletons, CharacterTypes.Orcs, CharacterTypes.Orcs },
            level.TeamB.ConvertAll(u => u.Type).ToArray());
    }
}
