/*
 * Exercises ranged combat and the battle camera: archers firing bullets drawn from the Projectiles
 * pool, an explosive bullet whose area damage is limited by a layer mask, and camera movement and
 * turning driven by CrossPlatformInputManager axes.
 */
using PathologicalGames;
using UnityEngine;
using UnityStandardAssets.CrossPlatformInput;
using Xunit;

public class RangedTests
{
    [Fact]
    public void ArchersOnBothSidesShootPooledBulletsThatHitAndComeBackToThePool()
    {
        MatrixGrid grid = Game.Sandbox(Army.KNIGHTS, new[] { 2 }, new[] { 2 });
        AIBehaviour target = Game.Units(grid.TeamB_Parent)[0];
        Transform pool = PoolManager.Pools["Projectiles"].transform;

        // A bullet appears in the pool within 30 seconds; after its hit it is disabled with zero
        // velocity and later enabled again.
        Assert.True(Host.RunUntil(() => pool.childCount > 0, 30f));
        Transform bullet = pool.GetChild(0);
        Assert.True(Host.RunUntil(() => !bullet.gameObject.activeSelf, 5f));
        Assert.Equal(Vector3.zero, bullet.GetComponent<Rigidbody>().velocity);
        Assert.True(Host.RunUntil(() => bullet.gameObject.activeSelf, 5f));
        // The target starts at 90 HP and loses it only in whole steps of 18.
        Assert.True(target.HP < 90);
        Assert.Equal(0f, (90 - target.HP) % 18);

        Game.Finish(grid);
        Assert.Contains(grid.StatusMessage.text, new[] { "Warlord VICTORY", "CPU WINS" });
        // When the battle ends the pool holds one to three bullets.
        Assert.InRange(pool.childCount, 1, 3);
    }

    [Fact]
    public void AnExplosiveBulletDamagesEveryEnemyInItsRadiusOnceAndNoFriend()
    {
        MatrixGrid grid = Game.Sandbox(Army.GOBLINS, new[] { 0 }, new[] { 1, 1, 1 });
        Host.Frame();
        AIBehaviour friend = Game.Units(grid.TeamA_Parent)[0];
        var enemies = Game.Units(grid.TeamB_Parent);
        friend.transform.position = new Vector3(0f, 0f, -2f);
        enemies[0].transform.position = Vector3.zero;
        enemies[1].transform.position = new Vector3(2f, 0f, 0f);
        enemies[2].transform.position = new Vector3(0f, 0f, 10f);

        GameObject bomb = Resources.Load<GameObject>("Database/Goblins/3/Prefab/3").GetComponent<AIWeapon>().BulletPrefab;
        // The Goblin bomb is spawned at z = −1 with damage 25 and a mask of the TeamB layer alone,
        // then pushed along +z.
        Transform clone = PoolManager.Pools["Projectiles"].Spawn(bomb, new Vector3(0f, 0f, -1f), Quaternion.identity);
        ProjectileBullet bullet = clone.GetComponent<ProjectileBullet>();
        bullet.BulletDamage = 25;
        bullet.LayerIndex = 1 << LayerMask.NameToLayer("TeamB");
        clone.GetComponent<Rigidbody>().AddForce(clone.forward * 1000f);
        Host.Run(0.2f);

        // The enemies at 0 and 2 drop from 140 to 115, taking 25 once each; the one at z = 10 is
        // untouched and the team A friend at z = −2 keeps its 60.
        Assert.Equal(new[] { 115f, 115f, 140f, 60f }, new[] { enemies[0].HP, enemies[1].HP, enemies[2].HP, friend.HP });
        Assert.False(clone.gameObject.activeSelf);
        Assert.Equal(Vector3.zero, clone.GetComponent<Rigidbody>().velocity);
    }

    [Fact]
    public void TheCameraMovesAndTurnsWithTheAxesInsideItsLimits()
    {
        Game.Start();
        Scenes.Open(Scenes.Battle);
        CameraMovement camera = Object.FindObjectOfType<CameraMovement>();
        Vector3 start = camera.transform.position;

        CrossPlatformInputManager.SetAxis("Vertical", 1f);
        Host.Run(1f);
        // A full Vertical axis moves the camera about 10 units along z per second until it stops
        // at z = 40.
        Assert.InRange(camera.transform.position.z, start.z + 9.5f, start.z + 10.5f);
        Host.Run(20f);
        Assert.Equal(40f, camera.transform.position.z);

        CrossPlatformInputManager.SetAxis("Vertical", 0f);
        CrossPlatformInputManager.SetAxis("Mouse X", 1f);
        Host.Run(1f);
        // Holding Mouse X at 1 for one second turns the camera until forward.x is about 0.5.
        Assert.InRange(camera.transform.forward.x, 0.45f, 0.55f);
    }
}
