/*
 * Unity component that provides an INSTreeSearchAI through IAIObject. It builds the AI from four
 * inspector fields: Evolving, UseT, SecThinking and NodeThinking. The fields are read only at
 * Init, so later changes take effect only after forceinit or ResetInitialization and a new Init.
 * The player number and game arguments are not used.
 */
using UnityEngine;
using garvoVo.Logic.INS.Model;
using garvoVo.Logic.INS.AI;

public class TreeSearchAI : MonoBehaviour, IAIObject<IINSAI, Game>
{

    bool initialized = false;
    public IINSAI AI { get; private set; }

    public bool Evolving = false;
    public bool UseT = false;
    public float SecThinking = 0f;
    public int NodeThinking = 0;

    /// <summary>
    /// forceinit replaces an existing AI with one built from the current field values.
    /// </summary>
    public void Init(int playernumber, Game game, bool forceinit)
    {
        if (initialized && !forceinit)
            return;

        initialized = true;

        AI = new INSTreeSearchAI(Evolving, UseT, SecThinking, NodeThinking);
    }

    public void Init(int playernumber)
    {
        if (initialized)
        {
            return;
        }
        initialized = true;
        AI = new INSTreeSearchAI(Evolving, UseT, SecThinking, NodeThinking);
    }

    /// <summary>
    /// Makes the next Init build a new AI.
    /// </summary>
    public void ResetInitialization()
    {
        initialized = false;
    }
}
