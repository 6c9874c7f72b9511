/*
 * Drives whole battles through the placement screen and the host's frame loop, then checks
 * spawning, targeting, hit timing, the end panel and what a sandbox or level result does to the
 * scene, the save and the game status. Each test starts from Game.Placement or Game.Sandbox, which
 * give a fresh save folder and a fixed random seed. Time advances only through Host.Frame,
 * Host.Run and Host.RunUntil, so outcomes and timings repeat from run to run.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BattleTests
{
    [Fact]
    public void PlayHandsTheTeamsOverAndTheBattleSpawnsEachUnitOnItsCell()
    {
        // Orcs sandbox: team A gets a Brute (panel index 1) on cell 0 and a Grunt (index 0) on
        // cell 5, and team B a Warchief (index 3) on cell 2.
        BattlePlacement placement = Game.Placement(true, Army.ORCS);
        Game.Place(placement, 1, 0);
        Game.Place(placement, 0, 5);
        placement.SwitchTeam("TeamB");
        Host.Frame();
        Game.Place(placement, 3, 2);
        MatrixGrid grid = Game.Play(placement);

        Assert.Equal(new object[] { 1, 1, "Battle" }, new object[] { GameManager.Instance.SessionStatus, GameManager.Instance.Objectives, SceneManager.GetActiveScene().name });
        var teamA = Game.Units(grid.TeamA_Parent);
        AIBehaviour warchief = Assert.Single(Game.Units(grid.TeamB_Parent));
        // Cells are numbered row by row, four to a row, so cell 0 is row 0 column 0 and cell 5 is
        // row 1 column 1; the HP shown are the Brute's 200 and the Grunt's 100.
        Assert.Equal(new[] { "0 0 200", "1 1 100" }, teamA.Select(u => u.Row + " " + u.Column + " " + u.HP).OrderBy(s => s));
        Assert.All(teamA, u => Assert.Equal(Teams.TEAM_A, u.Team));
        Assert.Equal(new object[] { 0, 2, 400f, Teams.TEAM_B, CharacterTypes.Orcs },
            new object[] { warchief.Row, warchief.Column, warchief.HP, warchief.Team, warchief.CharType });
        // A unit stands at its team grid's local point (Row × CellOffset, 0, Column × CellOffset),
        // so the Warchief at row 0 column 2 sits at z = 2 × CellOffset.
        Assert.Equal(grid.TeamB_T.TransformPoint(new Vector3(0, 0, 2 * grid.CellOffset)), warchief.transform.position);
        Assert.All(teamA, u => Assert.Equal(grid.TeamA_T.TransformPoint(new Vector3(u.Row * grid.CellOffset, 0, u.Column * grid.CellOffset)), u.transform.position));
        // The counters show the units per team, team B's slider tops out at its single unit and
        // the name label shows the saved player name.
        Assert.Equal(new object[] { "2", "1", 2f, 1f, "Warlord" },
            new object[] { grid.TeamAQuantity.text, grid.TeamBQuantity.text, grid.TeamAQtySlider.value, grid.TeamBQtySlider.maxValue, grid.PlayerName.text });
    }

    [Fact]
    public void UnitsChaseHitAndDieThenTheActionCameraAndTheSandboxResultFollow()
    {
        // One Brute against one Grunt, spawned more than 40 units apart.
        MatrixGrid grid = Game.Sandbox(Army.ORCS, new[] { 1 }, new[] { 0 });
        BattleManager manager = Object.FindObjectOfType<BattleManager>();
        AIBehaviour brute = Game.Units(grid.TeamA_Parent)[0], grunt = Game.Units(grid.TeamB_Parent)[0];
        float start = Vector3.Distance(brute.transform.position, grunt.transform.position);

        // Within five seconds the Brute targets the Grunt and is listed among the Grunt's
        // attackers.
        Assert.True(Host.RunUntil(() => brute.AIState == AIBehaviour.States.CHASING, 5f));
        Assert.Same(grunt, brute.TargetAI);
        Assert.Contains(brute, grunt.AIAttackers);
        // The first hit lands only once the Brute has closed to between 0.5 and 2.1 units.
        Assert.True(Host.RunUntil(() => grunt.HP < 100, 30f));
        Assert.InRange(Vector3.Distance(brute.transform.position, grunt.transform.position), 0.5f, 2.1f);
        Assert.True(start > 40f);

        // The last team B death empties the manager's and the grid's team B lists, zeroes team B's
        // counter and slider, and removes the Grunt from the Brute's attacker list.
        Assert.True(Host.RunUntil(() => manager.TeamBCount == 0, 30f));
        Assert.Empty(manager.TeamB_AI);
        Assert.Empty(grid.TeamB);
        Assert.Equal(new object[] { "0", 0f, 1 }, new object[] { grid.TeamBQuantity.text, grid.TeamBQtySlider.value, manager.TeamACount });
        Assert.DoesNotContain(grunt, brute.AIAttackers);
        // The kill turns on the action camera and slows time to 0.2; the dead unit's object is
        // gone a frame later and normal speed is back within 0.85 seconds.
        Assert.True(grid.ActionCamera.activeSelf);
        Assert.Equal(0.2f, Time.timeScale);
        Host.Frame();
        Assert.True(grunt == null);
        Assert.True(Host.RunUntil(() => Time.timeScale == 1f, 0.85f));

        // After a sandbox victory the Battle scene stays for at least 2.9 seconds, and Placement
        // is loaded within 0.2 seconds after that.
        Game.Finish(grid);
        Assert.Equal("Warlord VICTORY", grid.StatusMessage.text);
        Host.Run(2.9f);
        Assert.Equal("Battle", SceneManager.GetActiveScene().name);
        Assert.True(Host.RunUntil(() => SceneManager.GetActiveScene().buildIndex == Scenes.Placement, 0.2f));
        Assert.NotNull(Object.FindObjectOfType<BattlePlacement>());
    }

    [Fact]
    public void ASecondAttackerTakesTheClosestTargetThatNobodyAttacksYet()
    {
        // Two Grunts per side, moved by hand so that teamB[0] at z = 1 is nearer to both
        // attackers.
        MatrixGrid grid = Game.Sandbox(Army.ORCS, new[] { 0, 0 }, new[] { 0, 0 });
        BattleManager manager = Object.FindObjectOfType<BattleManager>();
        var teamA = Game.Units(grid.TeamA_Parent);
        var teamB = Game.Units(grid.TeamB_Parent);
        teamA[0].transform.position = new Vector3(-5f, 0f, 0f);
        teamA[1].transform.position = new Vector3(5f, 0f, 0f);
        teamB[0].transform.position = new Vector3(0f, 0f, 1f);
        teamB[1].transform.position = new Vector3(0f, 0f, 20f);

        // The unit at x = −5 is about 5.1 from teamB[0] and 20.6 from teamB[1], so it takes
        // teamB[0]; the unit at x = 5 is as near to teamB[0] but takes teamB[1], which nobody
        // attacks yet.
        Assert.Same(teamB[0].transform, manager.FindNearestTarget(teamA[0].transform, Teams.TEAM_A, teamA[0]));
        Assert.Same(teamB[1].transform, manager.FindNearestTarget(teamA[1].transform, Teams.TEAM_A, teamA[1]));
        Assert.Equal(new[] { 1, 1 }, teamB.Select(u => u.CurrentAttackers));
    }

    [Fact]
    public void AnAttackerWhoseTargetLeavesAndComesBackKeepsOneAttackPace()
    {
        // Warchief against Warchief; 400 is a Warchief's full HP.
        MatrixGrid grid = Game.Sandbox(Army.ORCS, new[] { 3 }, new[] { 3 });
        AIBehaviour warchief = Game.Units(grid.TeamA_Parent)[0], target = Game.Units(grid.TeamB_Parent)[0];
        Assert.True(Host.RunUntil(() => target.HP < 400, 30f));

        // Moving the target 10 units away sends the attacker back to chasing; the target is then
        // put 1 unit beside it.
        target.transform.position += new Vector3(10f, 0f, 0f);
        Assert.True(Host.RunUntil(() => warchief.AIState == AIBehaviour.States.CHASING, 2f));
        target.transform.position = warchief.transform.position + new Vector3(1f, 0f, 0f);
        float hp = target.HP;
        Host.Run(2.2f);
        // Over 2.2 seconds the target may lose only 80 to 160 HP, so coming back to the same
        // target adds no hits beyond one attack pace.
        Assert.InRange(hp - target.HP, 80f, 160f);
    }

    [Fact]
    public void AnAttackerThatKillsItsTargetKeepsOneAttackPaceOnTheNextOne()
    {
        // A Warchief against a Grunt and a second Warchief, which is moved 40 units off after the
        // first frame so the Grunt is fought alone.
        MatrixGrid grid = Game.Sandbox(Army.ORCS, new[] { 3 }, new[] { 0, 3 });
        AIBehaviour warchief = Game.Units(grid.TeamA_Parent)[0], grunt = Game.Units(grid.TeamB_Parent)[0], next = Game.Units(grid.TeamB_Parent)[1];
        Host.Frame();
        next.transform.position += new Vector3(40f, 0f, 0f);
        Assert.True(Host.RunUntil(() => grunt.HP == 0, 30f));

        // Once brought next to the attacker, the second Warchief must lose only 80 to 160 of its
        // 400 HP in 2.2 seconds, the same bound as after a re-engage.
        next.transform.position = warchief.transform.position + new Vector3(1f, 0f, 0f);
        Host.Run(2.2f);
        Assert.InRange(400f - next.HP, 80f, 160f);
    }

    [Fact]
    public void ASandboxBattleThatTeamALosesIsWonByTheCpu()
    {
        // In sandbox, a lost battle names the CPU as winner instead of the player.
        MatrixGrid grid = Game.Sandbox(Army.ORCS, new[] { 0 }, new[] { 1 });
        Game.Finish(grid);
        Assert.Equal("CPU WINS", grid.StatusMessage.text);
    }

    [Fact]
    public void ALevelVictoryRewardsTheSurvivorsRanksUpSavesAndCompletesTheLevel()
    {
        // Level 1 with 90 XP, ten short of the 100 rank One needs; team B is killed by hand after
        // three seconds.
        BattlePlacement placement = Game.Placement(false, Army.ORCS);
        SaveData.Instance.XP = 90;
        Game.Place(placement, 0, 0);
        Game.Place(placement, 1, 1);
        MatrixGrid grid = Game.Play(placement);
        Host.Run(3f);
        Game.Units(grid.TeamB_Parent).ForEach(skeleton => skeleton.ReceiveDamage(1000));

        Game.Finish(grid);
        Assert.Equal("Warlord VICTORY", grid.StatusMessage.text);
        // Rewards are the price and reward XP summed over team A's survivors: coins become 1000 +
        // coins, and the gained XP crosses the 100 needed, leaving rank Two with 90 + xp − 100.
        int coins = grid.TeamA.Sum(u => u.Price), xp = grid.TeamA.Sum(u => u.RewardXP);
        Assert.True(coins > 0);
        Assert.Equal(new object[] { coins.ToString(), xp.ToString(), 1000 + coins, Rank.Two, 90 + xp - 100 },
            new object[] { grid.BonusCoins.text, grid.BonusXP.text, SaveData.Instance.Coins, SaveData.Instance.CurrentRank, SaveData.Instance.XP });
        // The status stays Playing when the panel shows and becomes Complete, with objectives at
        // zero, 1.5 seconds later; by then the save file holds the new coin total.
        Assert.Equal("Playing", GameManager.Instance.GameStatus);

        Host.Run(1.5f);
        Assert.Equal(new object[] { "Complete", 0 }, new object[] { GameManager.Instance.GameStatus, GameManager.Instance.Objectives });
        Assert.Contains("\"Coins\":" + (1000 + coins), File.ReadAllText(Path.Combine(Application.persistentDataPath, "SaveData.json")));
    }

    [Fact]
    public void ALevelDefeatShowsDefeatedAndLosesTheGame()
    {
        BattlePlacement placement = Game.Placement(false, Army.GOBLINS, 2);
        Game.Place(placement, 0, 0);
        MatrixGrid grid = Game.Play(placement);

        Game.Finish(grid);
        Assert.Equal("DEFEATED", grid.StatusMessage.text);
        Host.Run(1.5f);
        // A defeat sets the status to Loose and leaves the starting 1000 coins and 0 XP unchanged.
        Assert.Equal(new object[] { "Loose", 1000, 0 }, new object[] { GameManager.Instance.GameStatus, SaveData.Instance.Coins, SaveData.Instance.XP });
    }
}
