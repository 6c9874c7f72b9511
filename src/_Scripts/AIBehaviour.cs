/*
 * Runs one battle unit as a state machine driven by coroutines. Start configures the NavMeshAgent,
 * adds an AIMovement and registers the unit with BattleManager. InitializeAI then sets the team
 * layer and weapon mask, initializes the weapon, and starts FSM after a staggered wait; FSM calls
 * the current state's handler every AIUpdateDelay seconds. From IDLE the unit goes to SEARCHING
 * (pick a target), then CHASING (steer through the agent), then ATTACKING (a StartAttack loop that
 * fires the weapon). DEAD tears all of this down. Each unit records the units attacking it in
 * AIAttackers and CurrentAttackers; other units update these when they pick a target or die.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using IxdaRen.SwiftShadows;
public class AIBehaviour : MonoBehaviour {
    
    //Identity attributes
    [Header("Identity")]
    public int Row;
    public int Column;
    public Teams Team;
    public CharacterTypes CharType;

    //AI Attributes
    public float AIUpdateDelay = 0.05f;
    [Header ("Attributes")]
    public GameObject DeadReplacement;

    //Base AI attributes for units
    public float HP = 100;
    public int Damage = 100;
    public float MoveSpeed = 100;
    public float RotateSpeed = 100;
    public float Accuracy = 100;
    //Attack attributes
    [Range(0f, 5000f)]
    [Header ("Attack Behaviour")]
    public float AttackRange = 50f;
    public float MinAttackDelay = 1.0f;            //AI delay to attack a target
    public float MaxAttackDelay = 5.0f;            //AI delay to attack a target
    /// <summary>
    /// Cached as a WaitForSeconds in Start. It is the pause between iterations of StartAttack.
    /// </summary>
    public float AttackDelay = 1.0f;               //AI delay to attack a target
    /// <summary>
    /// Incremented in CanAddToAttackerList. DecreaseAttacker lowers it, never below zero.
    /// </summary>
    public int CurrentAttackers;            //Current amount of attackers
    public int MaxAttackers = 3;            //Max amount of attackers
    public AIBehaviour TargetAI;
    /// <summary>
    /// Units that have picked this unit as their target. LookForTarget chooses among them when the
    /// list is not empty.
    /// </summary>
    public List<AIBehaviour> AIAttackers;
    //Animation string states
    public string[] AttackState;
    /// <summary>
    /// ChangeAIState plays entry 0 on entering DEAD, and DeadOperations then plays a random entry.
    /// </summary>
    public string[] DeathState;
    [Header ("Animator States")]
    public string IdleState = "IDLE";
    public string ChaseState = "CHASE";
    public string GetHitState = "GET HIT";

    //Local variables
    public Transform TargetAI_T;

    private Transform Self;

    private Animator Anim;
    private NavMeshAgent Agent;
    SwiftShadow Shadow;
    private NavMeshObstacle Obstacle;

    /// <summary>
    /// A single cached instance is yielded on every tick, so no new wait object is allocated each
    /// time.
    /// </summary>
    private WaitForSeconds UpdateDelay;            //Delay to UpdateLocation() function
    private WaitForSeconds AttackDelay_c;          //Character attack delay
    
    private BattleManager AM;
    private AIWeapon Weapon;
    private AIMovement Mover;
    private MatrixGrid MG;
    
    //FSM States
    public enum States : int { IDLE = 0, SEARCHING= 1, CHASING = 2, ATTACKING = 3, DEAD = 4 }
    [Header ("AI Properties")]
    public States AIState;
    bool IsIdle;                                //Currently in IDLE state
    bool IsSearching;                           //Currently in SEARCHING state
    bool IsChasing;                             //Currently in CHASING state
    bool IsAttacking;                           //Currently in ATTACKING state
    /// <summary>
    /// Guards against starting a second StartAttack loop. Every state change except ATTACKING
    /// clears it, and the running loop ends at its next check.
    /// </summary>
    bool AttackStarted;
    bool IsAlive = true;

    [HideInInspector]
    public float DistanceToTarget;
    float DirectionToTarget;
    int AttackStateIndex;
    float IdleTime;
    float AttackAnimTime;
    /// <summary>
    /// Handle kept so that a previous StartAttack can be stopped before a new one starts.
    /// </summary>
    Coroutine AttackRoutine;

	// Use this for initialization
	void Start () {
        // The component added here is fetched by GetComponent below, and its MoveSpeed is copied
        // from this unit.
        this.gameObject.AddComponent<AIMovement>();
        Self = GetComponent<Transform>();        

        Anim = GetComponent<Animator>();
        Mover = GetComponent<AIMovement>();
        Agent = GetComponent<NavMeshAgent>();
        
        Mover.MoveSpeed = MoveSpeed;
        Agent.angularSpeed = 800;
        Agent.speed = MoveSpeed;
        Agent.stoppingDistance = 0;
        Agent.updatePosition = true;
        // Rotation is left to AIMovement and LookAtTarget, while the agent keeps updating the
        // position.
        Agent.updateRotation = false;
        Agent.autoTraverseOffMeshLink = false;
        Agent.autoRepath = true;
        Agent.autoBraking = true;
        // An acceleration this high brings the agent to full speed almost at once.
        Agent.acceleration = 10000;

        Weapon = GetComponent<AIWeapon>();
        Obstacle = GetComponent<NavMeshObstacle>();
        AM = FindObjectOfType<BattleManager>();
        MG = FindObjectOfType<MatrixGrid>();
        Shadow = GetComponentInChildren<SwiftShadow>();
        
        // Both waits are built once here, so later changes to AIUpdateDelay or AttackDelay have no
        // effect.
        UpdateDelay = new WaitForSeconds(AIUpdateDelay);
        AttackDelay_c = new WaitForSeconds(AttackDelay);

        // Registers the unit under its team; Dead removes it again.
        AM.AddToList(Team, this, Self);        
        StartCoroutine(InitializeAI());
    }
    
    IEnumerator InitializeAI()
    {
        // InitialAttributes must run before InitializeWeapon, because it sets the
        // Weapon.TargetMask that the weapon copies.
        InitialAttributes();
        Weapon.InitializeWeapon();

        ChangeAIState(States.IDLE);
        // With int arguments Random.Range excludes the upper bound, so units start 0 or 1 second
        // apart.
        yield return new WaitForSeconds(Random.Range(0, 2));
        StartCoroutine(FSM());

        yield return new WaitForSeconds(1);
        ChangeAIState(States.SEARCHING);

    }

    //Initializes game object attributes according to varible Team
    void InitialAttributes()
    {
        switch (Team)
        {
            case Teams.TEAM_A:
                // Team A uses layer 8 and targets "TeamB". ProjectileWeapon relies on the same
                // pairing of 8 and 9 when it maps names to layers.
                this.gameObject.layer = 8;
                Weapon.TargetMask = "TeamB";
            break;

            case Teams.TEAM_B:
                this.gameObject.layer = 9;
                Weapon.TargetMask = "TeamA";
            break;
        }

        // FindChild with a plain name searches only direct children. A missing Body only produces
        // a log message.
        if(gameObject.transform.FindChild("Body"))
        {            
        }
        else
        {
            Debug.Log("Body not found in" + this.gameObject.name);            
        }
    }

    //Main AI FSM function where runs according to AIState
    IEnumerator FSM() {
        // The loop ends once Dead clears IsAlive. DeadOperations also stops all coroutines, this
        // one included.
        while (IsAlive)
        {
            switch(AIState)
            {
                case States.IDLE:
                Idle();
                break;

                case States.SEARCHING:
                Searching();
                break;

                case States.CHASING:
                Chasing();
                break;

                case States.ATTACKING:
                Attacking();
                break;

                case States.DEAD:
                Dead();
                break;
            }
            yield return UpdateDelay;
        }
        
    }   

    //FSM State
    void Idle() {
        TargetAI = null;
        TargetAI_T = null;

        // IdleTime adds the frame's deltaTime, not the tick interval. At 60 fps with 0.05 s ticks,
        // the 0.5 threshold is reached after about 31 ticks, roughly 1.5 s.
        IdleTime += Time.deltaTime;
        if (IdleTime >= 0.5f)
        {
            IdleTime = 0;
            ChangeAIState(States.SEARCHING);
        }
    }

    //FSM State
    void Searching() {
        // Calling Idle clears the target and advances IdleTime, so the check below passes and
        // LookForTarget runs on every tick.
        Idle();

        if  (!TargetAI_T || !TargetAI)
        {
            if(!LookForTarget())
            {
                ChangeAIState(States.IDLE);
            }
            else
            {
                ChangeAIState(States.CHASING);
            }
        }
        
    }

    //FSM State
    void Chasing() {     

        if(TargetAI_T && TargetAI)
        {
            // CalculateDistance returns the squared distance, so AttackRange is compared in
            // squared units. A range of 50 means a distance of about 7.07.
            if (CalculateDistance() > AttackRange)
            {
                // Staying in CHASING re-enters ChangeAIState on every tick. That replays
                // ChaseState and calls ToggleAgent(true), which refreshes the destination and
                // steps the unit, so this is how chasing moves it.
                ChangeAIState(States.CHASING);
            }

            else if (CalculateDistance() <= AttackRange)
            {
                ChangeAIState(States.ATTACKING);
            }

            else if (CalculateDistance() == 0)
            {
                ChangeAIState(States.SEARCHING);
            }
        }
        else if (!TargetAI_T || !TargetAI)
        {
            ChangeAIState(States.SEARCHING);
        }
    }

    //FSM State
    void Attacking() {        

        if(TargetAI_T && TargetAI.IsAlive && TargetAI)
        {
            // StartAttack starts only once per entry into ATTACKING. Any earlier routine is
            // stopped first, so two loops do not run together.
            if(!AttackStarted)
            {
                AttackStarted = true;
                if(AttackRoutine != null)
                {
                    StopCoroutine(AttackRoutine);
                }
                AttackRoutine = StartCoroutine(StartAttack());
            }
        }
        else if(!TargetAI || !TargetAI.IsAlive)
        {
            ChangeAIState(States.SEARCHING);
        }
    }

    IEnumerator StartAttack() {        
        while (AttackStarted)
        {
            if(AttackState.Length == 0)
            {
                AttackStateIndex = 0;
            }
            else
            {
                AttackStateIndex = Random.Range(0, AttackState.Length);
            }

            if (CalculateDistance() <= AttackRange)
            {
                // Attacks only when the unit faces within about 26 degrees of the target (a dot
                // product above 0.9). Each call also turns the unit further toward it.
                if(LookAtTarget() > 0.9f)
                {
                    if(TargetAI != null)
                    {                        
                        UpdateAnimator(AttackState[AttackStateIndex]);
                        AttackAnimTime = Anim.GetCurrentAnimatorStateInfo(0).length;
                        Weapon.FireWeapon(AttackAnimTime);
                    }
                    else
                    {
                        ChangeAIState(States.SEARCHING);
                        yield break;
                    }                    
                }
            }
            else if (CalculateDistance() > AttackRange)
            {
                ChangeAIState(States.CHASING);
                yield break;
            }
            // Waits AttackDelay between swings. The weapon then waits its own AttackDelay before
            // the hit lands.
            yield return AttackDelay_c;
        }        
        
    }
    
    /// <summary>
    /// Subtracts the damage while HP stays positive and plays the hit state. A hit that would bring
    /// HP to zero or below sets it to 0 and switches to DEAD. For example, HP 12 minus 5 leaves 7;
    /// a further 7 gives 0, so the unit dies.
    /// </summary>
    public void ReceiveDamage(float DamageAmount)
    {        
        if(HP <= 0)
        {
            ChangeAIState(States.DEAD);
        }
        else
        {
            if(HP - DamageAmount > 0)
            {
                HP -= DamageAmount;
                UpdateAnimator(GetHitState); 
            }
            else
            {
                HP = 0;
                ChangeAIState(States.DEAD);
            }
        }
    }

    void Dead() {
        // IsAlive makes the teardown run once, however often DEAD is entered.
        if(IsAlive)
        {
            IsAlive = false;

            // Each unit attacking this one is asked to drop this unit from its own AIAttackers
            // list and lower its count. This matters when the two were targeting each other.
            for (int i= 0; i < AIAttackers.Count; i++)
            {
                AIAttackers[i].RemoveAttacker(this);
            }

            AM.RemoveFromList(Team, this);
            MG.RemoveFromGrid(Row, Column, Team);

            DeadOperations();
        }        
    }

    /// <summary>
    /// StopAllCoroutines ends FSM and StartAttack. The collider, AIWeapon, agent and obstacle are
    /// then removed, so the body no longer takes hits or affects navigation. The death animation
    /// starts before this component destroys itself.
    /// </summary>
    void DeadOperations()
    {
        StopAllCoroutines();
        Destroy(GetComponent<Collider>());
        Destroy(Weapon);        
        Destroy(Agent);
        Destroy(Obstacle);
        // Only when MatrixGrid reports this team's last character does it receive this transform
        // for the action camera.
        if(MG.IsLastCharacter(Team))
        {
            MG.ActivateActionCam(Self);
        }
        int randomDeathAnim = Random.Range(0,DeathState.Length);        
        UpdateAnimator(DeathState[randomDeathAnim]);
        Destroy(this);
    }

    //Looks for target according to team; returns false if no target was found
    bool LookForTarget()
    {
        if (AIAttackers.Count == 0)
        {
            TargetAI_T = AM.FindNearestTarget(Self, Team, this);
        }
        else
        {
            RefreshAttackersList();
            switch(Team)
            {
                case Teams.TEAM_A:
                TargetAI_T = LookForNearestTargetInAttackers(AM.TeamA_AI);
                break;

                case Teams.TEAM_B:
                TargetAI_T = LookForNearestTargetInAttackers(AM.TeamB_AI);
                break;
            }
            if(TargetAI_T != null)
            {
                if (!CanAddToAttackerList(TargetAI_T, this))
                {
                    TargetAI_T = null;
                }
            }
        }
        return (TargetAI_T == null) ? false : true;
    }

    /// <summary>
    /// The outer index i is a limit on each candidate's CurrentAttackers. Pass 0 accepts only
    /// attackers that nobody attacks, pass 1 those with at most one attacker, and so on; the first
    /// pass that finds any stops the search. Within a pass the closest candidate by squared
    /// distance wins. The list argument only sets how many passes run, so a team of 5 allows up to
    /// 5 passes.
    /// </summary>
    Transform LookForNearestTargetInAttackers(List<AIBehaviours> Attackers)
    {
        Transform bestTarget = null;
        float closestDistanceSqr = Mathf.Infinity;

        for (int i = 0; i < Attackers.Count; i++)
        {
            for (int k = 0; k < AIAttackers.Count; k++)
            {
                Vector3 directionToTarget = AIAttackers[k].Self.position - Self.position;
                float dSqrToTarget = directionToTarget.sqrMagnitude;
                if(dSqrToTarget < closestDistanceSqr)
                {
                    if(AIAttackers[k].CurrentAttackers <= i)
                    {
                        closestDistanceSqr = dSqrToTarget;
                        bestTarget = AIAttackers[k].Self;
                    }
                }
            }

            if (bestTarget != null)
                break;
        }
        return bestTarget;
    }

    /// <summary>
    /// Registers Attacker with the target, raises its count and sets Attacker.TargetAI. If Attacker
    /// is already listed it returns false and changes nothing, and LookForTarget then discards the
    /// pick. Target must carry an AIBehaviour.
    /// </summary>
    bool CanAddToAttackerList(Transform Target, AIBehaviour Attacker)
    {
        AIBehaviour Members = Target.GetComponent<AIBehaviour>();
        if (!Members.AIAttackers.Contains(Attacker))
        {            
            Members.AIAttackers.Add(Attacker);
            Members.CurrentAttackers++;
            Attacker.TargetAI = Members;
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Unity's overloaded null check treats destroyed units as null. After each removal the method
    /// restarts by recursion and then breaks, so shifted indices are rescanned from the start, and
    /// each removal lowers CurrentAttackers.
    /// </summary>
    void RefreshAttackersList()
    {
        //Refreshes member attacker list refering to actual instantiated targets in scene.
        for(int i = 0; i < AIAttackers.Count; i++)
        {            
            if(AIAttackers[i] == null)
            {                
                AIAttackers.RemoveAt(i);
                DecreaseAttacker();
                RefreshAttackersList();
                break;
            }
        }
    }

    /// <summary>
    /// Entries are matched by reference, and the count is decremented once for each removal.
    /// </summary>
    public void RemoveAttacker(AIBehaviour ReceivedAttackers)
    {
        for(int i = 0; i < AIAttackers.Count; i++)
        {
            if(AIAttackers[i] == ReceivedAttackers)
            {                
                AIAttackers.RemoveAt(i);
                DecreaseAttacker();
            }
        }
    }
    //Calculates squared distance to target (Instantiated transform)
    float CalculateDistance() {
        // Without a target it returns 0 and leaves DistanceToTarget unchanged; 0 counts as within
        // AttackRange in StartAttack.
        if(TargetAI_T != null)
        {
            Vector3 DistanceVector = TargetAI_T.position - Self.position;

            DistanceToTarget = DistanceVector.sqrMagnitude;          
            return DistanceToTarget;
        }
        else
        {            
            return 0;
        }
    }

    /// <summary>
    /// Turns toward the target and returns the cosine between the unit's forward direction and the
    /// direction to the target: 1 when facing it, 0 when it is to the side or there is no target.
    /// </summary>
    float LookAtTarget()
    {
        if (TargetAI_T != null)
        {
            Quaternion lookRotation = Quaternion.LookRotation(TargetAI_T.position - Self.position);
            // With RotateSpeed 100 at 60 fps the factor is about 0.016 * 50000 = 800. Lerp clamps
            // it to 1, so the turn completes in one call.
            Self.rotation = Quaternion.Lerp(Self.rotation, lookRotation, Time.deltaTime * RotateSpeed * 500 );

            Vector3 dir = (TargetAI_T.position - Self.position).normalized;
            DirectionToTarget = Vector3.Dot(dir, Self.forward);

            return DirectionToTarget;
        }
        else
        {
            return 0;
        }
    }

    //Enable/Disabe NavMeshAgent 
    void ToggleAgent(bool CanMove) {
        // Stopping disables the agent and enables the obstacle, so a standing unit blocks other
        // units' paths. Moving reverses this in the opposite order, so the two are never enabled
        // together.
        if (!CanMove)
        {
            if(Agent.isOnNavMesh)
            {
                Agent.ResetPath();
                Mover.Move(Vector3.zero, false);
            }            
            Agent.enabled = false;
            Obstacle.enabled = true;
        }
        else
        {
            Obstacle.enabled = false;
            Agent.enabled = true;
            if(Agent.isOnNavMesh)
            {
                // TargetAI_T must be set here. Each call sets a fresh destination and moves one
                // step along desiredVelocity.
                Agent.destination = TargetAI_T.position;
                Mover.Move(Agent.desiredVelocity, true);
            }
        }
    }

    /// <summary>
    /// Sets the state flags, plays the state's animation and toggles movement. Re-entering the same
    /// state repeats all of this.
    /// </summary>
    void ChangeAIState(States CurrentState) {
        AIState = CurrentState;
        
        switch(AIState)
        {
            case States.IDLE:
                IsIdle = true;
                IsSearching = false;
                IsChasing = false;
                IsAttacking = false;
                AttackStarted = false;

                UpdateAnimator(IdleState);
                ToggleAgent(false);
            break;

            case States.SEARCHING:
                IsIdle = false;
                IsSearching = true;
                IsChasing = false;
                IsAttacking = false;
                AttackStarted = false;
                
                UpdateAnimator(IdleState);
                ToggleAgent(false);
            break;
            
            case States.CHASING:
                IsIdle = false;
                IsSearching = false;
                IsChasing = true;
                IsAttacking = false;
                AttackStarted = false;
                
                UpdateAnimator(ChaseState);
                ToggleAgent(true);
            break;

            // ATTACKING leaves AttackStarted as it is, so an attack loop that is already running
            // continues.
            case States.ATTACKING:
                IsIdle = false;
                IsSearching = false;
                IsChasing = false;
                IsAttacking = true;
                
                ToggleAgent(false);
                UpdateAnimator(IdleState);
            break;

            case States.DEAD:
                IsIdle = false;
                IsSearching = false;
                IsChasing = false;
                IsAttacking = false;
                AttackStarted = false;
                
                UpdateAnimator(DeathState[0]);
                ToggleAgent(false);
            break;
        }
    }

    //Plays the given animator state
    void UpdateAnimator(string State) {
        Anim.Play(State);
    }

    /// <summary>
    /// Clamps at zero, so extra removals leave the count at 0 instead of going negative.
    /// </summary>
    void DecreaseAttacker()
    {
        if (CurrentAttackers <= 0)
        {
            CurrentAttackers = 0;
        }
        else
        {
            CurrentAttackers -=1;
        }
    }
}
