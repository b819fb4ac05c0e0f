/*
 * Holds a non-player map object whose position and scale follow an optional Unity transform.
 * Setting Transform caches its SpriteRenderer. The Position and Scale setters write through only
 * when a transform is set, so Transform must be assigned before them.
 */
using UnityEngine;

public class GameObj
{
    private Vector3 _position;
    private float _scale;
    public SpriteRenderer Sprite;
    public Color Color;
    public bool isDead;
    public GameObjType objType;
    private Transform _transform;

    public GameObj()
    {
        _position = Vector3.zero;
        objType = GameObjType.none;
        isDead = false;
    }

    public Transform Transform {
        get { return _transform; }
        set {
            _transform = value;
            if (_transform != null) Sprite = _transform.GetComponent<SpriteRenderer>();

        }
    }

    /// <summary>
    /// Stored as a Vector3 but set from a Vector2, so z is always 0.
    /// </summary>
    public Vector2 Position
    {
        get { return _position; }
        set
        {
            _position = value;
            if (Transform != null) Transform.position = _position;
        }
    }

    public float Scale {
        get { return _scale; }
        set
        {
            _scale = value;
            if (Transform != null) Transform.localScale = Vector3.one * _scale;
        }
    }

}

public enum GameObjType
{
    none, player, staticEatable, staticDeadObj, deadObj
}
