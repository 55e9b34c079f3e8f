using UnityEngine;

/// <summary>
/// Singleton that hands out serialized butterfly and flower sprites. Indexed getters pass the index
/// straight to their array, so an index outside the array throws IndexOutOfRangeException.
/// </summary>
public class SpriteHolder : zfMonoBehaviourSingleton<SpriteHolder>
{
    [SerializeField] private Sprite ButterflyBody;
    [SerializeField] private Sprite[] ButterflyWingLeft;
    [SerializeField] private Sprite[] ButterflyWingRight;
    [SerializeField] private Sprite[] Flower;

    public Sprite GetButterflyBody()
    {
        return this.ButterflyBody;
    }

    public Sprite GetButterflyWingLeft(int index)
    {
        return this.ButterflyWingLeft[index];
    }

    public Sprite GetButterflyWingRight(int index)
    {
        return this.ButterflyWingRight[index];
    }

    public Sprite GetFlower(int index)
    {
        return this.Flower[index];
    }
}
