/*
 * Keeps the treasure counter UI in step with a Game and animates treasure changes. UpdateContent
 * refreshes every player's counters, then sets the forbidden overlays and token draggability for
 * the player in PlayerInfos[0]. AddTreasures and RemoveTreasures play a punch tween at once and
 * change the shown number after a short delay. ExchangeTreasures and UseTreasure build on
 * RemoveTreasures and AddTreasures with timed token flights, and return promises that resolve when
 * the sequence is done. The tweens grid is shared state, so a new punch on a counter first
 * finishes the one still running.
 */
using System;
using System.Linq;
using garvoVo.Logic.INS.Model;
using UnityEngine;
using UnityEngine.UI;
using Promises;

public class TreasureCounterManager : zfMonoBehaviourSingleton<TreasureCounterManager> {


	/// <summary>
	/// Each Text array is indexed by player-info slot, and each entry's parent object is shown or
	/// hidden as a whole.
	/// </summary>
	public Text[] FeatherText;
	public Text[] MushroomText;
	public Text[] NutText;
	public Text[] BerryText;

	/// <summary>
	/// Images, Tokens, DisabledOverlays and ForbiddenOverlays are indexed by (int)TreasureType, so
	/// their order must match the treasure type order.
	/// </summary>
	public Transform[] Images;
	public Transform[] Tokens;
	public GameObject[] DisabledOverlays;
	public GameObject[] ForbiddenOverlays;
	
	/// <summary>
	/// Punch tweens by [player-info index, treasure type]; an index of 4 or more on either axis
	/// throws.
	/// </summary>
	GoTween[,] tweens = new GoTween[4,4];

    /// <summary>
    /// Clears and hides every counter row and hides every overlay. It drops the old tween
    /// references without stopping them, so any punch still in flight plays out untracked.
    /// </summary>
    public void InitTreasureCounter() {

        foreach (var c in FeatherText) {
        	c.text = string.Empty;
        	c.transform.parent.gameObject.SetActive(false);
        }

        foreach (var c in MushroomText) {
        	c.text = string.Empty;
        	c.transform.parent.gameObject.SetActive(false);
        }

        foreach (var c in NutText) {
        	c.text = string.Empty;
        	c.transform.parent.gameObject.SetActive(false);
        }

        foreach (var c in BerryText) {
        	c.text = string.Empty;
            c.transform.parent.gameObject.SetActive(false);
        }

        foreach (var c in DisabledOverlays) {
        	c.SetActive(false);
        }

        foreach (var c in ForbiddenOverlays) {
        	c.SetActive(false);
        }

        // A fresh grid means the next punch on any counter will not complete an earlier one.
        tweens = new GoTween[4,4];

	}

    public void UpdateContent(Game game) {

		// The position in this array is the Treasures index shown, so BerryText rows show
		// Treasures[0] and FeatherText rows show Treasures[3].
		var counters = new Text[][] { BerryText, NutText, MushroomText, FeatherText };

		for (int treasureTypeIndex = 0; treasureTypeIndex < 4; ++treasureTypeIndex) {
	        for (int i = 0; i < counters[treasureTypeIndex].Length; ++i) {
	        	// Slot i of each Text array belongs to PlayerInfos[i]; a null player hides that
	        	// row rather than leaving stale text.
	        	var player = zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[i].GetPlayer(game);
		        if (player == null) {
		        	counters[treasureTypeIndex][i].transform.parent.gameObject.SetActive(false);
		        	continue;
		        }
		        counters[treasureTypeIndex][i].transform.parent.gameObject.SetActive(true);
		        counters[treasureTypeIndex][i].text = player.Treasures[treasureTypeIndex].ToString();
	        }

	        // Dims the column when the player in PlayerInfos[0] holds none of that treasure; that
	        // player must resolve to non-null here.
	        DisabledOverlays[treasureTypeIndex].SetActive( 
	        	zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].GetPlayer(game).Treasures[treasureTypeIndex] == 0);
		}

        UpdateForbiddenState(game);


        UpdateDraggability(game);

    }

    /// <summary>
    /// Shows a forbidden overlay on each treasure the PlayerInfos[0] player cannot use right now,
    /// from the phase, whose input is awaited, turn flags and the tutorial gate.
    /// </summary>
    public void UpdateForbiddenState(Game game) {
    	var localPlayer = zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].GetPlayer(game);
        if (game.GamePhase == GamePhase.PlayerTurnPhase) {       
	    	// While input is awaited from this player, turn state adds limits. Berry is blocked at
	    	// 6 or more bag pieces; Berry and Nut are blocked after a mushroom until the player is
	    	// awaited for end of turn; Mushroom is blocked once one piece is placed and Feather
	    	// once two are.
	    	if (game.AwaitingInputFromPlayers.Contains(localPlayer.Id)) {
	        	ForbiddenOverlays[(int)TreasureType.Berry].SetActive(
	        		localPlayer.Treasures[(int)TreasureType.Berry] == 0 ||
	        		localPlayer.PiecesInBag.Count >= 6 ||
	        		(game.MushroomUsed && !game.AwaitingEndTurnFromPlayers.Contains(localPlayer.Id))
	        		||
	        		!zfMonoBehaviourSingleton<TutorialHelper>.Instance.IsTreasureUsageAllowed(TreasureType.Berry)
	        	);
	        	
	        	ForbiddenOverlays[(int)TreasureType.Nut].SetActive(
	        		localPlayer.Treasures[(int)TreasureType.Nut] == 0 ||
	        		(game.MushroomUsed && !game.AwaitingEndTurnFromPlayers.Contains(localPlayer.Id))
	        		||
	        		!zfMonoBehaviourSingleton<TutorialHelper>.Instance.IsTreasureUsageAllowed(TreasureType.Nut)
	        	);
	        	
	        	ForbiddenOverlays[(int)TreasureType.Mushroom].SetActive(
	        		localPlayer.Treasures[(int)TreasureType.Mushroom] == 0 ||
	        		game.Squirrel ||
	        		game.Placed >= 1||
	        		!zfMonoBehaviourSingleton<TutorialHelper>.Instance.IsTreasureUsageAllowed(TreasureType.Mushroom)
	        	);
	        	
	        	ForbiddenOverlays[(int)TreasureType.Feather].SetActive(
	        		localPlayer.Treasures[(int)TreasureType.Feather] == 0 ||
	        		game.Squirrel ||
	        		game.MushroomUsed ||
	        		!game.FeatherUsable||
	        		game.Placed >= 2||
	        		!zfMonoBehaviourSingleton<TutorialHelper>.Instance.IsTreasureUsageAllowed(TreasureType.Feather)
	        	);
	    	} else {
				  // Not awaited: only holding none, the bag limit for Berry and the tutorial gate
				  // apply.
				  ForbiddenOverlays[(int)TreasureType.Berry].SetActive(
	        		localPlayer.Treasures[(int)TreasureType.Berry] == 0 ||
	        		localPlayer.PiecesInBag.Count >= 6
	        		||
	        		!zfMonoBehaviourSingleton<TutorialHelper>.Instance.IsTreasureUsageAllowed(TreasureType.Berry)
	        	);
	        	
	        	ForbiddenOverlays[(int)TreasureType.Nut].SetActive(
	        		localPlayer.Treasures[(int)TreasureType.Nut] == 0 
	        		||
	        		!zfMonoBehaviourSingleton<TutorialHelper>.Instance.IsTreasureUsageAllowed(TreasureType.Nut)
	        	);
	        	
	        	ForbiddenOverlays[(int)TreasureType.Mushroom].SetActive(
	        		localPlayer.Treasures[(int)TreasureType.Mushroom] == 0 
	        		||
	        		!zfMonoBehaviourSingleton<TutorialHelper>.Instance.IsTreasureUsageAllowed(TreasureType.Mushroom)
	        	);
	        	
	        	ForbiddenOverlays[(int)TreasureType.Feather].SetActive(
	        		localPlayer.Treasures[(int)TreasureType.Feather] == 0 
	        		||
	        		!zfMonoBehaviourSingleton<TutorialHelper>.Instance.IsTreasureUsageAllowed(TreasureType.Feather)
	        	);
	    	}
	    } else {
        	// Outside PlayerTurnPhase Nut is the only treasure that can be left unforbidden.
        	ForbiddenOverlays[(int)TreasureType.Berry].SetActive(true);
        	ForbiddenOverlays[(int)TreasureType.Nut].SetActive(
        		localPlayer.Treasures[(int)TreasureType.Nut] == 0 ||
        		!zfMonoBehaviourSingleton<TutorialHelper>.Instance.IsTreasureUsageAllowed(TreasureType.Nut)
        	);
        	ForbiddenOverlays[(int)TreasureType.Mushroom].SetActive(true);
        	ForbiddenOverlays[(int)TreasureType.Feather].SetActive(true);
	    }
    }

    /// <summary>
    /// Tokens[i] is matched to Treasures[i] and (TreasureType)i. Only tokens that have a
    /// TreasureDragHandler somewhere under them are touched.
    /// </summary>
    public void UpdateDraggability(Game game) {
		for (int i = 0; i < Tokens.Length; ++i) {
	        if (Tokens[i].GetComponentInChildren<TreasureDragHandler>()) {
		    	// In the turn phase a token drags if the player holds one and the tutorial allows
		    	// either using it or exchanging it for the same type.
		    	if (game.GamePhase == GamePhase.PlayerTurnPhase) {
		        	Tokens[i].GetComponentInChildren<TreasureDragHandler>().SetDragable(
		        		zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].GetPlayer(game).Treasures[i] > 0 &&
		        		(zfMonoBehaviourSingleton<TutorialHelper>.Instance.IsTreasureUsageAllowed((TreasureType)i) || zfMonoBehaviourSingleton<TutorialHelper>.Instance.IsTreasureExchangeAllowed((TreasureType)i, (TreasureType)i))
		        	);
		        } else {
		        	// Outside the turn phase only Nut can drag, with the same count and usage
		        	// checks.
		        	Tokens[i].GetComponentInChildren<TreasureDragHandler>().SetDragable(
		        		i == (int)TreasureType.Nut &&
		        		zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].GetPlayer(game).Treasures[i] > 0 && zfMonoBehaviourSingleton<TutorialHelper>.Instance.IsTreasureUsageAllowed((TreasureType)i)
		        	);	
		        }
	        }
		}
    }

	/// <summary>
	/// Bumps one player's counter by value. The overlay and draggability come from the model's
	/// PlayerInfos[0] count, whatever playerId is, while the shown number is the old text plus
	/// value.
	/// </summary>
	public void AddTreasures(Guid playerId, TreasureType type, int value, Game game = null) {
		// With no game passed in, falls back to the current game from GameHolder.
		if (game == null) {
			game = GameHolder.Instance.GetCurrentGameData().Data;
		}
		DisabledOverlays[(int)type].SetActive(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].GetPlayer(game).Treasures[(int)type] == 0);

        if (Tokens[(int)type].GetComponentInChildren<TreasureDragHandler>()) {
	    	if (game.GamePhase == GamePhase.PlayerTurnPhase) {
	        	Tokens[(int)type].GetComponentInChildren<TreasureDragHandler>().SetDragable(
	        		zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].GetPlayer(game).Treasures[(int)type] > 0 &&
	        		(zfMonoBehaviourSingleton<TutorialHelper>.Instance.IsTreasureUsageAllowed(type) || zfMonoBehaviourSingleton<TutorialHelper>.Instance.IsTreasureExchangeAllowed(type, type))
	        	);
	        } else {
	        	Tokens[(int)type].GetComponentInChildren<TreasureDragHandler>().SetDragable(
	        		type == TreasureType.Nut &&
	        		zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].GetPlayer(game).Treasures[(int)type] > 0 &&
	        		zfMonoBehaviourSingleton<TutorialHelper>.Instance.IsTreasureUsageAllowed(type)
	        	);	
	        }
        }

		// Finishing a running punch first makes the new punch start from the settled scale instead
		// of stacking on a scale still in motion.
		if (tweens[zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfoIndex(playerId),(int)type] != null && 
			tweens[zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfoIndex(playerId),(int)type].state == GoTweenState.Running) {
			tweens[zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfoIndex(playerId),(int)type].complete();
		}
		// The punch lasts twice GUIMovementDuration and peaks at 1.5x.
		tweens[zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfoIndex(playerId),(int)type] = Go.to(
			zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfo(playerId).treasureCounters[(int)type].transform,
			zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration*2f,
			new GoTweenConfig()
				.setEaseType(GoEaseType.Punch)
				.scale(1.5f)
		);

		// The text changes 0.1 of GUIMovementDuration after the punch starts. When the callback
		// runs, the counter's Text must hold an integer, since the new value is parsed from it.
		Run.After(
			zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration*0.1f,
			()=> {
				var actualValue = int.Parse(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfo(playerId).treasureCounters[(int)type].GetComponentInChildren<Text>().text)+value;
				zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfo(playerId).treasureCounters[(int)type].GetComponentInChildren<Text>().text = actualValue.ToString();
				
				// treasureCountersExtras can be shorter than the type count; a mirror text is
				// written only where one exists for this type.
				if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfo(playerId).treasureCountersExtras.Length > (int)type) {
					zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfo(playerId).treasureCountersExtras[(int)type].text = actualValue.ToString();
				}
			}
		);
	}

	/// <summary>
	/// Mirror of AddTreasures: the punch peaks at 0.5x and value is subtracted from the shown text.
	/// </summary>
	public void RemoveTreasures(Guid playerId, TreasureType type, int value, Game game = null) {
		if (game == null) {
			game = GameHolder.Instance.GetCurrentGameData().Data;
		}
		DisabledOverlays[(int)type].SetActive(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].GetPlayer(game).Treasures[(int)type] == 0);

        if (Tokens[(int)type].GetComponentInChildren<TreasureDragHandler>()) {
	    	if (game.GamePhase == GamePhase.PlayerTurnPhase) {
	        	Tokens[(int)type].GetComponentInChildren<TreasureDragHandler>().SetDragable(
	        		zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].GetPlayer(game).Treasures[(int)type] > 0 &&
	        		(zfMonoBehaviourSingleton<TutorialHelper>.Instance.IsTreasureUsageAllowed(type) || zfMonoBehaviourSingleton<TutorialHelper>.Instance.IsTreasureExchangeAllowed(type, type))
	        	);
	        } else {
	        	Tokens[(int)type].GetComponentInChildren<TreasureDragHandler>().SetDragable(
	        		type == TreasureType.Nut &&
	        		zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.PlayerInfos[0].GetPlayer(game).Treasures[(int)type] > 0 &&
	        		zfMonoBehaviourSingleton<TutorialHelper>.Instance.IsTreasureUsageAllowed(type)
	        	);	
	        }
        }

		if (tweens[zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfoIndex(playerId),(int)type] != null && 
			tweens[zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfoIndex(playerId),(int)type].state == GoTweenState.Running) {
			tweens[zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfoIndex(playerId),(int)type].complete();
		}
		tweens[zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfoIndex(playerId),(int)type] = Go.to(
			zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfo(playerId).treasureCounters[(int)type].transform,
			zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration*2f,
			new GoTweenConfig()
				.setEaseType(GoEaseType.Punch)
				.scale(0.5f)
		);

		Run.After(
			zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration*0.1f,
			()=> {
				// If the text reads 1 and value is 1, this writes 0; negative results are written
				// as they are.
				var actualValue = int.Parse(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfo(playerId).treasureCounters[(int)type].GetComponentInChildren<Text>().text)-value;
				zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfo(playerId).treasureCounters[(int)type].GetComponentInChildren<Text>().text = actualValue.ToString();
				if (zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfo(playerId).treasureCountersExtras.Length > (int)type) {
					zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfo(playerId).treasureCountersExtras[(int)type].text = actualValue.ToString();
				}
			}
		);
	}

	/// <summary>
	/// Flies fromAmount tokens from one treasure slot to another, then adds toAmount to the target
	/// counter, and resolves the promise after a fixed delay.
	/// </summary>
	public Promise ExchangeTreasures(Guid playerId, TreasureType fromTreasureType, int fromAmount, TreasureType toTreasureType, int toAmount, Game game = null) {
		var def = new Deferred();
		if (game == null) {
			game = GameHolder.Instance.GetCurrentGameData().Data;
		}

		SoundManager.Instance.Play("TreasureExchange");
		// Token i leaves 0.25 of GUIMovementDuration times i after the call. With
		// GUIMovementDuration 1 and fromAmount 3, tokens leave at 0, 0.25 and 0.5, each taking one
		// from the counter as it departs.
		for (int i = 0; i < fromAmount; ++i) {
			// Each token is spawned at the source slot, sized 32x32, and moved to the shared
			// animation plane for its flight.
			var treasureToken = TrashMan.spawn(Prefabholder.Instance.GetTreasureToken(fromTreasureType), Vector3.zero, default(Quaternion));
			treasureToken.GetComponent<RectTransform>().sizeDelta = Vector3.one * 40 * 0.8f;
			treasureToken.transform.position = Tokens[(int)fromTreasureType].transform.position;
			treasureToken.transform.SetParent(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.AnimationPlane);
			treasureToken.transform.localScale = Vector3.one;
			Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration*0.25f*i, 
				()=>{
					RemoveTreasures(playerId, fromTreasureType, 1, game);
					Go.to(
						treasureToken.transform,
						zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration,
						new GoTweenConfig()
							.setEaseType(GoEaseType.QuadInOut)
							.positionPath(
								new GoSpline(new Vector3[] { treasureToken.transform.position, 
									treasureToken.transform.position + (Tokens[(int)toTreasureType].transform.position - treasureToken.transform.position) / 2 + transform.TransformVector(new Vector3(-100, 0, 0)), 
									Tokens[(int)toTreasureType].transform.position 
								})
							).onComplete(
								(onComplete1)=>{
										// Each token goes back to the pool at the end of its own
										// flight.
										TrashMan.despawn(treasureToken);
									}
							)
					);
				}
			);
		}

		for (int i = 0; i < toAmount; ++i) {			
			// The shared delay term uses integer division, and the per-token step uses float
			// division. With GUIMovementDuration 1, fromAmount 3 and toAmount 1, the single add
			// runs at 1 + 0.2 = 1.2. With fromAmount 2 and toAmount 3, 2/3 is 0, so the adds run
			// at 0.9, about 0.97 and about 1.03. When toAmount is 0 no adds run and nothing
			// divides.
			Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration + zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration*0.1f*(fromAmount/toAmount-1) + zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration*0.1f*fromAmount/toAmount*i, ()=>AddTreasures(playerId, toTreasureType, 1, game));
		}

		// The promise resolves at 2 GUIMovementDuration plus 0.1 per extra source token; with
		// fromAmount 3 and GUIMovementDuration 1, that is 2.2.
		Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration*2+ zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration*0.1f*(fromAmount-1), ()=>def.Resolve());

		return def.Promise();
	}


	/// <summary>
	/// Deducts amount at once and resolves after one GUIMovementDuration. RemoveTreasures gets no
	/// game here, so it fetches the current game itself even if one was passed in.
	/// </summary>
	public Promise UseTreasure(Guid playerId, TreasureType treasureType, int amount, Game game = null) {
		var def = new Deferred();
		if (game == null) {
			game = GameHolder.Instance.GetCurrentGameData().Data;
		}

		SoundManager.Instance.Play("TreasureUsed");
		RemoveTreasures(playerId, treasureType, amount);
		// A berry used by the selected local player gets no flight animation, only the counter
		// change and the delay.
		if (treasureType == TreasureType.Berry && zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.IsSelectedLocalPlayer(playerId)) {
			Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration,()=>def.Resolve());
		} else {
			var treasureToken = TrashMan.spawn(Prefabholder.Instance.GetTreasureToken(treasureType), Vector3.zero, default(Quaternion));
			treasureToken.GetComponent<RectTransform>().sizeDelta = Vector3.one * 40 * 0.8f;
			treasureToken.transform.position = Tokens[(int)treasureType].transform.position;
			
			treasureToken.transform.SetParent(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.AnimationPlane);
			treasureToken.transform.localScale = Vector3.one;
			// The bag opens for the flight and closes in the tween's completion, when the token is
			// returned to the pool.
			zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Bag.SetOpen(true);
			Go.to(
				treasureToken.transform,
				zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration,
				new GoTweenConfig()
					.setEaseType(GoEaseType.QuadInOut)
					.position(zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Bag.transform.position)
					.onComplete(
						(onComplete1)=>{
							zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.Bag.SetOpen(false);
							TrashMan.despawn(treasureToken);
						}
					)
			);
			// This timer has the same length as the flight, so the promise resolves close to when
			// the bag closes.
			Run.After(zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration,()=>def.Resolve());			
		}

		return def.Promise();
	}

	/// <summary>
	/// Plays a scale punch on one counter, sharing the tweens slot with Add/RemoveTreasures so the
	/// punches cannot overlap. factor sets the peak scale, for example 1.5 to grow or 0.5 to
	/// shrink.
	/// </summary>
	public void PunchTreasures(Guid playerId, TreasureType type, float factor, Game game = null) {
		if (game == null) {
			game = GameHolder.Instance.GetCurrentGameData().Data;
		}

		var index = zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfoIndex(playerId);
		if (tweens[index ,(int)type] != null && tweens[index,(int)type].state == GoTweenState.Running) {
			tweens[index,(int)type].complete();
		}

		tweens[index,(int)type] = Go.to(
			zfMonoBehaviourSingleton<MainGameScreenManager>.Instance.GetPlayerInfo(playerId).treasureCounters[(int)type].transform,
			zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration*2f,
			new GoTweenConfig()
				.setEaseType(GoEaseType.Punch)
				.scale(factor)
		);
	}



	/// <summary>
	/// Shakes a treasure's image sideways. It first finishes every tween on that image so the image
	/// returns to its resting position before the next shake.
	/// </summary>
	public void ShakeTreasures(TreasureType type, Game game = null) {
		if (game == null) {
			game = GameHolder.Instance.GetCurrentGameData().Data;
		}

		foreach(var tween in Go.tweensWithTarget(Images[(int)type], false)) {
			tween.complete();
		}
		// Punches the image 10 units along x from its current local position over one
		// GUIMovementDuration.
		Go.to(
			Images[(int)type],
			zfMonoBehaviourSingleton<ParameterHolder>.Instance.GUIMovementDuration,
			new GoTweenConfig()
				.setEaseType(GoEaseType.Punch)
				.localPosition(new Vector3(10, 0), true)
		);
	}
}
