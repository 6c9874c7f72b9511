// Plays Knights vs Orcs as the Unity host would: scene 0, the menu's choices, the placement screen, the battle.
// Usage: Example sandbox <army> | Example level <n> <army>   (army: orcs, knights, skeletons, goblins)
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    /// <summary>
    /// Returns 2 for bad arguments, 1 when Play stays disabled or no result panel shows within 600
    /// s of game time, and 0 once a result has been printed.
    /// </summary>
    public static int Main(string[] args)
    {
        // The mode word must match exactly, case included; sandbox takes two arguments and level
        // takes three, with an integer second, and any other shape prints usage.
        bool sandbox = args.Length == 2 && args[0] == "sandbox";
        int level = 0;
        if (!sandbox && !(args.Length == 3 && args[0] == "level" && int.TryParse(args[1], out level)))
        {
            Console.WriteLine("usage: sandbox <army> | level <n> <army>   (army: " + string.Join(", ", Scenes.Armies).ToLower() + ")");
            return 2;
        }
        // The army is the index of the last argument within Scenes.Armies, compared ignoring case,
        // or -1 when no entry matches.
        int army = Array.FindIndex(Scenes.Armies, a => a.Equals(args[args.Length - 1], StringComparison.OrdinalIgnoreCase));
        if (army < 0)
        {
            Console.WriteLine("unknown army: " + args[args.Length - 1]);
            return 2;
        }

        // Set before Scenes.Start and before any save, so SaveData.json is read and written in a
        // save folder under the working directory.
        Application.persistentDataPath = Path.Combine(Environment.CurrentDirectory, "save");
        Scenes.Start();
        Console.WriteLine("Player " + SaveData.Instance.PlayerName + ": " + SaveData.Instance.Coins + " coins, rank " +
            MetaData.Instance.GetCurrentRankName() + ", " + SaveData.Instance.XP + " XP");

        GameManager.Instance.Sandbox = sandbox;
        // Sandbox mode always runs as level 1.
        GameManager.Instance.CurrentLevel = sandbox ? 1 : level;
        GameManager.Instance.SelectedArmy = army;
        Scenes.Open(Scenes.Placement);

        BattlePlacement placement = UnityEngine.Object.FindObjectOfType<BattlePlacement>();
        Console.WriteLine("Team A: " + Place(placement));
        if (sandbox)
        {
            // In sandbox both teams are placed by hand from the same panel, one after the other.
            placement.SwitchTeam("TeamB");
            Host.Frame();
            Console.WriteLine("Team B: " + Place(placement));
        }
        else
            Console.WriteLine("Team B: level " + level + ": " +
                string.Join(", ", UnityEngine.Object.FindObjectOfType<LevelCreator>().GameLevels[level - 1].TeamB.Select(Name)));
        Console.WriteLine("Coins left: " + (sandbox ? "endless" : placement.CoinsAmount.text));

        if (!placement.PlayButton.interactable)
        {
            Console.WriteLine("Play is not enabled: no troops placed");
            return 1;
        }
        placement.Play();
        Host.Frame();

        MatrixGrid battle = UnityEngine.Object.FindObjectOfType<MatrixGrid>();
        // At the stub's default 0.02 s step and time scale 1, 600 s of game time is at most 30,000
        // frames.
        if (!Host.RunUntil(() => battle.StatusPanel.activeSelf, 600f))
        {
            Console.WriteLine("The battle did not end within 600 s");
            return 1;
        }
        Console.WriteLine(battle.StatusMessage.text);
        Console.WriteLine("Survivors: " + Survivors(battle.TeamA) + " | " + Survivors(battle.TeamB));
        if (sandbox)
            Host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == Scenes.Placement, 10f);
        else
        {
            // GameManager moves GameStatus to "Complete" when the last objective is done or to
            // "Loose" on a loss.
            Host.RunUntil(() => GameManager.Instance.GameStatus != "Playing", 10f);
            Console.WriteLine("Level " + level + ": " + GameManager.Instance.GameStatus +
                (battle.BonusCoins.text == null ? "" : ", bonus " + battle.BonusCoins.text + " coins, " + battle.BonusXP.text + " XP"));
        }

        Console.WriteLine("Back in: " + SceneManager.GetActiveScene().name);
        Console.WriteLine("Saved: " + SaveData.Instance.Coins + " coins, rank " + MetaData.Instance.GetCurrentRankName() + ", " +
            SaveData.Instance.XP + " XP (" + Path.Combine(Application.persistentDataPath, "SaveData.json") + ")");
        return 0;
    }

    // Selects each unlocked character of the panel and places it on the next free cell of the current team's grid.
    static string Place(BattlePlacement placement)
    {
        // Characters go onto the grid of the team currently being placed.
        List<UIGridCell> cells = placement.CurrentTeam == Teams.TEAM_A ? placement.GridA_Cells : placement.GridB_Cells;
        var placed = new List<string>();
        int cell = 0;
        foreach (Transform child in placement.OrcsPanel)
        {
            CharacterButton button = child.GetComponent<CharacterButton>();
            // Children without a CharacterButton and locked characters, whose Button is not
            // interactable, are skipped.
            if (!button || !button.GetComponent<UnityEngine.UI.Button>().interactable) continue;
            button.SelectCharacter();
            cells[cell].ToggleGridCell();
            // The cell index only moves on when the toggle really occupied the cell, so a
            // character that was not placed leaves that cell for the next one.
            if (cells[cell].Occupied)
            {
                placed.Add(button.CharacterProperties.Name + " (" + button.CharacterProperties.Price + ")");
                cell++;
            }
        }
        return placed.Count == 0 ? "nothing" : string.Join(", ", placed);
    }

    static string Name(CellProperties unit)
    {
        // The first meta entry whose prefab matches wins, searched in Orcs, Knights, Skeletons,
        // then Goblins order.
        CharactersMeta meta = MetaData.Instance.Orcs.Concat(MetaData.Instance.Knights).Concat(MetaData.Instance.Skeletons)
            .Concat(MetaData.Instance.Goblins).FirstOrDefault(c => c.Prefab == unit.ObjPrefab);
        // Falls back to the prefab's own name when no army lists that prefab.
        return meta == null ? unit.ObjPrefab.name : meta.Name;
    }

    static string Survivors(List<CellProperties> team)
    {
        return team.Count == 0 ? "none" : string.Join(", ", team.Select(Name));
    }
}
