/*
 * Pooled projectile that plays its fire sound whenever it is enabled. While an explosive bullet
 * has not yet exploded, any trigger contact sets it off: the blast damages each AIBehaviour within
 * ExplosionRadius on the LayerIndex mask. A plain bullet damages the unit it touches.
 * ProjectileWeapon fills in the damage and layer fields after spawning. Despawning returns the
 * bullet to the "Projectiles" pool after DestroyTime, and OnDespawned resets its velocity and the
 * Exploded flag so that a reused instance starts fresh.
 */
using UnityEngine;

public class ProjectileBullet : MonoBehaviour {

    //Bullet attributes
    public string CollisionMask;
    public int LayerIndex;
    [Header ("Bullet Properties")]
    public float BulletDamage = 10;
    public float DestroyTime = 2f;
    public AudioClip FireSound;

    [Header ("Explosion Properties")]
    public bool isExplosive;
    public float ExplosionRadius;
    public AudioClip ExplosionSound;

    Transform Self;
    Rigidbody RB;
    AudioSource Audio;
    bool Exploded;

    void Awake()
    {
        Self = GetComponent<Transform>();
        RB = GetComponent<Rigidbody>();
        Audio = GetComponent<AudioSource>();
    }

    void OnEnable() {
        Audio.PlayOneShot(FireSound);
    }

    void ActivateExplosion()
    {        
        Audio.PlayOneShot(ExplosionSound);
        Vector3 ExplosionCenter = Self.position;
        // Here LayerIndex is used as a layer mask. That is why ProjectileWeapon gives explosive
        // bullets the shifted mask.
        Collider[] targets = Physics.OverlapSphere(ExplosionCenter, ExplosionRadius, LayerIndex);
        for(int i = 0; i < targets.Length; i++)
        {
            if(targets[i].GetComponent<AIBehaviour>())
            {
                targets[i].GetComponent<AIBehaviour>().ReceiveDamage(BulletDamage);
            }
        }
    }

    void OnTriggerEnter(Collider Col) {
        // Exploded stops later contacts from repeating the blast while the bullet waits
        // DestroyTime before it despawns.
        if(isExplosive && !Exploded)
        {
            Exploded = true;
            ActivateExplosion();            
            DespawnObject(DestroyTime);
        }
        else 
        {   
            // For a non-explosive bullet, LayerIndex holds a plain layer number (8 or 9) and is
            // compared directly with the collider's layer. The object that was hit must carry an
            // AIBehaviour.
            if (Col.gameObject.layer == LayerIndex)
            {
                Col.GetComponent<AIBehaviour>().ReceiveDamage(BulletDamage);
                DespawnObject(DestroyTime);
            }
        }
    }

    void OnCollisionEnter(Collision Col) {
        if(isExplosive && !Exploded)
        {
            Exploded = true;
            ActivateExplosion();
            DespawnObject(DestroyTime);
        }

        DespawnObject(DestroyTime);
    }
    
    void DespawnObject(float Timer)
    {
        PathologicalGames.PoolManager.Pools["Projectiles"].Despawn(this.gameObject.transform, Timer);
    }

    /// <summary>
    /// The pool sends this message when the bullet despawns. Clearing the motion here means a
    /// respawned bullet starts at rest and can explode again.
    /// </summary>
    void OnDespawned()
    {
        RB.velocity = Vector3.zero;
        RB.angularVelocity = Vector3.zero;
        Exploded = false;
    }
}
