/*
 * Turns on the menu background animator once the base intro reports completion.
 */
using garvoVo.Logic.INS.Model;
using UnityEngine;

public class IntroManager : IntroManagerBase<Game, Player, Statistics>
{
    public Animator MenuBackgroundAnimation;

    protected override void OnIntroCompleted()
    {
        MenuBackgroundAnimation.enabled = true;
    }
}
