/*
 * Keeps a roster of AI units for each team and tracks which units are attacking which. Units join
 * through AddToList, which keeps each roster ordered by Row and then Column. They leave through
 * RemoveFromList, which matches them by grid position rather than by reference. FindNearestTarget
 * picks an enemy from the opposing roster, preferring enemies with the fewest current attackers,
 * and records the attacker in that target's AIAttackers list; DecreaseAttacker removes such a
 * record. ChangeTeamColor looks up a material by team and character type.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

[System.Serializable]
public class AIBehaviours
{
    public AIBehaviour AI;
    public Transform AITransform;

    public AIBehaviours(AIBehaviour ai, Transform t)
    {
        AI = ai;AITransform = t;
    }
}

public class BattleManager : MonoBehaviour {

    [System.Serializable]
    public class CharacterMaterials
    {
        public CharacterTypes Type;
        public Material CharMaterial;
    }

	public List<AIBehaviours> TeamA_AI;
	public List<AIBehaviours> TeamB_AI;

    public CharacterMaterials[] TeamAAMaterials;
    public CharacterMaterials[] TeamBBMaterials;

    /// <summary>
    /// These counts are changed together with the matching list changes in AddToList and
    /// RemoveFromList.
    /// </summary>
    public int TeamACount;
	public int TeamBCount;

    private Material TempMaterial;

    /// <summary>
    /// Scans the team's whole table and keeps the last entry whose Type matches, so if a type
    /// appears twice the later entry wins.
    /// </summary>
    public Material ChangeTeamColor(Teams Team, CharacterTypes type)
    {
        switch (Team)
        {
            case Teams.TEAM_A:
                for (var i = 0; i < TeamAAMaterials.Length; i++)
                {
                    if (TeamAAMaterials[i].Type == type)
                    {
                        TempMaterial = TeamAAMaterials[i].CharMaterial;
                    }
                }
                break;

            case Teams.TEAM_B:
                for (var i = 0; i < TeamBBMaterials.Length; i++)
                {
                    if (TeamBBMaterials[i].Type == type)
                    {
                        TempMaterial = TeamBBMaterials[i].CharMaterial;
                    }
                }
                break;
        }

        return TempMaterial;
    }

	public void AddToList(Teams Team, AIBehaviour AI, Transform Self)
	{
		switch(Team)
		{
		case Teams.TEAM_A:
			TeamA_AI.Add(new AIBehaviours(AI,Self));
			SortList(TeamA_AI);
			TeamACount++;
			break;
		case Teams.TEAM_B:
			TeamB_AI.Add(new AIBehaviours(AI,Self));
			SortList(TeamB_AI);
			TeamBCount++;
			break;
		}

	}
		
    /// <summary>
    /// Rebuilds the list in place, ordered by ascending Row with ties broken by Column, so every
    /// holder of this list reference sees the new order.
    /// </summary>
    void SortList(List<AIBehaviours> AIList)
	{
		List<AIBehaviours> Sorted = AIList.OrderBy(x=>x.AI.Row).ThenBy(x=>x.AI.Column).ToList();
		AIList.Clear();
		AIList.AddRange(Sorted);
	}

	public void RemoveFromList(Teams Team, AIBehaviour AI)
	{
		switch(Team)
		{
		case Teams.TEAM_A:
			for(int i = 0; i < TeamA_AI.Count; i++)
			{
				if (TeamA_AI[i].AI.Row == AI.Row && TeamA_AI[i].AI.Column == AI.Column)
				{
					TeamA_AI.Remove(TeamA_AI[i]);
					TeamACount--;
				}
			}
			break;
		case Teams.TEAM_B:
			for(int i = 0; i < TeamB_AI.Count; i++)
			{
				if (TeamB_AI[i].AI.Row == AI.Row && TeamB_AI[i].AI.Column == AI.Column)
				{
					TeamB_AI.Remove(TeamB_AI[i]);
					TeamBCount--;
				}
			}
			break;			
		}
	}

	/// <summary>
	/// Removes only the first attacker entry at the attacker's Row and Column, and lowers
	/// CurrentAttackers by one so the count stays in step with the list.
	/// </summary>
	public void DecreaseAttacker(AIBehaviour Attacker, AIBehaviour Defender)
	{
		for(int i = 0; i < Defender.AIAttackers.Count; i++)
		{
			if (Defender.AIAttackers[i].Row == Attacker.Row && Defender.AIAttackers[i].Column == Attacker.Column)
			{
				Defender.AIAttackers.Remove(Defender.AIAttackers[i]);
				Defender.CurrentAttackers--;
				break;
			}
		}
	}

	/// <summary>
	/// Searches the roster of the team opposing the given one, then tries to register the attacker
	/// on the chosen target. If the attacker is already listed on that target, null is returned
	/// instead of a repeat assignment.
	/// </summary>
	public Transform FindNearestTarget(Transform AIOrigin, Teams Team, AIBehaviour Attacker)
	{
		Transform ClosestTarget = null;
		Vector3 CurrentPos = AIOrigin.position;

		switch (Team)
		{
		case Teams.TEAM_A :
			ClosestTarget = SearchForTarget(TeamA_AI, TeamB_AI, CurrentPos, Attacker);
			break;
		case Teams.TEAM_B:
			ClosestTarget = SearchForTarget(TeamB_AI, TeamA_AI, CurrentPos, Attacker);
			break;
		}

		if (ClosestTarget != null){
			if (!CanAddToAttackerList(ClosestTarget, Attacker)) {
				ClosestTarget = null;
			}
		}

		return ClosestTarget;
	}

	/// <summary>
	/// Spreads attackers over targets in passes. Pass j accepts only targets with at most j current
	/// attackers and keeps the closest of them, and the first pass that finds a target ends the
	/// search. For example, if target X is at squared distance 4 with 2 attackers and Y is at 25
	/// with none, pass 0 returns Y. If every target has at least as many attackers as the attacking
	/// roster has units, null is returned.
	/// </summary>
	Transform SearchForTarget(List<AIBehaviours> Attackers, List<AIBehaviours> Targets, Vector3 CurrentPos, AIBehaviour Attacker)
	{
		Transform ClosestTarget = null;
		float Closest = Mathf.Infinity;

		for (var j = 0; j < Attackers.Count; j++)
		{
			for (var i = 0; i < Targets.Count; i++)
			{
				Vector3 Distance = Targets[i].AITransform.position - CurrentPos;
				float Targetdistance = Distance.sqrMagnitude;

				AIBehaviour TargetAI = Targets[i].AI;

				// Squared distance ranks targets in the same order as true distance, so no square
				// root is needed.
				if (Targetdistance < Closest && GetAttackersCount(TargetAI) <= j)
				{
					Closest = Targetdistance;
					ClosestTarget = Targets[i].AITransform;
				}
			}

			if (ClosestTarget != null)
				break;
		}

		return ClosestTarget;
	}

	int GetAttackersCount(AIBehaviour TargetAI)
	{
		return TargetAI.CurrentAttackers;
    }

	/// <summary>
	/// Adds the attacker to the target's list and points the attacker's TargetAI at the target. The
	/// containment check keeps one attacker from being counted twice on the same target.
	/// </summary>
	bool CanAddToAttackerList(Transform Target, AIBehaviour Attacker)
	{
		AIBehaviour TargetAI = Target.GetComponent<AIBehaviour>();

		if (!TargetAI.AIAttackers.Contains(Attacker))
		{
			TargetAI.AIAttackers.Add(Attacker);
			TargetAI.CurrentAttackers++;
			Attacker.TargetAI = TargetAI;
			return true;
		}

		return false;
	}
}
