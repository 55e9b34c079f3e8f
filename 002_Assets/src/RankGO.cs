/*
 * Shows one row of the final ranking: the trophy for the place, score, name, avatar, minimap, nut
 * and berry markers, a boot on the starting player and the rating change. UpdateContent fills the
 * row at once. AnimateScoring plays a timed reveal in multiples of ParameterHolder's
 * GUIMovementDuration and returns a promise that resolves when the reveal ends. AnimateTrophy
 * starts looping trophy, star and butterfly effects. InitRank aborts the stored repeating runs and
 * completes the trophy and star tweens before clearing the row for reuse.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using garvoVo.BaseLogic.Mechanics.ELO_Rating;
using garvoVo.Logic.INS.Model;
using MultiPromises;
using Promises;
using UnityEngine;
using UnityEngine.UI;

public class RankGO : MonoBehaviour {

    public ButterflyGO Butterfly;
    
    public GameObject[] trophies;
    
    public GameObject surrendered;

    public RectTransform Star;
    
    public Text score;
    
    public Text playerName;

    public RawImage avatar;

    public SmallProfileClicked avatarLink;
    
    public BoardGO minimap;
    
    public GameObject nuts;
    
    public GameObject berry;
    
    public GameObject shortArrow;
    
    public GameObject longArrow;
    
    public GameObject plus;

    public BootGO boot;

    public Text elo;

    public Guid PlayerId;

    /// <summary>
    /// Repeating timers started by AnimateTrophy, kept so InitRank can abort them.
    /// </summary>
    List<Run> runs = new List<Run>();

    /// <summary>
    /// Tweened by name through intProp("points"), so this property and its name must stay as they
    /// are.
    /// </summary>
    public int points {
        get;
        set;
    }

    public void InitRank() {
        foreach (Run run in runs) {
            run.Abort();
        }
        
        runs.Clear();
        
        foreach (GameObject trophy in trophies) {
            foreach (GoTween tween in Go.tweensWithTarget(trophy)) {
                tween.complete();
            }        
        }

        foreach (GoTween tween in Go.tweensWithTarget(Star)) {
            tween.complete();
        }
        
        Butterfly.GetComponentInChildren<Animator>(true).Play("Butterfly_Animation_Disabled");
        PlayerId = Guid.Empty;
        points = 0;
        score.text = string.Empty;
        playerName.text = string.Empty;
        avatar.texture = null;
        minimap.InitBoard();
        nuts.SetActive(false);
        berry.SetActive(false);
        shortArrow.SetActive(false);
        // The long arrow is the default, matching a player with no nuts.
        longArrow.SetActive(true);
        plus.SetActive(false);
        boot.Init();

        avatarLink.playerIndex = 0;

        elo.text = string.Empty;
        elo.color = Color.black;
    }

    public void UpdateContent(Guid playerId, int place, float score, garvoVo.Logic.INS.Model.Game game, bool showScore = true) {
        PlayerId = playerId;
        Player player = GetPlayer(game);

        // A negative score marks a surrender. With showScore false, neither the surrender mark, a
        // trophy nor the score is shown.
        this.surrendered.SetActive(score < 0 && showScore);
        for (int i = 0; i < trophies.Length; i++) {
            // place is zero-based and only its trophy is lit; for example, place 1 lights
            // trophies[1].
            trophies[i].SetActive(i == place && score >= 0 && showScore);
        }
        
        // The score is truncated to int, so 12.7 shows "12" and -3 shows "-".
        this.score.text = showScore ? ((int)score >= 0 ? "" + (int)score : "-") : string.Empty;
        playerName.text = player.Name;
        
        string imageUrl = player.ImageUrl;
        // A winning AI_0 player gets the happy avatar variant instead of its normal picture.
        if (place == 0 && score >= 0 && player.ImageUrl == "AI_0") {
            imageUrl = "AI_0_happy";
        }
        
        zfMonoBehaviourSingleton<ProfilePicsRepo>.Instance.GetProfilePic(imageUrl).Done(tuple => {
            avatar.texture = tuple.Item2;
        });
        minimap.UpdateContent(playerId, game);

        // The nut count feeds the nuts text and picks the short or long arrow. The berry count
        // only toggles the berry.
        nuts.GetComponentInChildren<Text>(true).text = player.Treasures[(int)TreasureType.Nut] + "";
        nuts.SetActive(player.Treasures[(int)TreasureType.Nut] > 0);
        berry.SetActive(player.Treasures[(int)TreasureType.Berry] > 0);
        shortArrow.SetActive(player.Treasures[(int)TreasureType.Nut] > 0);
        longArrow.SetActive(player.Treasures[(int)TreasureType.Nut] == 0);
        plus.SetActive(player.Treasures[(int)TreasureType.Nut] > 0);
        

        Butterfly.SetColor(game.PlayerGuidsSorted.IndexOf(PlayerId));

        // Only the first player in PlayerGuidsSorted gets the boot, though the boot's content is
        // updated on every row.
        boot.gameObject.SetActive(playerId == game.PlayerGuidsSorted[0]);
        boot.UpdateContent(game);

        avatarLink.playerIndex = game.PlayerGuidsSorted.IndexOf(PlayerId);
        
        // The rating change stays blank until UpdateELO fills it.
        elo.text = string.Empty;
        elo.color = Color.black;

    }

    public Promise AnimateScoring(int place, float score, garvoVo.Logic.INS.Model.Game game) {

        Deferred def = new Deferred();
        // An unbound row has nothing to animate and resolves at once.
        if (PlayerId == Guid.Empty) {
            return def.Resolve();
        }
        
        this.points = 0;
        var oldScorePos = this.score.transform.localPosition;
        
        // Timeline in units of D = GUIMovementDuration. At 0 the minimap punches and points count
        // up to at most 72 over 2D. At 2D the nuts punch and points go on to the full score. At 4D
        // the berry punches. At 6D the trophy or surrender mark appears, the trophy growing from
        // zero over 4D. At 10D the promise resolves. Example: a score of 80 reaches 72 at 2D and
        // 80 at 4D.
        Go.to(minimap.transform, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2, new GoTweenConfig().setEaseType(GoEaseType.Punch).scale(1.2f));
        
        if (score >= 0) {
            Go.to(this, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2, new GoTweenConfig().setEaseType(GoEaseType.ExpoOut).intProp("points", Math.Min((int) score, 72)).onUpdate(onUpdate1 => {
                // Each tween step copies the animated points into the score text.
                this.score.text = "" + this.points;
            }));

            Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2,
                () => {
                    Go.to(nuts.transform, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2,
                        new GoTweenConfig().setEaseType(GoEaseType.Punch).scale(1.5f));
                    Go.to(this, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2, new GoTweenConfig().setEaseType(GoEaseType.ExpoOut).intProp("points", (int) score).onUpdate(onUpdate1 => {
                        this.score.text = "" + this.points;
                    }));
                });

            Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 4, () => {
                Go.to(berry.transform, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 2,
                    new GoTweenConfig().setEaseType(GoEaseType.Punch).scale(1.5f));
            });
        } else {
            // A surrender skips the count and the nut and berry punches.
            this.score.text = "-";
        }
        
        Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 6, () => {
            this.surrendered.SetActive(score < 0);
            // Here the trophy shows for any non-negative score, whatever showScore was given to
            // UpdateContent.
            this.trophies[place].SetActive(score >= 0);
            this.trophies[place].transform.localScale = Vector3.zero;
            Go.to(trophies[place].transform, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 4, new GoTweenConfig().setEaseType(GoEaseType.ElasticOut).scale(1.0f));
        });
        
        Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 10, () => {
            def.Resolve();
        });
        
        return def.Promise();
    }

    /// <summary>
    /// index staggers the rows so their effects do not start together.
    /// </summary>
    public void AnimateTrophy(int place, int index, garvoVo.Logic.INS.Model.Game game) {
        Deferred def = new Deferred();
        
        Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 0.5f * index, () => {
            // The trophy swings between -(4-place)² and +(4-place)² degrees, so 16° for place 0
            // and 4° for place 2. Each swing takes (3 + place·2/7)·D.
            this.trophies[place].transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -(float)Math.Pow(4-place, 2)));
            Go.to(this.trophies[place].transform, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * (3 + (place * 2/7f)), new GoTweenConfig().setEaseType(GoEaseType.SineInOut).setIterations(-1, GoLoopType.PingPong).rotation(Quaternion.Euler(new Vector3(0, 0, (float)Math.Pow(4-place, 2)))));
            // Only the winner's star spins, looping a -90° turn every 4D.
            if (place == 0)
                Go.to(this.Star, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 4, new GoTweenConfig().setEaseType(GoEaseType.Linear).setIterations(-1, GoLoopType.RestartFromBeginning).localRotation(Quaternion.Euler(new Vector3(0, 0, -90))));
        });

        // With these arguments the punch first fires after (1.5·index + 18)·D and repeats every
        // 18·D. Its size grows with rank: 1.4 for place 0 and 1.1 for place 3.
        runs.Add(Run.Every(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * (1.5f * index + 18), zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 18, () => {
            Go.to(this.trophies[place].transform, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 4, new GoTweenConfig().setEaseType(GoEaseType.Punch).scale(1.0f + (4 - place) * 0.1f));
            if (place == 0)
                Go.to(this.Star, zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration, new GoTweenConfig().setEaseType(GoEaseType.SineInOut).setIterations(2, GoLoopType.PingPong).scale(1.0f));
        }));
        
        // Starts after (15 + 18·index)·D and repeats every 72·D, but only the winner's butterfly
        // plays anything.
        runs.Add(Run.Every(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * (15 + 18 * index), zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration * 72, () => {
            if(place == 0)
                Butterfly.GetComponentInChildren<Animator>(true).Play("Butterfly_Animation_Score");
        }));
    }

    public Player GetPlayer(garvoVo.Logic.INS.Model.Game game) {
        return (PlayerId == Guid.Empty)? null : game.Players[PlayerId];
    }

    public void OnShowBoardButtonClicked() {
       // Converts this row's PlayerId to the matching player panel index before asking the screen
       // manager to show that board.
       zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.OnShowBoardButtonClicked(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfoIndex(PlayerId));
    }

    public void UpdateELO(ELOMatchResult eloMatchResult)
    {
        // Shows the rating difference: a gain of 12 reads "▲ 12", no change reads "▲ 0" and a loss
        // of 5 reads "▼ 5", because the negative section of the format drops the minus sign.
        this.elo.text = (eloMatchResult.NewPlayerRank.PublicRating - eloMatchResult.CurrentPlayerRank.PublicRating).ToString("'▲ '0;'▼ '#");
        // Green for a gain or no change, red for a loss.
        if(eloMatchResult.NewPlayerRank.PublicRating >= eloMatchResult.CurrentPlayerRank.PublicRating) {
            this.elo.color = new Color(0.3f, 0.9f, 0.3f, 0.75f);
        } else {
            this.elo.color = new Color(0.9f, 0.3f, 0.3f, 0.75f);
        }
        
    }
}
