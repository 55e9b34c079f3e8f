/*
 * Holds the prefab references assigned in the Unity inspector and hands them out through a
 * singleton. Tile prefabs are looked up by integer key. In Start, the two parallel serialized
 * lists, one of keys and one of objects, are combined into a dictionary, so GetTile works only
 * after Start has run. Most other members are plain getters. GetTreasureToken maps a TreasureType
 * to one of the four token prefabs.
 */
using garvoVo.Logic.INS.Model;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Prefabholder : zfMonoBehaviourSingleton<Prefabholder>
{
    /// <summary>
    /// Parallel to TileObject: the key at index i belongs to the prefab at index i.
    /// </summary>
    [SerializeField]
    List<int> TileKeys;

    [SerializeField]
    List<GameObject> TileObject;
    [SerializeField]
    private GameObject BerrySquare;
    [SerializeField]
    private GameObject NutSquare;
    [SerializeField]
    private GameObject MushroomSquare;
    [SerializeField]
    private GameObject FeatherSquare;

    [SerializeField]
    private GameObject BerrySquareMinimap;
    [SerializeField]
    private GameObject NutSquareMinimap;
    [SerializeField]
    private GameObject MushroomSquareMinimap;
    [SerializeField]
    private GameObject FeatherSquareMinimap;


    [SerializeField]
    private GameObject BerryToken;
    [SerializeField]
    private GameObject NutToken;
    [SerializeField]
    private GameObject MushroomToken;
    [SerializeField]
    private GameObject FeatherToken;

    [SerializeField]
    private GameObject TileContainer;

    [SerializeField]
    private GameObject GreenLeafParticleEffect;
    [SerializeField]
    private GameObject YellowLeafParticleEffect;
    [SerializeField]
    private GameObject RedLeafParticleEffect;
    [SerializeField]
    private GameObject AnimalParticleEffect;

    [SerializeField]
    private GameObject BlueLeaf;

    /// <summary>
    /// Unity does not serialize dictionaries, so this is filled only at runtime from the two lists
    /// in Start.
    /// </summary>
    [SerializeField]
    Dictionary<int, GameObject> Tiles = new Dictionary<int, GameObject>();

    void Start()
    {
        // The lists are paired by index, so a length mismatch stops Start before any tile is
        // registered.
        if (TileKeys.Count != TileObject.Count)
            throw new Exception("Wrong length");
        Tiles.Clear();
        for (int i = 0; i < TileKeys.Count; i++)
        {
            // If a key appears twice, the later prefab wins.
            Tiles[TileKeys[i]] = TileObject[i];
        }
    }

    public GameObject GetTile(int tileIndex)
    {
        // Throws KeyNotFoundException for a key that is not in TileKeys, including any call made
        // before Start has filled the dictionary.
        return Tiles[tileIndex];
    }

    public GameObject GetBerrySquare()
    {
        return BerrySquare;
    }

    public GameObject GetNutSquare()
    {
        return NutSquare;
    }

    public GameObject GetMushroomSquare()
    {
        return MushroomSquare;
    }

    public GameObject GetFeatherSquare()
    {
        return FeatherSquare;
    }

    public GameObject GetBerrySquareMinimap()
    {
        return BerrySquareMinimap;
    }

    public GameObject GetNutSquareMinimap()
    {
        return NutSquareMinimap;
    }

    public GameObject GetMushroomSquareMinimap()
    {
        return MushroomSquareMinimap;
    }

    public GameObject GetFeatherSquareMinimap()
    {
        return FeatherSquareMinimap;
    }

    public GameObject GetBerryToken()
    {
        return BerryToken;
    }

    public GameObject GetNutToken()
    {
        return NutToken;
    }

    public GameObject GetMushroomToken()
    {
        return MushroomToken;
    }

    public GameObject GetFeatherToken()
    {
        return FeatherToken;
    }

    public GameObject GetTreasureToken(TreasureType treasureType)
    {
        // Any value other than the four listed returns null.
        switch (treasureType)
        {
            case TreasureType.Berry:
                return BerryToken;
            case TreasureType.Nut:
                return NutToken;
            case TreasureType.Mushroom:
                return MushroomToken;
            case TreasureType.Feather:
                return FeatherToken;
            default:
                return null;
        }
    }

    public GameObject GetTileContainer()
    {
        return TileContainer;
    }

    public GameObject GetGreenLeafParticleEffect()
    {
        return GreenLeafParticleEffect;
    }

    public GameObject GetYellowLeafParticleEffect()
    {
        return YellowLeafParticleEffect;
    }

    public GameObject GetRedLeafParticleEffect()
    {
        return RedLeafParticleEffect;
    }

    public GameObject GetAnimalParticleEffect()
    {
        return AnimalParticleEffect;
    }

    public GameObject GetBlueLeaf()
    {
        return BlueLeaf;
    }
}
