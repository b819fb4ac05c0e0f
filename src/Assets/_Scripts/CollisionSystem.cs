/*
 * Keeps a 100×100 grid of cell lists for eatable objects, indexed y*mapSize + x from truncated
 * coordinates. Start spawns 300 eatables into the grid. The checks compare every pair of players
 * by distance, and each player against the eatables in the 3×3 cells around it. Eaten regular
 * eatables respawn at a random spot; eaten dead masses go back to PoolManager. instance is set in
 * Start, so other scripts can use it only after that.
 */
using UnityEngine;
using System.Collections.Generic;

public class CollisionSystem : MonoBehaviour 
{
	public List<Color> staticEatableColors;

	public List<GameObj> staticEatables;

	public GameObject staticEatablePrefab;

	public static int mapSize= 100;

	/// <summary>
	/// One list per cell. An object must be removed from the cell of its current position before
	/// that position changes.
	/// </summary>
	public List<GameObj>[] map;

	public static CollisionSystem instance;

	void Start () 
	{
		instance = this;
		map = new List<GameObj>[mapSize * mapSize];

		for(int i = 0; i < mapSize * mapSize; i++)
			map[i] = new List<GameObj>();
		

		staticEatables = new List<GameObj>();

		for(int i = 0; i < 300; i++)
		{
			GameObject eatableGo = Instantiate(staticEatablePrefab);

			GameObj gameobj = new GameObj();

			gameobj.Transform = eatableGo.transform;

			gameobj.objType = GameObjType.staticEatable;

			gameobj.Scale = 0.4f;

			// The integer Random.Range gives whole coordinates 2–97, so each eatable sits exactly
			// on a cell corner.
			gameobj.Position = new Vector2(Random.Range(2, mapSize - 2), Random.Range(2, mapSize - 2));

			gameobj.Sprite.color = staticEatableColors[Random.Range(0, staticEatableColors.Count)];
		
			staticEatables.Add(gameobj);

			map[((int)gameobj.Position.y) * mapSize + (int)gameobj.Position.x].Add(gameobj);
		}
	}

	public void CheckPlayerCollisions(List<Player> players)
	{
		// Every ordered pair is visited, so each overlapping pair calls GetHit twice on each
		// player per check.
		for(int i = 0; i < players.Count; i++)
		{
			Player current = players[i];

			float x1 = current.Position.x;
			float y1 = current.Position.y;

			if(current.isDead)
				continue;

			for(int j = 0; j < players.Count; j++)
			{
				Player toOther = players[j];

				if(current == toOther || toOther.isDead)
					continue;

				float x2 = toOther.Position.x;
				float y2 = toOther.Position.y;

				float dx = x2 - x1;
				float dy = y2 - y1;

				// bodyScale is treated as a diameter, so this is the sum of the radii. For
				// example, two bodies of 3 overlap when their centres are less than 3 apart.
				float scale = (current.bodyScale + toOther.bodyScale) / 2;

				if(dx * dx + dy * dy < scale * scale)
				{
					Vector2 collisionVelocity = new Vector2(dx, dy);
				
					int currentRpm = (int)current.rpm;

					int toRpm = (int)toOther.rpm;

					// Each player gets a vector pointing away from the other, together with the
					// other's rpm truncated to an int.
					current.GetHit((-1) * collisionVelocity, toOther, toRpm);
					toOther.GetHit(collisionVelocity, current, currentRpm);
				}
			}
		}
	}

	public void CheckPlayerToStaticEatableCollision(List<Player> players)
	{
		for(int i = 0; i < players.Count; i++)
		{
			Player current = players[i];
		
			if(current.isDead)
				continue;

			float x1 = current.Position.x;
			float y1 = current.Position.y;

			// Only the player's own cell and the cells beside it are searched, clamped to the grid
			// edges.
			int minX = Mathf.Clamp((int) x1 - 1, 0, mapSize - 1);
			int maxX = Mathf.Clamp((int) x1 + 1, 0, mapSize - 1);
			int minY = Mathf.Clamp((int) y1 - 1, 0, mapSize - 1);
			int maxY = Mathf.Clamp((int) y1 + 1, 0, mapSize - 1);

			for(int x = minX; x <= maxX; x++)
			{
				for(int y = minY; y <= maxY; y++)
				{
					List<GameObj> eatables = map[y * mapSize + x];

					// Iterates backward because a hit removes the item from this same list.
					for(int j = eatables.Count - 1; j >= 0; j--)
					{
						GameObj eatable = eatables[j];

						float x2 = eatable.Position.x;
						float y2 = eatable.Position.y;
	
						float dx = x1 - x2;
						float dy = y1 - y2;

						float disSqr = dx * dx + dy * dy;

						float scale = (current.bodyScale + eatable.Scale) / 2;
						float radSqr = scale * scale;

						if(disSqr < radSqr)
						{
							// remove eatable from list and map
							map[((int)eatable.Position.y) * mapSize + (int) eatable.Position.x].Remove(eatable);

							staticEatables.Remove(eatable);

							if(eatable.objType == GameObjType.staticEatable)
							{
								// A regular eatable gives 1 rpm and is moved rather than
								// destroyed, so there are always 300 of them.
								current.EarnRPM(1);

								Vector2 newPos = new Vector2(Random.Range(2, mapSize - 2), Random.Range(2, mapSize - 2));

								eatable.Position = newPos;

								map[((int)newPos.y) * mapSize + (int) newPos.x].Add(eatable);

								staticEatables.Add(eatable);
							}
							else
							{
								// Any other type is treated as a dead mass: it gives 6 rpm and is
								// returned to the pool.
								current.EarnRPM(6);

								PoolManager.instance.AddDeadMassesToPool(eatable);
							}
						}
					}
				}
			}
		}
	}

	public void SpawnDeadMasses(int count, Vector2 centerPos, bool debug = false)
	{
		for(int i = 0; i < count; i ++)
		{
			GameObj deadMass = PoolManager.instance.SpawnDeadMass();

			// Scatters the masses within 4 units of the centre, clamped to 1–99 so the cell index
			// stays in range.
			Vector2 pos = Random.insideUnitCircle * 4;
			pos += centerPos;

			pos = new Vector2(Mathf.Clamp(pos.x, 1, mapSize - 1), Mathf.Clamp(pos.y, 1, mapSize - 1));

			deadMass.Position = pos;

			staticEatables.Add(deadMass);

			map[((int)pos.y) * mapSize + (int) pos.x].Add(deadMass);
		}
	}

	/// <summary>
	/// Appends the live cell lists themselves, not copies, for cells within size of the position.
	/// For example, size 3 gives up to 49 cells. It does not clear nearbys, so the caller must.
	/// </summary>
	public void GetNearbyObjects(Vector2 position, List<List<GameObj>> nearbys, int size)
	{
		int x = (int) position.x;
		int y = (int) position.y;

		int minX = Mathf.Clamp(x - size, 0, mapSize - 1);
		int maxX = Mathf.Clamp(x + size, 0, mapSize - 1);
		int minY = Mathf.Clamp(y - size, 0, mapSize - 1);
		int maxY = Mathf.Clamp(y + size, 0, mapSize - 1);

		for(int i= minX; i <= maxX; i++)
		{
			for(int j = minY; j <= maxY; j++)
			{
				nearbys.Add(map[j * mapSize + i]);
			}
		}
	}
}
