/*
 * Unity component that provides a garvoVo.Logic.INS.AI.RandomAI through IAIObject. Init creates
 * the instance only once. A new one is created when forceinit is true or after
 * ResetInitialization. The player number and game arguments are not read.
 */
using UnityEngine;
using garvoVo.Logic.INS.Model;
using garvoVo.Logic.INS.AI;

public class RandomAI : MonoBehaviour, IAIObject<IINSAI, Game>
{

    bool initialized = false;
    public IINSAI AI { get; private set; }

    /// <summary>
    /// forceinit rebuilds the AI even after an earlier Init.
    /// </summary>
    public void Init(int playernumber, Game game, bool forceinit)
    {
        if (initialized && !forceinit)
            return;

        initialized = true;

        AI = new garvoVo.Logic.INS.AI.RandomAI();
    }

    public void Init(int playernumber)
    {
        if (initialized)
        {
            return;
        }
        initialized = true;
        AI = new garvoVo.Logic.INS.AI.RandomAI();
    }

    /// <summary>
    /// Makes the next Init call create a fresh AI.
    /// </summary>
    public void ResetInitialization()
    {
        initialized = false;
    }
}
