/*
 * Checks game data and player progress after Game.Start: the army and rank tables, XP promotion
 * and the rank cap, saving and reloading progress, the reminder on pause and quit, team materials,
 * additive scene activation and the collider-to-renderer bounds cache. Each test gets its own save
 * folder, so saved progress is only read back when the same folder is passed to Game.Start again.
 */
using System;
using System.IO;
using IxdaRen.SwiftShadows;
using UnityEngine;
using UnityEngine.SceneManagement;
using VoxelBusters.NativePlugins;
using Xunit;

public class MetaTests
{
    [Fact]
    public void GameDataLoadsEveryArmyWithTypesIconsAndPrefabs()
    {
        Game.Start();
        MetaData meta = MetaData.Instance;

        Assert.Equal(10, meta.Ranks.Count);
        Assert.Equal(Rank.Ten, meta.Ranks[9].GameRank);
        Assert.Equal(new[] { 4, 4, 3, 3 }, new[] { meta.Orcs.Count, meta.Knights.Count, meta.Skeletons.Count, meta.Goblins.Count });
        Assert.Equal("Paladin", meta.Knights[3].Name);
        Assert.All(meta.Skeletons, c => Assert.Equal(CharacterTypes.Skeletons, c.Type));
        Assert.All(meta.Goblins, c => Assert.Equal(CharacterTypes.Goblins, c.Type));
        // Orcs[2] is the Spear Thrower: its Index is 3 while its list position is 2, and it needs
        // rank Two.
        CharactersMeta archer = meta.Orcs[2];
        Assert.Equal(new object[] { 3, 90, 80, 15, Rank.Two }, new object[] { archer.Index, archer.Price, archer.HP, archer.RewardXP, archer.RequiredRank });
        Assert.Equal("Spear Thrower A", archer.IconA.name);
        Assert.Equal("Spear Thrower B", archer.IconB.name);
        Assert.NotNull(archer.Prefab.GetComponent<AIBehaviour>());
    }

    [Fact]
    public void AddXpPromotesExactlyAtAndOverTheRequiredXP()
    {
        Game.Start();
        MetaData meta = MetaData.Instance;
        // Rank One needs 100 XP: 99 keeps rank One, the hundredth promotes with 0 left and rank
        // Two then needs 250, so 260 more gives rank Three with 10 left.
        Assert.Equal(100, meta.GetRequiredXP());

        meta.AddXp(99);
        Assert.Equal(Rank.One, SaveData.Instance.CurrentRank);
        meta.AddXp(1);
        Assert.Equal(new object[] { Rank.Two, 0, "Private", 250 },
            new object[] { SaveData.Instance.CurrentRank, SaveData.Instance.XP, meta.GetCurrentRankName(), meta.GetRequiredXP() });
        meta.AddXp(260);
        Assert.Equal(new object[] { Rank.Three, 10 }, new object[] { SaveData.Instance.CurrentRank, SaveData.Instance.XP });
        // Rank Three is written as 2, so the file counts ranks from zero.
        Assert.Contains("\"CurrentRank\":2", File.ReadAllText(Path.Combine(Application.persistentDataPath, "SaveData.json")));
        Assert.Equal("Rank 3", meta.GetRankBadge(Rank.Three).name);
    }

    [Fact]
    public void AddXpClimbsSeveralRanksAtOnceAndStopsAtTen()
    {
        Game.Start();
        // 857 XP passes 100, 250 and 500 in one call, landing on rank Four with 7 left; a million
        // more stops at rank Ten, and further XP there keeps it at Ten.
        MetaData.Instance.AddXp(100 + 250 + 500 + 7);
        Assert.Equal(new object[] { Rank.Four, 7, "Sergeant" },
            new object[] { SaveData.Instance.CurrentRank, SaveData.Instance.XP, MetaData.Instance.GetCurrentRankName() });

        MetaData.Instance.AddXp(1000000);
        Assert.Equal(Rank.Ten, SaveData.Instance.CurrentRank);
        Assert.Equal("Warlord", MetaData.Instance.GetCurrentRankName());
        MetaData.Instance.AddXp(1000000);
        Assert.Equal(Rank.Ten, SaveData.Instance.CurrentRank);
    }

    [Fact]
    public void ProgressIsSavedAndThereAtTheNextStart()
    {
        string folder = Path.Combine(Path.GetTempPath(), "kvo-tests", Guid.NewGuid().ToString("N"));
        Game.Start(folder);
        Assert.Equal(new object[] { "Warlord", 1000, Rank.One, 0 },
            new object[] { SaveData.Instance.PlayerName, SaveData.Instance.Coins, SaveData.Instance.CurrentRank, SaveData.Instance.XP });
        SaveData.Instance.PlayerName = "Arthur";
        SaveData.Instance.Coins = 4321;
        // 150 XP gives rank Two with 50 left; the second start reads name, coins, rank and XP back
        // from the same folder.
        MetaData.Instance.AddXp(150);

        Game.Start(folder);
        Assert.Equal(new object[] { "Arthur", 4321, Rank.Two, 50 },
            new object[] { SaveData.Instance.PlayerName, SaveData.Instance.Coins, SaveData.Instance.CurrentRank, SaveData.Instance.XP });
        Assert.Equal(Rank.Two, MetaData.Instance.CurrentRank);
    }

    [Fact]
    public void ReminderIsScheduledWhenTheGameIsPausedOrQuits()
    {
        Game.Start();
        var scheduled = NPBinding.NotificationService.ScheduledNotifications;

        // Resuming schedules nothing; pausing schedules one reminder about six hours ahead that
        // does not repeat, and quitting schedules a second one.
        Host.Pause(false);
        Assert.Empty(scheduled);
        Host.Pause(true);
        CrossPlatformNotification reminder = Assert.Single(scheduled);
        Assert.Equal("Hey Warlord ! Your army needs you !", reminder.AlertBody);
        Assert.InRange((reminder.FireDate - DateTime.Now).TotalHours, 5.9, 6.0);
        Assert.Equal(eNotificationRepeatInterval.NONE, reminder.RepeatInterval);
        Host.Quit();
        Assert.Equal(2, scheduled.Count);
    }

    [Fact]
    public void ChangeTeamColorGivesThatTeamsMaterialForTheType()
    {
        Game.Start();
        Scenes.Open(Scenes.Battle);
        BattleManager manager = UnityEngine.Object.FindObjectOfType<BattleManager>();

        // The material's name joins the team and the character type.
        Assert.Equal("TeamB Skeletons", manager.ChangeTeamColor(Teams.TEAM_B, CharacterTypes.Skeletons).name);
        Assert.Equal("TeamA Goblins", manager.ChangeTeamColor(Teams.TEAM_A, CharacterTypes.Goblins).name);
    }

    [Fact]
    public void SetActiveSceneMakesTheSceneItNamesActive()
    {
        Game.Start();
        // Scene 9 builds a SetActiveScene that names it; after the first frame the loader is still
        // active, and the switch shows only after the second frame.
        Host.RegisterScene(9, "Extra", () => new GameObject("SceneSwitch").AddComponent<SetActiveScene>().SceneName = "Extra");
        SceneManager.LoadScene(9, LoadSceneMode.Additive);
        Host.Frame();
        Assert.Equal("Loader", SceneManager.GetActiveScene().name);
        Host.Frame();
        Assert.Equal("Extra", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void BoundsCacheGivesTheRenderersBoundsOnceAndFalseWithoutARenderer()
    {
        Game.Start();
        var cache = new ColliderToRendererBoundsCache();
        var rock = new GameObject("Rock", typeof(Collider), typeof(Renderer));
        rock.transform.position = new Vector3(1f, 2f, 3f);
        Bounds bounds;

        // The first lookup stores the bounds; after the rock moves, a second lookup still gives
        // the center at (1, 2, 3), so stored bounds are not refreshed.
        Assert.True(cache.GetRendererBoundsFromCollider(rock.GetComponent<Collider>(), out bounds));
        Assert.Equal(rock.GetComponent<Renderer>().bounds.center, bounds.center);
        rock.transform.position = Vector3.zero;
        Assert.True(cache.GetRendererBoundsFromCollider(rock.GetComponent<Collider>(), out bounds));
        Assert.Equal(new Vector3(1f, 2f, 3f), bounds.center);

        var wall = new GameObject("Wall", typeof(Collider));
        // A collider whose object has no renderer yields false.
        Assert.False(cache.GetRendererBoundsFromCollider(wall.GetComponent<Collider>(), out bounds));
    }
}
