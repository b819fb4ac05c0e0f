/*
 * Recycles the masses that spinners drop. Start builds 1000 masses up front, parked off the map at
 * (-1200, -1000) with scale 0.4 and a random color from CollisionSystem's list, and stacks them.
 * SpawnDeadMass pops one, or builds a new one when the stack is empty, and the caller must place
 * it. AddDeadMassesToPool parks a mass and pushes it back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour
{
    public Stack<GameObj> deadEatables;
    public GameObject deadEatablePrefab;

    public static PoolManager instance;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        deadEatables = new Stack<GameObj>(1000);

        for (int i = 0; i < 1000; i++)
        {
            var go = Instantiate(deadEatablePrefab);

            // Transform is set first so that Sprite is cached and the Position and Scale setters
            // reach the transform before the color is applied.
            var deadMass = new GameObj
            {
                Transform = go.transform,
                Position = new Vector2(-1200, -1000),
                Scale = 0.4f
            };
            deadMass.Sprite.color = CollisionSystem.instance.staticEatableColors[Random.Range(0, CollisionSystem.instance.staticEatableColors.Count)];
            deadMass.objType = GameObjType.staticDeadObj;
            deadEatables.Push(deadMass);
        }
    }

    public GameObj SpawnDeadMass()
    {
        if (deadEatables.Count > 0)
        {
            // The most recently returned mass is handed out first.
            return deadEatables.Pop();
        }

        var go = Instantiate(deadEatablePrefab);

        return new GameObj
        {
            Transform = go.transform,
            Position = new Vector2(-1200, -1000),
            Scale = 0.4f,
            Sprite = { color = CollisionSystem.instance.staticEatableColors[Random.Range(0, CollisionSystem.instance.staticEatableColors.Count)] },
            objType = GameObjType.staticDeadObj
        };
    }

    public void AddDeadMassesToPool(GameObj go)
    {
        go.Position = new Vector2(-1200, -1000);
        deadEatables.Push(go);
    }
}
