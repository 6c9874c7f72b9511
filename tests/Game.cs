using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts and plays the game through its own screens, as the player and the Unity host do.</summary>
static class Game
{
    /// <summary>A fresh start with its own save folder and a repeatable Random: scene 0 loaded and started.</summary>
    public static void Start(string saveFolder = null)
    {
        // Each start gets its own save folder. Passing the same folder again reads back the
        // earlier save.
        Application.persistentDataPath = saveFolder ?? Path.Combine(Path.GetTempPath(), "kvo-tests", Guid.NewGuid().ToString("N"));
        // A fixed seed makes the battle outcomes repeatable.
        UnityEngine.Random.InitState(7);
        Scenes.Start();
    }

    /// <summary>The menu's choices, then the placement screen.</summary>
    public static BattlePlacement Placement(bool sandbox, Army army, int level = 1)
    {
        Start();
        // These are set before Placement opens, because BattlePlacement reads them when it starts.
        GameManager.Instance.Sandbox = sandbox;
        GameManager.Instance.CurrentLevel = level;
        GameManager.Instance.SelectedArmy = (int)army;
        Scenes.Open(Scenes.Placement);
        return UnityEngine.Object.FindObjectOfType<BattlePlacement>();
    }

    public static CharacterButton Button(BattlePlacement placement, int character)
    {
        return placement.OrcsPanel.GetChild(character).GetComponent<CharacterButton>();
    }

    public static UIGridCell Cell(BattlePlacement placement, int cell)
    {
        // Cells count row by row: cell 6 is row 1, column 2 with 4 columns.
        return (placement.CurrentTeam == Teams.TEAM_A ? placement.GridA_Cells : placement.GridB_Cells)[cell];
    }

    /// <summary>Selects the panel's character and clicks the cell of the current team's grid.</summary>
    public static void Place(BattlePlacement placement, int character, int cell)
    {
        Button(placement, character).SelectCharacter();
        Cell(placement, cell).ToggleGridCell();
    }

    public static MatrixGrid Play(BattlePlacement placement)
    {
        placement.Play();
        Host.Frame();
        Host.Frame();
        return UnityEngine.Object.FindObjectOfType<MatrixGrid>();
    }

    /// <summary>A sandbox battle of the army's characters: team A's and team B's, each on the next cell.</summary>
    public static MatrixGrid Sandbox(Army army, int[] teamA, int[] teamB)
    {
        BattlePlacement placement = Placement(true, army);
        for (int i = 0; i < teamA.Length; i++) Place(placement, teamA[i], i);
        placement.SwitchTeam("TeamB");
        Host.Frame();
        for (int i = 0; i < teamB.Length; i++) Place(placement, teamB[i], i);
        return Play(placement);
    }

    public static List<AIBehaviour> Units(Transform parent)
    {
        var units = new List<AIBehaviour>();
        // Enumerating a Transform yields only its direct children. Children without AIBehaviour
        // are skipped.
        foreach (Transform child in parent)
            if (child.GetComponent<AIBehaviour>()) units.Add(child.GetComponent<AIBehaviour>());
        return units;
    }

    public static void Finish(MatrixGrid grid)
    {
        // The 300 s cap is game time, not wall time.
        Assert.True(Host.RunUntil(() => grid.StatusPanel.activeSelf, 300f), "the battle ends");
    }
}
