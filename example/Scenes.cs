// The scenes and prefabs that the Unity editor would hold, built in code and registered with the engine stand-in:
// 0 Loader, 3 Placement, 4 Battle, and the Resources (unit prefabs, placeholder icons and rank badges).
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Scenes
{
    /// <summary>
    /// Placement and Battle are loaded by these build indices, both here and in the tests.
    /// </summary>
    public const int Loader = 0;
    public const int Placement = 3;
    public const int Battle = 4;
    /// <summary>
    /// Rows × Columns = 12 cells per team grid, which is the sandbox's TotalBlocks.
    /// </summary>
    public const int Rows = 3;
    public const int Columns = 4;
    /// <summary>
    /// Each name must match an embedded "&lt;name&gt;.xml" resource. RegisterResources also uses it
    /// as the folder under "Database/".
    /// </summary>
    public static readonly string[] Armies = { "Orcs", "Knights", "Skeletons", "Goblins" };

    /// <summary>Starts the game as the player does: everything cleared, scene 0 loaded and started.</summary>
    public static void Start()
    {
        // Host.Reset clears the previous run's scenes and resources first, so that a second Start
        // does not register anything twice.
        Host.Reset();
        // Resources must be registered before any scene is built, because BuildPlacement's levels
        // call Resources.Load.
        RegisterResources();
        Host.RegisterScene(Loader, "Loader", BuildLoader);
        Host.RegisterScene(Placement, "Placement", BuildPlacement);
        Host.RegisterScene(Battle, "Battle", BuildBattle);
        // The scene loads at the end of the first frame and starts in the second, hence two
        // frames.
        SceneManager.LoadScene(Loader);
        Host.Frame();
        Host.Frame();
    }

    /// <summary>Opens a scene: it loads at the end of one frame and starts in the next.</summary>
    public static void Open(int buildIndex)
    {
        SceneManager.LoadScene(buildIndex);
        Host.Frame();
        Host.Frame();
    }

    public static TextAsset Data(string name)
    {
        // The resource is looked up by name + ".xml" with no namespace prefix. An unknown name
        // gives a null stream, which the StreamReader constructor rejects with
        // ArgumentNullException.
        using (Stream stream = typeof(MetaData).Assembly.GetManifestResourceStream(name + ".xml"))
        using (var reader = new StreamReader(stream))
            return new TextAsset(name, reader.ReadToEnd());
    }

    #region Helpers
    /// <summary>
    /// A null parent leaves the object at the scene root. RectTransform is passed to the
    /// constructor so the object is created with it rather than a plain Transform. Every other type
    /// is added after parenting.
    /// </summary>
    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, Array.FindAll(components, t => t == typeof(RectTransform)));
        go.transform.SetParent(parent);
        foreach (Type t in components)
            if (t != typeof(RectTransform)) go.AddComponent(t);
        return go;
    }

    static T UI<T>(string name, Transform parent) where T : Component
    {
        return Make(name, parent, typeof(RectTransform), typeof(T)).GetComponent<T>();
    }

    static Button TextButton(string name, Transform parent)
    {
        Button button = UI<Button>(name, parent);
        UI<Text>("Text", button.transform);
        return button;
    }
    #endregion

    #region Resources
    static void RegisterResources()
    {
        // Ten badges, one per rank, named "Rank 1" to "Rank 10". Path number n is the badge for
        // the nth rank.
        for (int i = 1; i <= 10; i++)
            Host.RegisterResource("Database/RankSystem/Icons/" + i, new Sprite("Rank " + i));

        foreach (string army in Armies)
        {
            var xml = new XmlDocument();
            xml.LoadXml(Data(army).text);
            // The character list is the document's last node. Anything after the root element,
            // such as a trailing comment, would be read in its place.
            foreach (XmlNode character in xml.LastChild.ChildNodes)
            {
                // Every character needs index, name and hp elements. A missing one throws
                // NullReferenceException, and a non-integer index or hp throws FormatException.
                string index = character["index"].InnerText;
                string path = "Database/" + army + "/" + index;
                Host.RegisterResource(path + "/Icon/A", new Sprite(character["name"].InnerText + " A"));
                Host.RegisterResource(path + "/Icon/B", new Sprite(character["name"].InnerText + " B"));
                // The prefab path repeats the index, as in "Database/Orcs/3/Prefab/3". Level
                // builds the same pattern.
                Host.RegisterResource(path + "/Prefab/" + index, Unit(army, int.Parse(index), int.Parse(character["hp"].InnerText)));
            }
        }
    }

    // The third character of each army fights from range; the goblins' one throws bombs.
    static GameObject Unit(string army, int index, int hp)
    {
        bool ranged = index == 3;
        GameObject unit = Host.Prefab(army + " " + index, typeof(Animator), typeof(NavMeshAgent), typeof(NavMeshObstacle), typeof(Collider));
        Make("Body", unit.transform);
        GameObject weapon = Make("Weapon", unit.transform, typeof(AudioSource), ranged ? typeof(ProjectileWeapon) : typeof(MeleeWeapon));
        weapon.transform.localPosition = new Vector3(0f, 0.3f, 0.8f);

        AIBehaviour ai = unit.AddComponent<AIBehaviour>();
        ai.MoveSpeed = 3f;
        ai.AttackRange = ranged ? 144f : 4f;
        ai.AttackState = new[] { "ATTACK" };
        ai.DeathState = new[] { "DEATH" };

        AIWeapon aiWeapon = unit.AddComponent<AIWeapon>();
        aiWeapon.Weapon = ranged ? AIWeapon.Weapons.PROJECTILE : AIWeapon.Weapons.MELEE;
        aiWeapon.WeaponOrigin = weapon.transform;
        // Integer division: hp 200 gives 40 damage, hp 80 gives 16.
        aiWeapon.WeaponDamage = hp / 5;
        aiWeapon.SphereRadius = 1.5f;
        aiWeapon.AttackDelay = 0.5f;
        if (ranged)
        {
            // Only the Goblins' ranged unit gets exploding bullets.
            aiWeapon.BulletPrefab = Bullet(army, army == "Goblins");
            aiWeapon.Force = 1000f;
        }
        else
            weapon.GetComponent<MeleeWeapon>().MeleeFire = new AudioClip("Swing");
        return unit;
    }

    static GameObject Bullet(string army, bool explosive)
    {
        GameObject bullet = Host.Prefab(army + " Bullet", typeof(Rigidbody), typeof(Collider), typeof(AudioSource));
        bullet.transform.localScale = new Vector3(0.2f, 0.2f, 0.2f);
        // As a trigger, the bullet reports hits through trigger events and is not stopped by what
        // it touches.
        bullet.GetComponent<Collider>().isTrigger = true;
        ProjectileBullet projectile = bullet.AddComponent<ProjectileBullet>();
        projectile.DestroyTime = 0.1f;
        projectile.FireSound = new AudioClip("Fire");
        if (explosive)
        {
            projectile.isExplosive = true;
            projectile.ExplosionRadius = 3f;
            projectile.ExplosionSound = new AudioClip("Explosion");
        }
        return bullet;
    }
    #endregion

    #region Loader
    static void BuildLoader()
    {
        MetaData meta = Make("MetaData", null, typeof(MetaData)).GetComponent<MetaData>();
        meta.RankData = Data("Ranks");
        meta.OrcsData = Data("Orcs");
        meta.KnightsData = Data("Knights");
        meta.SkeletonsData = Data("Skeletons");
        meta.GoblinsData = Data("Goblins");
        Make("GameManager", null, typeof(GameManager));
    }
    #endregion

    #region Placement
    static void BuildPlacement()
    {
        Transform canvas = Make("Canvas", null, typeof(RectTransform)).transform;
        BattlePlacement placement = Make("BattlePlacement", null, typeof(AudioSource), typeof(BattlePlacement)).GetComponent<BattlePlacement>();
        placement.Rows = Rows;
        placement.Columns = Columns;
        placement.TeamAButton = TextButton("TeamA", canvas);
        placement.TeamBButton = TextButton("TeamB", canvas);
        placement.GridA = UI<GridLayoutGroup>("GridA", canvas).transform;
        placement.GridB = UI<GridLayoutGroup>("GridB", canvas).transform;
        placement.GridASprite = new Sprite("Grid A");
        placement.GridBSprite = new Sprite("Grid B");
        placement.OutlineObject = Make("Outline", canvas, typeof(RectTransform), typeof(Image));
        // The outline stays hidden until a character is selected.
        placement.OutlineObject.SetActive(false);
        placement.OrcsPanel = Make("CharacterPanel", canvas, typeof(RectTransform)).transform;
        placement.SandBoxMode = Make("SandBoxMode", canvas, typeof(RectTransform));
        placement.LevelsMode = Make("LevelsMode", canvas, typeof(RectTransform));
        placement.GridBlocksAmount = UI<Text>("GridBlocksAmount", canvas);
        placement.CoinsAmount = UI<Text>("CoinsAmount", canvas);
        placement.CoinsAmountInfinite = UI<Text>("CoinsAmountInfinite", canvas);
        placement.CoinsAmountInfinite.text = "Infinite";
        placement.PlayButton = TextButton("Play", canvas);
        placement.AddtoTeam = new AudioClip("Add");
        placement.RemovefromTeam = new AudioClip("Remove");

        GameObject cell = Host.Prefab("UICell", typeof(RectTransform), typeof(Image), typeof(UIGridCell));
        Image icon = UI<Image>("Icon", cell.transform);
        // The icon stays hidden until a unit occupies the cell, and is hidden again when the unit
        // is removed.
        icon.enabled = false;
        cell.GetComponent<UIGridCell>().Icon = icon;
        placement.UICell = cell;

        GameObject button = Host.Prefab("CharacterButton", typeof(RectTransform), typeof(Image), typeof(Button), typeof(CharacterButton));
        CharacterButton character = button.GetComponent<CharacterButton>();
        character.Name = UI<Text>("Name", button.transform);
        character.Price = UI<Text>("Price", button.transform);
        character.HP = UI<Text>("HP", button.transform);
        character.Icon = UI<Image>("Icon", button.transform);
        character.LockedState = Make("LockedState", button.transform, typeof(RectTransform));
        // The badge sits under LockedState, so hiding the locked state hides the badge too.
        character.RankIcon = UI<Image>("RankIcon", character.LockedState.transform);
        placement.CharacterButton = button;

        LevelCreator levels = Make("LevelCreator", null, typeof(LevelCreator)).GetComponent<LevelCreator>();
        // Level 1 allows 5 units, level 2 allows 8. The tests rely on both limits.
        levels.GameLevels = new[]
        {
            Level(5, "Skeletons", 1, 0, 1, "Skeletons", 1, 0, 2),
            Level(8, "Knights", 1, 0, 0, "Knights", 2, 0, 1, "Skeletons", 3, 1, 1, "Orcs", 2, 0, 2, "Orcs", 1, 0, 3),
        };
    }

    // Each unit of team B: army, character index, row, column.
    static LevelCreator.Level Level(int maxAllowedUnits, params object[] units)
    {
        var level = new LevelCreator.Level { MaxAllowedUnits = maxAllowedUnits };
        // The arguments must come in groups of four. A shorter tail throws
        // IndexOutOfRangeException. Row and column must be boxed ints, or the casts throw
        // InvalidCastException.
        for (int i = 0; i < units.Length; i += 4)
        {
            string path = "Database/" + units[i] + "/" + units[i + 1] + "/Prefab/" + units[i + 1];
            level.TeamB.Add(new CellProperties { ObjPrefab = Resources.Load<GameObject>(path), RowIndex = (int)units[i + 2], ColumnIndex = (int)units[i + 3] });
        }
        return level;
    }
    #endregion

    #region Battle
    static void BuildBattle()
    {
        Transform canvas = Make("Canvas", null, typeof(RectTransform)).transform;
        MatrixGrid grid = Make("MatrixGrid", null, typeof(MatrixGrid)).GetComponent<MatrixGrid>();
        grid.Rows = Rows;
        grid.Columns = Columns;
        grid.Cell = Host.Prefab("GridCell", typeof(GridCell));
        grid.TeamA_T = Make("TeamA_Grid", null).transform;
        // Team A's grid sits at z −25 and team B's at z +25, 50 apart. Team B's grid is turned
        // 180° so both teams face each other.
        grid.TeamA_T.position = new Vector3(-5f, 0f, -25f);
        grid.TeamB_T = Make("TeamB_Grid", null).transform;
        grid.TeamB_T.position = new Vector3(5f, 0f, 25f);
        grid.TeamB_T.rotation = Quaternion.Euler(0f, 180f, 0f);
        grid.TeamA_Parent = Make("TeamA: Objects", null).transform;
        grid.TeamB_Parent = Make("TeamB: Objects", null).transform;

        grid.TeamAQuantity = UI<Text>("TeamAQuantity", canvas);
        grid.TeamBQuantity = UI<Text>("TeamBQuantity", canvas);
        grid.TeamAQtySlider = UI<Slider>("TeamAQtySlider", canvas);
        grid.TeamBQtySlider = UI<Slider>("TeamBQtySlider", canvas);
        grid.PlayerName = UI<Text>("PlayerName", canvas);
        grid.StatusPanel = Make("StatusPanel", canvas, typeof(RectTransform));
        grid.StatusMessage = UI<Text>("StatusMessage", grid.StatusPanel.transform);
        grid.BonusCoins = UI<Text>("BonusCoins", grid.StatusPanel.transform);
        grid.BonusXP = UI<Text>("BonusXP", grid.StatusPanel.transform);
        // The status panel shows only when a battle ends. Game.Finish waits for it.
        grid.StatusPanel.SetActive(false);

        CameraMovement movement = Make("Main Camera", null, typeof(CameraMovement)).GetComponent<CameraMovement>();
        movement.transform.position = new Vector3(0f, 15f, -35f);
        movement.MoveSpeed = 10f;
        movement.RotateSpeed = 30f;
        movement.xMinLimit = -30f; movement.xMaxLimit = 30f;
        movement.yMinLimit = 5f; movement.yMaxLimit = 30f;
        movement.zMinLimit = -40f; movement.zMaxLimit = 40f;

        grid.ActionCamera = Make("ActionCameraRig", null);
        ActionCamera action = Make("ActionCamera", grid.ActionCamera.transform, typeof(ActionCamera)).GetComponent<ActionCamera>();
        action.MainCameraObj = movement.gameObject;
        action.PlayerControls = Make("PlayerControls", canvas, typeof(RectTransform));
        // The action camera rig stays off until a kill switches it on.
        grid.ActionCamera.SetActive(false);

        BattleManager manager = Make("BattleManager", null, typeof(BattleManager)).GetComponent<BattleManager>();
        var teamA = new List<BattleManager.CharacterMaterials>();
        var teamB = new List<BattleManager.CharacterMaterials>();
        // Each team gets one material per CharacterTypes value, named "TeamA <type>" or "TeamB
        // <type>". ChangeTeamColor is tested against these names.
        foreach (CharacterTypes type in Enum.GetValues(typeof(CharacterTypes)))
        {
            teamA.Add(new BattleManager.CharacterMaterials { Type = type, CharMaterial = new Material("TeamA " + type) });
            teamB.Add(new BattleManager.CharacterMaterials { Type = type, CharMaterial = new Material("TeamB " + type) });
        }
        manager.TeamAAMaterials = teamA.ToArray();
        manager.TeamBBMaterials = teamB.ToArray();

        GameObject ground = Make("Ground", null, typeof(Collider));
        ground.transform.position = new Vector3(0f, -1.5f, 0f);
        ground.transform.localScale = new Vector3(100f, 1f, 100f);
    }
    #endregion
}
