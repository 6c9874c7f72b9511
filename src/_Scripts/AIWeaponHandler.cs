/*
 * Holds the two kinds of weapon that AIWeapon configures; AIWeapon.InitializeWeapon fills in their
 * damage, layer and origin. WeaponAttack schedules FireWeapon through Invoke after the given
 * delay. The melee version plays a sound and damages each AIBehaviour caught in a sphere at
 * WeaponOrigin on the LayerIndex mask. The projectile version spawns a bullet from the
 * "Projectiles" pool at WeaponOrigin, copies damage and layer data onto it, and pushes it along
 * its forward direction with BulletForce.
 */
using UnityEngine;
using PathologicalGames;
public class MeleeWeapon : MonoBehaviour {

    [HideInInspector]
    [Header ("Weapon Properties")]
    public float WeaponDamage;
    [HideInInspector]
    public float SphereRadius;
    [HideInInspector]
    public string CollisionMask;
    [HideInInspector]
    public int LayerIndex;
    [HideInInspector]
    public Transform WeaponOrigin;

    public AudioClip MeleeFire;
    AudioSource Audio;
    Collider[] Cols;

    void Start()
    {
        Audio = GetComponent<AudioSource>();
    }

    void FireWeapon()
    {
        Audio.PlayOneShot(MeleeFire);
        // LayerIndex is a bit mask here (1 << layer), so only colliders on the target team's layer
        // are returned.
        Cols = Physics.OverlapSphere(WeaponOrigin.position, SphereRadius, LayerIndex);        
        if (Cols.Length > 0)
        {
            for (int i = 0; i < Cols.Length; i++)
            {
                if (Cols[i].GetComponent<AIBehaviour>())
                {
                    Cols[i].GetComponent<AIBehaviour>().ReceiveDamage(WeaponDamage);
                }
            }
        }
    }

    public void WeaponAttack(float attackDelay) {
        Cols = null; 
        // Invoke finds the method by its name. Several calls made within the delay queue several
        // hits.
        Invoke("FireWeapon", attackDelay);
    }
}


public class ProjectileWeapon : MonoBehaviour {

    public float WeaponDamage;
    public float BulletForce;
    public string CollisionMask;
    public int LayerIndex;
    public Transform WeaponOrigin;
    public GameObject bulletPrefab;

    ProjectileBullet TempBullet;
    
    void FireWeapon()
    {
        Transform clone = PoolManager.Pools["Projectiles"].Spawn(bulletPrefab, WeaponOrigin.position, WeaponOrigin.rotation);
        TempBullet = clone.gameObject.GetComponent<ProjectileBullet>();
        TempBullet.BulletDamage = WeaponDamage;
        TempBullet.CollisionMask = CollisionMask;
                
        // A non-explosive bullet compares LayerIndex with a collider's layer number, so it gets
        // the plain layer 8 or 9. An explosive bullet uses LayerIndex in an overlap query, so it
        // gets the shifted mask.
        if(!TempBullet.isExplosive)
        {
            if (CollisionMask == "TeamA")
            {
                TempBullet.LayerIndex = 8;
            }
            else if (CollisionMask == "TeamB")
            {
                TempBullet.LayerIndex = 9;
            }
        }
        else 
        {
            TempBullet.LayerIndex = LayerIndex;
        }
        
        // AddForce uses the default force mode, so the bullet's resulting speed depends on both
        // BulletForce and the Rigidbody's mass.
        clone.GetComponent<Rigidbody>().AddForce(clone.forward * BulletForce);
        TempBullet = null;
    }

    public void WeaponAttack(float attackDelay)
    {
        Invoke("FireWeapon", attackDelay);
    }
}
