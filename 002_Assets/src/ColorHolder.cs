/*
 * Single shared holder for the inspector-set Tile3, Tile4, Tile5, animal and squirrel colors. The
 * fields are private and exposed only through getters.
 */
using UnityEngine;

public class ColorHolder : zfMonoBehaviourSingleton<ColorHolder>
{
    [SerializeField]
    Color Tile3Color;
    [SerializeField]
    Color Tile4Color;
    [SerializeField]
    Color Tile5Color;
    [SerializeField]
    Color AnimalColor;
    [SerializeField]
    Color SquirrelColor;

    public Color GetTile3Color()
    {
        return Tile3Color;
    }

    public Color GetTile4Color()
    {
        return Tile4Color;
    }

    public Color GetTile5Color()
    {
        return Tile5Color;
    }

    public Color GetAnimalColor()
    {
        return AnimalColor;
    }

    public Color GetSquirrelColor()
    {
        return SquirrelColor;
    }
}
