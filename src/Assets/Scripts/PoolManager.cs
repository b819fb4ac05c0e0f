using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PoolManager : MonoBehaviour
{
    public Stack<GameObj> deadDeadEatables;
    public GameObject deadEatablePrefab;

    public static PoolManager instance;

    private void Awake()
    {
        instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        deadDeadEatables = new Stack<GameObj>(1000);

        for (int i = 0; i < 1000; i++)
        {
            var go = Instantiate(deadEatablePrefab);

            var r = new GameObj
            {
                Transform = go.transform,
                Position = new Vector2(-1200, -1000),
                Scale = 0.4f
            };
            r.Sprite.color = CollisionSystem.instance.staticEatableColors[Random.Range(0, CollisionSystem.instance.staticEatableColors.Count)];
            r.objType = GameObjType.staticDeadObj;
            deadDeadEatables.Push(r);
        }
    }

    public GameObj SpawnDeadMass()
    {
        if (deadDeadEatables.Count > 0)
        {
            var obj = deadDeadEatables.Pop();
            return obj;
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
        deadDeadEatables.Push(go);
    }
}
