using System;
using System.Collections;
using Assets._GarvoVoSharedScripts.BaseInterfaces;
using Assets._GarvoVoSharedScripts.Helpers;
using garvoVo.BaseLogic.BaseModel;
using UnityEngine;

/// <summary>
/// The intro shown at start. When it has played for IntroTime seconds, or is skipped, it opens
/// the menu; acceptcontinue is set from then on, and AfterStartAction runs once the menu is there.
/// </summary>
public abstract class IntroManagerBase<TGame, TPlayer, TStatistics> : zfMonoBehaviourSingleton<IntroManagerBase<TGame, TPlayer, TStatistics>>, IIntroManager
    where TGame : IBaseGame<TGame, TPlayer, TStatistics>
    where TPlayer : IBasePlayer<TPlayer, TStatistics>
    where TStatistics : IGameStatistics
{
    public float IntroTime = 3f;

    /// <summary>
    /// Set once the intro has ended and the menu has loaded.
    /// </summary>
    public bool acceptcontinue;

    public Action AfterStartAction;

    private bool skip;

    protected override void Awake()
    {
        base.Awake();
        BaseManagerHolder.IntroManager = this;
    }

    private IEnumerator Start()
    {
        // A skip takes effect on the next frame, so an AfterStartAction set right after SkipAll
        // still runs.
        for (float time = 0f; time < IntroTime && !skip; time += Time.deltaTime)
        {
            yield return null;
        }
        acceptcontinue = true;
        OnIntroCompleted();
        MenuScreenManagerBase<TGame, TPlayer, TStatistics>.Instance.FullyLoaded();
        if (AfterStartAction != null)
        {
            AfterStartAction();
        }
    }

    public void SkipAll()
    {
        skip = true;
    }

    protected virtual void OnIntroCompleted()
    {
    }
}
