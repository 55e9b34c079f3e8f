/*
 * Specialises the menu base for this game's model types, supplies each new game with a time-based
 * random seed, and shows the border mask only while the menu is enabled.
 */
using System;
using garvoVo.BaseLogic;
using BaseModel = garvoVo.BaseLogic.BaseModel;
using garvoVo.Logic.INS.Model;
using UnityEngine;

public class MenuManager : MenuScreenManagerBase<Game, Player, Statistics>
{
    public GameObject AdditionalBackgrounds;

    public GameObject BorderMask;

    protected override void AdditionalSetup()
    {
    }

    protected override BaseModel.IAdditionalGameData CreateAdditionalGameData(bool stripped)
    {   //strip is currently not used, because the randomseed has to be same between the player clients
        return new INSAdditionalData
        {
            RandomSeed = (int)((DateTime.Now.Ticks - DateTime.Today.Ticks)/10000)
        };
    }

    protected override void LocalOrCustomGameStartedAnalytics(BaseModel.IAdditionalGameData addData, BaseModel.GameType gameType)
    {
    }

    void OnEnable()
    {
        // OnDisable hides this mask again.
        BorderMask.SetActive(true);
    }

    void OnDisable()
    {
        BorderMask.SetActive(false);
    }
}
