/*
 * Holds the treasure type of a token game object, nothing else.
 */
using garvoVo.Logic.INS.Model;
using UnityEngine;

public class TreasureTokenGO : MonoBehaviour
{
    public TreasureType type;
}
