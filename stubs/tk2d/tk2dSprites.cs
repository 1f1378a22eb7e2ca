// Stand-in for 2D Toolkit's sprites and sprite collections: state only, nothing is drawn.
using System;
using UnityEngine;

[Serializable]
public class tk2dSpriteDefinition
{
    public string name;
    public Vector2 texelSize = new Vector2(0.01f, 0.01f);
}

public class tk2dSpriteCollectionData : MonoBehaviour
{
    public tk2dSpriteDefinition[] spriteDefinitions = new tk2dSpriteDefinition[0];

    public int GetSpriteIdByName(string name)
    {
        for (int i = 0; i < spriteDefinitions.Length; i++)
        {
            if (spriteDefinitions[i] != null && spriteDefinitions[i].name == name)
                return i;
        }
        return -1;
    }

    public tk2dSpriteDefinition GetSpriteDefinition(string name)
    {
        int id = GetSpriteIdByName(name);
        return id < 0 ? null : spriteDefinitions[id];
    }

    /// <summary>
    /// Empty in this stub, so no texture is freed; 2D Toolkit unloads the collection's textures
    /// here.
    /// </summary>
    public void UnloadTextures()
    {
    }
}

public class tk2dSpriteCollection : MonoBehaviour
{
    public tk2dSpriteCollectionData spriteCollection;
}

public class tk2dSystem
{
    public static string CurrentPlatform { get; set; }
}

public class tk2dBaseSprite : MonoBehaviour
{
    // The local size the sprite reports, 1x1 unless its host sets another: there are no textures to measure.
    [field: SerializeField] public Vector3 PlaceholderSize { get; set; } = new Vector3(1f, 1f, 0f);

    // What 2D Toolkit serializes: the collection, sprite (here also a sprite unknown to it), color and order.
    [SerializeField] private int _spriteId;
    [SerializeField] private tk2dSpriteDefinition _unknown;

    [field: SerializeField] public tk2dSpriteCollectionData Collection { get; set; }
    [field: SerializeField] public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
    [field: SerializeField] public int SortingOrder { get; set; }

    public int spriteId
    {
        get { return _spriteId; }
        set { SetSprite(Collection, value); }
    }

    // A sprite whose id is not in its collection gets a blank definition (named after the
    // requested sprite when set by name).
    public tk2dSpriteDefinition CurrentSprite
    {
        get { return Known() ?? _unknown ?? (_unknown = new tk2dSpriteDefinition()); }
    }

    private tk2dSpriteDefinition Known()
    {
        tk2dSpriteDefinition[] defs = Collection != null ? Collection.spriteDefinitions : null;
        return defs != null && _spriteId >= 0 && _spriteId < defs.Length ? defs[_spriteId] : null;
    }

    public tk2dSpriteDefinition GetCurrentSpriteDef()
    {
        return CurrentSprite;
    }

    public int GetSpriteIdByName(string name)
    {
        return Collection != null ? Collection.GetSpriteIdByName(name) : -1;
    }

    public bool SetSprite(int newSpriteId)
    {
        return SetSprite(Collection, newSpriteId);
    }

    public bool SetSprite(string name)
    {
        return SetSprite(Collection, name);
    }

    public bool SetSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
    {
        Collection = newCollection;
        _spriteId = newSpriteId;
        _unknown = null;
        return Known() != null;
    }

    public bool SetSprite(tk2dSpriteCollectionData newCollection, string name)
    {
        int id = newCollection != null ? newCollection.GetSpriteIdByName(name) : -1;
        bool found = SetSprite(newCollection, id);
        if (!found)
            CurrentSprite.name = name;
        return found;
    }

    /// <summary>
    /// Empty in this stub, so nothing is rebuilt; in 2D Toolkit, Build rebuilds the sprite's mesh.
    /// </summary>
    public void Build()
    {
    }

    public Bounds GetBounds()
    {
        // Gives PlaceholderSize centred at the origin, whatever the sprite; in 2D Toolkit the
        // bounds come from the current sprite's mesh.
        return new Bounds(Vector3.zero, PlaceholderSize);
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
    public float borderLeft = 0.2f;
    public float borderRight = 0.2f;

    [field: SerializeField] public Vector2 dimensions { get; set; } = new Vector2(50f, 50f);
}

public class tk2dClippedSprite : tk2dBaseSprite
{
    [field: SerializeField] public Rect ClipRect { get; set; } = new Rect(0f, 0f, 1f, 1f);
}
