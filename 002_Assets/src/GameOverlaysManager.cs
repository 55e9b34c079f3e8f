using System.Collections.Generic;
using garvoVo.BaseLogic.BaseModel;
using Promises;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The banners over the game screen: the players at the start and the player whose turn begins.
/// Each promise resolves when its banner is done.
/// </summary>
public abstract class GameOverlaysManager : zfMonoBehaviourSingleton<GameOverlaysManager>
{
    public Text[] StartPlayerNameTexts;
    public RawImage[] StartPlayerImages;
    public Text TurnPlayerNameText;
    public RawImage TurnPlayerImage;

    /// <summary>
    /// How long a banner stays, in multiples of twice the GUI movement duration.
    /// </summary>
    public float DisplayTime = 1f;

    public abstract Promise DoStartAnimation(List<IBasePlayerBase> players);

    public abstract Promise DoTurnAnimation(string playername, Texture playerimage);
}
