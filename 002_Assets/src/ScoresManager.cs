/*
 * Singleton whose Init takes a game and a flag but does nothing.
 */
using garvoVo.Logic.INS.Model;
using UnityEngine;

public class ScoresManager : zfMonoBehaviourSingleton<ScoresManager>
{
    public void Init(Game data, bool b)
	{

	}
}
