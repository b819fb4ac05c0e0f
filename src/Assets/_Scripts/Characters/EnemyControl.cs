/*
 * Drives a computer-controlled player through three timer-gated decisions made every frame:
 * attack, escape and wander. MyUpdate runs them in that order. The shared flags onAttack and
 * onEscape keep them apart: attacking skips escape, escaping skips choosing a target, and either
 * flag skips wandering. While a target is held, every frame also steers toward it. Targets and
 * threats come from GetClosestPlayers, which scans GameManager.instance.allPlayers, and wandering
 * reads nearby grid cells from CollisionSystem.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyControl : Player 
{
	/// <summary>
	/// Countdown in seconds until the wander direction is chosen again; it is re-rolled to 1.5–3s
	/// each time it runs out.
	/// </summary>
	private float randomPointTime;
	private Vector3 randomPoint;

	/// <summary>
	/// Countdowns for the attack and escape decisions. They tick only inside their own decision
	/// methods.
	/// </summary>
	private float attackDecisionTime;
	private float escapeDecisionTime;

	/// <summary>
	/// Current target, or null. It is kept across decision ticks only while the firing branch holds
	/// it.
	/// </summary>
	private Player attackingPlayer;
	private bool onAttack;
	private bool onEscape;

	/// <summary>
	/// Reused buffer of grid cell lists. MakeMoveDecision clears it before each fill, because
	/// GetNearbyObjects only appends.
	/// </summary>
	List<List<GameObj>> nearObjects;

	private float TurnRate = 750;
	private float MoveDecay = 0.5f;

	public override void MyStart()
	{
		nearObjects = new List<List<GameObj>>();

		onAttack = false;
		onEscape = false;

		isDead = false;

		attackDecisionTime = UnityEngine.Random.Range(0.3f, 0.7f);
		escapeDecisionTime = UnityEngine.Random.Range(0.1f, 0.3f);

		// bodyScale is 3, and CollisionSystem uses it as a diameter, so the head is scaled to the
		// same size.
		bodyScale = 2 * 1.5f;
		rpm = startRPM;
		score = (int) rpm;
		killCount = 0;

		getHitTime = 0;

		headTransform.localScale = Vector3.one * bodyScale;

		// Starts with firing off, so a fresh enemy never fires on spawn.
		EndFireJoystick();

		base.MyStart();
	}

	public override void MyUpdate()
	{
		// Attack runs first so that the escape decision sees this frame's onAttack; the move
		// decision runs last and yields to both.
		MakeAttackDecision();

		MakeEscapeDecision();

		MakeMoveDecision();

		if(onAttack && attackingPlayer != null)
		{
			// Steers on every frame, not only on decision ticks, so the enemy keeps closing on a
			// target that moves.
			AddToMoveVector(attackingPlayer.Position - Position);
		}

		base.MyUpdate();
	}

	void MakeAttackDecision()
	{
		// Does nothing until the countdown reaches zero, then re-rolls it to 0.3–0.75s and
		// decides.
		if((attackDecisionTime -= Time.deltaTime) <= 0)
			attackDecisionTime = Random.Range(0.3f, 0.75f);
		else
			return;

		// Firing is stopped at every decision tick, so a burst lasts only until the next tick
		// unless the branch below starts it again.
		EndFireJoystick();

		if(onEscape)
			return;

		if(attackingPlayer != null)
		{
			float rpmDif = (rpm - attackingPlayer.rpm);

			// Fires when this enemy leads its current target by at least a random 100–199 (the
			// integer Range excludes 200). For example, rpm 500 against 350 gives a lead of 150,
			// which fires when the roll is at most 150. The next decision is then delayed 0.5–1s.
			if(rpmDif >= Random.Range(100, 200))
			{
				StartFireJoystick();
				attackDecisionTime = Random.Range(.5f, 1f);
				return;
			}
		}

		float radius = 5;
		// Considers up to 3 other players within 5 units.
		List<Player> closes = GetClosestPlayers(radius, 3);

		attackingPlayer = null;
		for(int i = 0; i < closes.Count; i++)
		{
			float otherRPM = closes[i].rpm;

			// A neighbour with no more than a quarter of this rpm becomes the target; if there are
			// several, the last one in the list wins. For example, rpm 400 targets any neighbour
			// at 100 or below.
			if(rpm >= otherRPM * 4)
			{
				attackingPlayer = closes[i];
			}
		}
	
		if(attackingPlayer != null)
		{
			onAttack = true;
		}
		else
		{
			// Falls back to the neighbour with the largest rpm lead, which must be at least 100.
			float maxRpmDif = 100;

			for(int i = 0; i < closes.Count; i++)
			{
				float otherRPM = closes[i].rpm;

				float rpmDif = rpm - otherRPM;

				if(rpmDif >= maxRpmDif)
				{
					maxRpmDif = rpmDif;
					attackingPlayer = closes[i];
				}
			}
		
			// Random.Range(1, 100) yields 1–99, and 49 of those are even, so the target is kept
			// just under half the time.
			if(attackingPlayer != null && Random.Range(1, 100) % 2 == 0)
				onAttack = true;
			else
			{
				onAttack = false;
				attackingPlayer = null;
			}
		}
	}

	void MakeEscapeDecision()
	{
		if((escapeDecisionTime -= Time.deltaTime) <= 0)
			escapeDecisionTime = Random.Range(0.1f, 0.3f);
		else
			return;

		// Cleared on every tick, so escaping lasts only while a threat is still found.
		onEscape = false;

		if(onAttack)
			return;

		float radius = 4;
		// Threats are searched within 4 units, a smaller radius than the attack search.
		List<Player> closes = GetClosestPlayers(radius, 3);

		// find stroger than me

		Vector2 moveVec = Vector2.zero;

		for(int i = 0; i < closes.Count; i++)
		{
			float otherRPM = closes[i].rpm;

			// A threat is any neighbour at least 30 rpm stronger. For example, rpm 200 flees from
			// 230 but not from 229.
			if(rpm <= (otherRPM - 30))
			{
				// Each term points away from one threat, and its length equals that threat's
				// distance.
				moveVec += Position - closes[i].Position;
			}
		}

		// If the away-vectors cancel out exactly, no escape is flagged.
		if(moveVec != Vector2.zero)
		{
			AddToMoveVector(moveVec);
			onEscape = true; 
		}
	}

	void MakeMoveDecision()
	{
		if(onAttack || onEscape)
			return;

		if((randomPointTime -= Time.deltaTime) <= 0)
			randomPointTime = Random.Range(1.5f, 3f);
		else
			return;

		nearObjects.Clear();
		// Scans cells up to 3 away from this enemy's own cell, a block of up to 7×7.
		CollisionSystem.instance.GetNearbyObjects(Position, nearObjects, 3);

		Vector2 moveVector = Vector2.zero;

		foreach(List<GameObj> list in nearObjects)
		{
			foreach(GameObj gameObj in list)
			{
				// Heads for the first dead-object mass found, in cell order.
				if(gameObj.objType == GameObjType.staticDeadObj)
				{
					moveVector = gameObj.Position - Position;
					break;
				}
			}

			if(moveVector != Vector2.zero)
				break;
		}

		if(moveVector == Vector2.zero)
			moveVector = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f));
		
		AddToMoveVector(moveVector);
	}

	public override void EarnKill ()
	{
		// Drops the target after a kill so that the next attack tick picks again.
		this.onAttack = false;
		attackingPlayer = null;

		base.EarnKill ();
	}

	/// <summary>
	/// Returns up to count other players within dist. Once the list is full, it sorts farthest
	/// first and replaces the first listed player that is farther than the new one. The returned
	/// order is not by distance.
	/// </summary>
	List<Player> GetClosestPlayers(float dist, int count)
	{
		List<Player> enemies = new List<Player>();

		for(int i = 0; i < GameManager.instance.allPlayers.Count; i++)
		{
			Player pl = GameManager.instance.allPlayers[i];

			// Skips this enemy itself by comparing PlayerID.
			if(pl.PlayerID == this.PlayerID)
				continue;

			float distance = (pl.Position - Position).magnitude;

			if(distance <= dist)
			{
				if(enemies.Count < count)
					enemies.Add(pl);
				else
				{
					// farthest first, so the one replaced is the farthest listed
					enemies.Sort((a, b) => (b.Position - Position).magnitude.CompareTo((a.Position - Position).magnitude));

					for(int j = 0; j < enemies.Count; j++)
					{
						float listedDistance = (enemies[j].Position - Position).magnitude;

						// For example, with listed distances 4, 3 and 2 and a new player at 2.5,
						// the player at 4 is removed and the new one is appended.
						if(enemies[j].PlayerID != pl.PlayerID && listedDistance > distance)
						{
							enemies.RemoveAt(j);
							enemies.Add(pl);
							break;
						}
					}
				}
			}
		}

		return enemies;
	}
}
