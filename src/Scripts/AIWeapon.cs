/*
 * Configures and triggers one weapon component for an AI unit. InitializeWeapon looks up the
 * MeleeWeapon or ProjectileWeapon on this object or its children, matching the Weapon choice, and
 * copies into it the damage, the target layer name, a bit-shifted layer mask and the origin.
 * TargetMask must already be set when this runs, as AIBehaviour does in InitialAttributes.
 * FireWeapon then passes each attack to that component with AttackDelay as its delay. For
 * projectiles it also turns WeaponOrigin toward the owner's current target. Only the component
 * matching Weapon is looked up, so the other field stays null.
 */
using UnityEngine;

public class AIWeapon : MonoBehaviour {
    
    public enum Weapons { MELEE = 0, PROJECTILE = 1}
    public Weapons Weapon;
    public Transform WeaponOrigin;
    public string TargetMask;

    //Weapon attributes
    [Header ("Weapon Properties")]
    public float WeaponDamage = 5;
    public float AttackDelay = 1;

    [Header ("Melee Properties")]
    public float SphereRadius = 1;

    [Header ("Projectile Properties")]
    public GameObject BulletPrefab;
    public float Force = 10;
    public float OriginOffset;

    private MeleeWeapon meleeWeapon;
    private ProjectileWeapon projectileWeapon;
    
    private AIBehaviour AI;

    // Use this for initialization   
    
    public void InitializeWeapon()
    {
        AI = GetComponent<AIBehaviour>();
        switch(Weapon)
        {
            case Weapons.MELEE:
                // The owner or one of its children must carry a MeleeWeapon, or the assignments
                // below dereference null.
                meleeWeapon = GetComponentInChildren<MeleeWeapon>();
                meleeWeapon.WeaponDamage = WeaponDamage;
                meleeWeapon.SphereRadius = SphereRadius;
                meleeWeapon.CollisionMask = TargetMask;
                //Shifting because layer is an integer (ignore requirement)
                meleeWeapon.LayerIndex = 1 << LayerMask.NameToLayer(TargetMask);
                meleeWeapon.WeaponOrigin = WeaponOrigin;
            break;

            case Weapons.PROJECTILE:
                projectileWeapon = GetComponentInChildren<ProjectileWeapon>();                
                projectileWeapon.WeaponDamage = WeaponDamage;
                projectileWeapon.CollisionMask = TargetMask;
                //Shifting because layer is an integer (ignore requirement)
                projectileWeapon.LayerIndex = 1 << LayerMask.NameToLayer(TargetMask);
                projectileWeapon.WeaponOrigin = WeaponOrigin;
                projectileWeapon.bulletPrefab = BulletPrefab;
                projectileWeapon.BulletForce = Force;
                break;
        }
    }

    /// <summary>
    /// Each call schedules one hit or shot to happen after AttackDelay seconds. It relies on
    /// InitializeWeapon having run first, so the component field is filled.
    /// </summary>
    public void FireWeapon(float AttackAnimTime) {
        switch (Weapon)
        {
            case Weapons.MELEE:
                meleeWeapon.WeaponAttack(AttackDelay);
                break;

            case Weapons.PROJECTILE:
                projectileWeapon.WeaponAttack(AttackDelay);
                TargetOffset();
                break;
        }
    }

    /// <summary>
    /// Aims WeaponOrigin at the target, raised by OriginOffset times DistanceToTarget / 15.
    /// DistanceToTarget is the squared distance that AIBehaviour stores, so a target 15 units away
    /// gives 225 / 15 = 15 times OriginOffset. Slerp clamps its factor to 1, and deltaTime * 250 is
    /// about 4 at 60 fps, so the origin snaps to the new direction.
    /// </summary>
    void TargetOffset()
    {
        Vector3 DistanceVector = AI.TargetAI_T.position - WeaponOrigin.position;        
        Quaternion lookRotation = Quaternion.LookRotation(DistanceVector + new Vector3(0, OriginOffset * (AI.DistanceToTarget / 15), 0));
        WeaponOrigin.rotation = Quaternion.Slerp(WeaponOrigin.rotation, lookRotation, Time.deltaTime * 250);
    }       
}
