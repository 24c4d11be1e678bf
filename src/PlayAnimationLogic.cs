using System;
using UnityEngine;

/// <summary>
/// State machine for drill playback. LateUpdate runs the current state only while on is true, and
/// the public methods switch states from the GUI.
/// </summary>
public class PlayAnimationLogic : Singleton<PlayAnimationLogic> {

	// boolean on --> zeigt ob gesamter modus gerade aktiv ist
	private bool 						on;

	// aktenller Zustand des Player Animations Modus
	private PlayAnimationState			paStatus;

	// der alte Status den man vor inaktiv werden hinter sich hat
	private PlayAnimationState			oldStatus;

	// der status vor dem einfrieren der interaktion wird hier gespeichert
	private PlayAnimationState			beforeFreezeStatus;

	// referenz zum spielfeld skript
	private SpielfeldLogik 				spielfeldScript;

	//referenz zum input skript
	private InputHandler    			inputScript;

	// aktelle zeitangabe
	private float 						playTime;
	// Zeitangabe der Animation bzw: Dauer von Beginn bis Ende.
	private float 						maxTime;

	// script für time line
	private TimeLine    				timeLineScript;

	// referenz für textanzeige
	private TextMesh 					playTimeText;

	private bool 						timelineInit = false;

	// raycaster referencen für die Touch-Gesten
	ScreenTouchObjectHit tacticViewScreenTouchScript;
	ScreenTouchObjectHit tribuneViewScreenTouchScript;

	// referenz auf den spieler der selektiert wurde skript
	private Spieler selectedSpielerScript;

	// mit diesem flag wird festgelegt ob es eine firstPersonCam oder die thirdPersonCam ist die
	// von diesem skript von anderen übergeben wird zwecks spielerauswahl für firstPerson frage
	private bool 						trueFirst_falseThird;

	// zeit wärend der alle GUI's nicht bedienbar sind wenn die Persepective gewechselt wird und danach
	// wird das flag auf true durch die variable counter gesetzt
	private bool	gesturesAllowed;
	private float 	counter;

	// Die funktion wird zu beginn ausgeführt
	void Awake () {
		// init
		playTime 				= 	0.0f;
		maxTime 				= 	0.0f;
		// nur einmal
		inputScript				= 	Singleton<InputHandler>.Instance;
		spielfeldScript 		= 	Singleton<SpielfeldLogik>.Instance;

		// init the two touch Raycaster
		tacticViewScreenTouchScript = new ScreenTouchObjectHit("TaktikCam");
		tribuneViewScreenTouchScript = new ScreenTouchObjectHit("TribuneCam");

		// Sponsors start hidden whenever this component wakes.
		removeAllSponsors();
	}

	// mit dieser funktion kann die Referenz der TimeLine kontrolliert gesetzt werden.
	public void SetupTimeLineGUIReferences() {
		// das script component aus dem gameobject aus dem eingestellten view direkt übergeben
		timeLineScript  = 	transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath()
		                                    + "DRILL/PLAY_ANIMATION/PLAYBAR/TimeLine").gameObject.GetComponent<TimeLine>();
		// The paths depend on the current GUI mode, so this must run again whenever that mode
		// changes.
		playTimeText    = 	transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath()
		                                    + "DRILL/PLAY_ANIMATION/PLAYBAR/PlayTime/Text").GetComponent<TextMesh>();
		timelineInit = 	true;
    }

    // funktion um die ref. der time line zu bekommen ......................................wenn die funktion SetupTimeLineGUIReferences() schon ausgeführt wurde
    public TimeLine GetTimelineScript() {

        // Before SetupTimeLineGUIReferences has run this returns null, so callers must check.
        if (timelineInit)
        {
            return timeLineScript;
		}
        else {
            print("Achtung diese Variable wurde noch nicht initialisiert!");
		}
        return null;
	}

    // logik die nach allen updates ausgeführt wird
    void LateUpdate () {

        if (on) {
		switch (paStatus){

			// wird Ausgeführt wenn im ZOOM_VIEW
			case PlayAnimationState.ZOOM_VIEW:
			break;

			// wird Ausgeführt wenn verzögerung gesetzt ist wegen Perspektivwechsel
            case PlayAnimationState.INTERACTION_FREEZE:
			// While frozen after a perspective switch, gestures stay blocked and the counter does
			// not run.
			activateGesturesWithinASec(false);
			break;

			// wird Ausgeführt wenn im selectPlayer mode in taktik cam gegangen wird
			case PlayAnimationState.SELECT_PLAYER_FROM_TACTIC_CAM:
				if (inputScript.GetCurrentMouseEvent() == MouseEvent.CLICK_STARTED || inputScript.GetCurrentTouchEvent() == TouchEvent.TAP) {
					if (tacticViewScreenTouchScript.CheckIfRayHitSomething()){

						if (tacticViewScreenTouchScript.GetHitTransform().tag == "Spieler"){

							selectedSpielerScript = tacticViewScreenTouchScript.GetHitTransform().gameObject.GetComponent<Spieler>();

							if (trueFirst_falseThird) {
								// Camera 3 is used for the first-person view and camera 4 for the
								// third-person view. The flag was set by SetPlayerToSelect.
								Singleton<PlayAnimationGUI>.Instance.SwitchToCam(3);
								selectedSpielerScript.FirstPersonCamOn(true);
							} else {
								Singleton<PlayAnimationGUI>.Instance.SwitchToCam(4);
								selectedSpielerScript.ThirdPersonCamOn(true);
							}

							if (Singleton<CreatorControl>.Instance.MobileVersion) {
								Singleton<PlayAnimationGUI>.Instance.SetHelpText(Singleton<LanguageSetter>.Instance.GetLocalizator()
								                                                 .GetTranslationByKey("Creator_Mobile_Play_Help_Play"), false);
							} else {
								Singleton<PlayAnimationGUI>.Instance.SetHelpText(Singleton<LanguageSetter>.Instance.GetLocalizator()
								                                                 .GetTranslationByKey ("Creator_Play_Help_Play"), false);
							}

							// Go back to the state saved when selection began, so playback
							// position and button mode stay as they were.
							paStatus = oldStatus;
							// hinzugefügt,deaktiviert den cancel button wieder
							transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/CANCEL").gameObject.SetActive(false);

						}
					}
				}
				activateGesturesWithinASec(false);
				break;

			// wird Ausgeführt wenn im selectPlayer mode in tribüne cam gegangen wird
			case PlayAnimationState.SELECT_PLAYER_FROM_TRIBUNE_CAM:
				if (inputScript.GetCurrentMouseEvent() == MouseEvent.CLICK_STARTED || inputScript.GetCurrentTouchEvent() == TouchEvent.TAP) {
					if (tribuneViewScreenTouchScript.CheckIfRayHitSomething()){

						if (tribuneViewScreenTouchScript.GetHitTransform().tag == "Spieler"){

							selectedSpielerScript = tribuneViewScreenTouchScript.GetHitTransform().gameObject.GetComponent<Spieler>();

							if (trueFirst_falseThird) {
								Singleton<PlayAnimationGUI>.Instance.SwitchToCam(3);
								selectedSpielerScript.FirstPersonCamOn(true);
							} else {
								Singleton<PlayAnimationGUI>.Instance.SwitchToCam(4);
								selectedSpielerScript.ThirdPersonCamOn(true);
							}

							if (Singleton<CreatorControl>.Instance.MobileVersion) {
								Singleton<PlayAnimationGUI>.Instance.SetHelpText(Singleton<LanguageSetter>.Instance.GetLocalizator()
								                                                 .GetTranslationByKey("Creator_Mobile_Play_Help_Play"), false);
							} else {
								Singleton<PlayAnimationGUI>.Instance.SetHelpText(Singleton<LanguageSetter>.Instance.GetLocalizator()
								                                                 .GetTranslationByKey ("Creator_Play_Help_Play"), false);
							}

							paStatus = oldStatus;
							// hinzugefügt,deaktiviert den cancel button wieder
							transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/SET/PA_PERSPECTIVES/CANCEL").gameObject.SetActive(false);

						}
					}
				}
				activateGesturesWithinASec(false);
				break;

			// im selectPath mode in eine der beiden cams gehen und den Player auswählen für richtigen path
			case PlayAnimationState.SELECT_PLAYER_FOR_PATHS:
				if (inputScript.GetCurrentMouseEvent() == MouseEvent.CLICK_STARTED || inputScript.GetCurrentTouchEvent() == TouchEvent.TAP) {
					// Rays are cast only from the camera that is active: 1 uses the tactic
					// raycaster and 2 the tribune one.
					if (Singleton<PlayAnimationGUI>.Instance.GetActiveCam() == 1) {
						if (tacticViewScreenTouchScript.CheckIfRayHitSomething()){
							if (tacticViewScreenTouchScript.GetHitTransform().tag == "Spieler"){
								spielfeldScript.IconsUndNotationenEinOderAusblendenFuer(tacticViewScreenTouchScript.GetHitTransform().gameObject.GetComponent<Spieler>().GetSpielerID());
							}
						}
					} else if (Singleton<PlayAnimationGUI>.Instance.GetActiveCam() == 2) {
						if (tribuneViewScreenTouchScript.CheckIfRayHitSomething()){
							if (tribuneViewScreenTouchScript.GetHitTransform().tag == "Spieler"){
								spielfeldScript.IconsUndNotationenEinOderAusblendenFuer(tribuneViewScreenTouchScript.GetHitTransform().gameObject.GetComponent<Spieler>().GetSpielerID());
							}
						}
					} else {
						print ("darf nicht vorkommen!");
					}
				}
				activateGesturesWithinASec(false);
				break;

			// im State play
			case PlayAnimationState.PLAY:
				// The keyboard play key or a double tap toggles play and pause through the same
				// path as the button.
				if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.PLAY || inputScript.GetCurrentTouchEvent() == TouchEvent.DOUBLE_TAP) {
					PlayButton_Select();
				} else {
					playTime += Time.deltaTime;

					if (playTime < maxTime) {
						spielfeldScript.BewegeAlleSpielerZurZeitUndFuehreEventAusFallsDa(playTime);
						spielfeldScript.BewegeAlleFreienPucks(playTime);
						spielfeldScript.AlleDrawingsBlendenNachTiming(playTime);
						timeLineScript.UpdateSliderDistanceAufMaxZeit(playTime);
					} else {
						// Clamp to maxTime and apply that time once more, so every player ends
						// exactly on its final position even if the last frame overshoots. For
						// example, 11.99 + 0.02 becomes 12.0.
						playTime = maxTime;
						spielfeldScript.BewegeAlleSpielerZurZeitUndFuehreEventAusFallsDa(playTime);
						spielfeldScript.BewegeAlleFreienPucks(playTime);
						spielfeldScript.AlleDrawingsBlendenNachTiming(playTime);
						timeLineScript.UpdateSliderDistanceAufMaxZeit(playTime);
						paStatus = PlayAnimationState.END;
						Singleton<PlayAnimationGUI>.Instance.SwitchPlayButton(PlayButtonMode.REWIND);
						// Reaching the end while recording switches the mic off through the GUI,
						// which ends the recording together with the animation.
						if (Singleton<PlayAnimationGUI>.Instance.GetMicOn()){
							Singleton<PlayAnimationGUI>.Instance.MicOn_Select();
						}
					}
					// Shown with two decimals, for example 3.14159 is shown as "3.14".
					playTimeText.text = playTime.ToString("0.00");
					activateGesturesWithinASec(true);
				}
				break;

			// im State play pause, start oder END
			case PlayAnimationState.PAUSE:
			case PlayAnimationState.START:
			case PlayAnimationState.END:
				if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.PLAY || inputScript.GetCurrentTouchEvent() == TouchEvent.DOUBLE_TAP) {
					PlayButton_Select();
				} else if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.REWIND) {
					SetzePlayerAufStart ();
				} else if(inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.HIDE_GUI) {
					Singleton<PlayAnimationGUI>.Instance.Hide_Gui_ExternalFuntion();
				} else {
					// Keys mean different things depending on free-fly mode. Option_1 picks
					// sponsor variant 1 outside free-fly, but inside free-fly it calls
					// ActivateFreeFlyMode(true).
					if (!Singleton<TribuneKamera>.Instance.GetFreeFlyModeOn()) {
						if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.FREE_FLY_MODE) {
							Singleton<TribuneKamera>.Instance.ActivateFreeFlyMode(true);
						} else if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.Option_0) {
							switchToSponsorVariant(0);
						} else if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.Option_1) {
							switchToSponsorVariant(1);
						} else {
							activateGesturesWithinASec(true);
						}
					} else {
						if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.FREE_FLY_MODE) {
							Singleton<TribuneKamera>.Instance.DeactivateFreeFlyMode();
						} else if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.Option_1) {
							Singleton<TribuneKamera>.Instance.ActivateFreeFlyMode(true);
						} else if (inputScript.GetCurrentKeyboardEvent() == KeyboardEvent.Option_2) {
							Singleton<TribuneKamera>.Instance.ActivateFreeFlyMode(false);
						} else {
							activateGesturesWithinASec(true);
						}
					}
				}
				break;

			// im State slider move
			case PlayAnimationState.SLIDER_MOVE:
				spielfeldScript.BewegeAlleSpielerZurZeitUndFuehreEventAusFallsDa(playTime);
				spielfeldScript.BewegeAlleFreienPucks(playTime);
				spielfeldScript.AlleDrawingsBlendenNachTiming(playTime);
				// SLIDER_MOVE lasts a single frame: positions, pucks and drawings are applied once
				// for the new playTime, then the mode always falls back to PAUSE.
				paStatus = PlayAnimationState.PAUSE;
				Singleton<PlayAnimationGUI>.Instance.SwitchPlayButton(PlayButtonMode.PLAY);
				activateGesturesWithinASec(false);
				break;

			default:
			break;
		}
		}
    }

    // funktion um die sponsoren und eiskokarden zu drehen von links nach rechts links
    private void rotateAllIceLogosAndSponsors(bool toTheRight) {
        if (toTheRight)
        {
            // Logo and both ice sponsors turn together by 90 degrees around the y axis, so they
            // stay aligned with each other.
            Singleton<CreatorGUI>.Instance.Logo.transform.localEulerAngles      += new Vector3(0, 90, 0);
            Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Eis/Links").localEulerAngles += new Vector3(0, 90, 0);
            Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Eis/Rechts").localEulerAngles += new Vector3(0, 90, 0);

        }
        else {
            Singleton<CreatorGUI>.Instance.Logo.transform.localEulerAngles      -= new Vector3(0, 90, 0);
            Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Eis/Links").localEulerAngles -= new Vector3(0, 90, 0);
            Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Eis/Rechts").localEulerAngles -= new Vector3(0, 90, 0);
        }
	}

    // funktion um alle vorhandenen dieser alle werbe träger in der getmode zu entfernen
    private void removeAllSponsors() {

        // Enumerating the returned Transform walks its direct children. Nodes with children are
        // searched recursively, and leaves with a Renderer are hidden.
        foreach (Transform tr in Singleton<CreatorGUI>.Instance.Sponsoren.GetComponentInChildren<Transform>()) {
            if (tr.childCount > 0) {
                digDeeperOrSetRenderer(tr, false);
            } else if(tr.GetComponent<Renderer>() != null) {
                tr.GetComponent<Renderer>().enabled = false;
            }
        }
	}



    /// <summary>
    /// Recursive walk that sets the enabled flag of every leaf Renderer below parTr. Nodes that
    /// have children are not changed themselves.
    /// </summary>
    private void digDeeperOrSetRenderer(Transform parTr, bool parBool) {
        foreach (Transform tr in parTr.GetComponentInChildren<Transform>()) {
            if (tr.childCount > 0) {
                digDeeperOrSetRenderer(tr, parBool);
            } else if(tr.GetComponent<Renderer>() != null) {
                tr.GetComponent<Renderer>().enabled = parBool;
            }
        }
	}

    // funktion um die möglichen variationen von sponsoren zu wechselen
	private void switchToSponsorVariant(short par) {

        // All boards are hidden first so variants never stack. Variant 0 therefore leaves every
        // board hidden.
        removeAllSponsors();

        if (par == 0) {
        } else if (par == 1) {
			Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Banden/RechtsOben1").GetComponent<Renderer>().enabled = true;
			Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Banden/RechtsOben2").GetComponent<Renderer>().enabled = true;
			Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Banden/RechtsMitte1").GetComponent<Renderer>().enabled = true;
            Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Banden/RechtsMitte2").GetComponent<Renderer>().enabled = true;
			Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Banden/RechtsUnten1").GetComponent<Renderer>().enabled = true;
			Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Banden/RechtsUnten2").GetComponent<Renderer>().enabled = true;

			Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Banden/LinksOben1").GetComponent<Renderer>().enabled = true;
			Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Banden/LinksOben2").GetComponent<Renderer>().enabled = true;
			Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Banden/LinksMitte1").GetComponent<Renderer>().enabled = true;
			Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Banden/LinksMitte2").GetComponent<Renderer>().enabled = true;
			Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Banden/LinksUnten1").GetComponent<Renderer>().enabled = true;
			Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Banden/LinksUnten2").GetComponent<Renderer>().enabled = true;

			Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Eis/Rechts").GetComponent<Renderer>().enabled = true;
			Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Eis/Links").GetComponent<Renderer>().enabled = true;

			Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Netz/Rechts").GetComponent<Renderer>().enabled = true;
			Singleton<CreatorGUI>.Instance.Sponsoren.transform.Find("Netz/Links").GetComponent<Renderer>().enabled = true;

        } else {
            Debug.Log("Achtung, dieser case wurde nicht berücksichtigt!");
        }
	}

	// funktion um alle gesten für einen zeitraum frei zu geben nach einem kamera perspective wechsel
	// das verzögert alles um eine halbe sek damit es homogen erscheint
	// es sei denn es kommt von extern mit dem par true
    private void activateGesturesWithinASec(bool par) {
		// Gestures are enabled only after playback-type frames have summed to 0.5 s of deltaTime
		// (about 30 frames at 60 fps). Passing false resets the counter only if gestures were
		// allowed, so repeated false calls keep the counter at 0.
		if (par) {
			if (!gesturesAllowed) {
				if (counter < 0.5f) {
					counter += Time.deltaTime;
				} else {
					gesturesAllowed = true;
				}
			}
		} else {
			if (gesturesAllowed == true) {
				gesturesAllowed = false;
				counter = 0.0f;
			}
		}
	}

	// funktion zum bewegen der timeline(wird nur übergeben wenn movement beendet ist--statemachine bei sonst)
	public void Touched_Slider(float sliderPart) {

		// Audio commentary is paused before scrubbing so it cannot keep running at the old
		// position.
		if (Singleton<CreatorControl>.Instance.GetComponent<AudioSource>().isPlaying) {
			Singleton<AudioComment>.Instance.PausePlay();
		}

		// While the mic is on, slider input is ignored entirely, so the time base of a running
		// recording is never shifted.
		if (!Singleton<PlayAnimationGUI>.Instance.GetMicOn()) {
			// Slider position is a fraction of the whole drill: with maxTime 12.0 and sliderPart
			// 0.5 the target is 6.0 seconds. Differences up to 0.001 s count as no move, so a
			// release without dragging does not re-apply the scene.
			float targetTime = maxTime * sliderPart;
			if (Math.Abs(targetTime - playTime) > 0.001f) {
				playTime = targetTime;
				paStatus = PlayAnimationState.SLIDER_MOVE;
			} else {

				// The slider did not move. A fraction of 1.0 or more means it sits at the end, so
				// END and the rewind button are shown instead of PAUSE.
				if (sliderPart < 1.0f) {
					paStatus = PlayAnimationState.PAUSE;
				} else {
					paStatus = PlayAnimationState.END;
					Singleton<PlayAnimationGUI>.Instance.SwitchPlayButton(PlayButtonMode.REWIND);
				}
			}
			playTimeText.text = playTime.ToString("0.00");
		}
	}

	// funktion um von button pause, rewind, play zu switchen
	public void PlayButton_Select() {

		switch (paStatus) {
			case PlayAnimationState.START:
				if (Singleton<PlayAnimationGUI>.Instance.GetMicOn()) {
					// Mute is lifted before recording starts.
					if (Singleton<CreatorGUI>.Instance.GetMuteOn()) {
						Singleton<CreatorGUI>.Instance.SetMuteOn(false);
					}
					// The recording length is rounded up to whole seconds, so a 12.3 s drill
					// records for 13 s.
					Singleton<AudioComment>.Instance.StartRecording(Mathf.CeilToInt(maxTime));
					Singleton<PlayAnimationGUI>.Instance.SwitchPlayButton(PlayButtonMode.RECORDING);
				} else {
					Singleton<AudioComment>.Instance.PlayAudioFrom(0.0f);
					Singleton<PlayAnimationGUI>.Instance.SwitchPlayButton(PlayButtonMode.PAUSE);
				}
				paStatus = PlayAnimationState.PLAY;
				break;

			case PlayAnimationState.PAUSE:
				Singleton<PlayAnimationGUI>.Instance.SwitchPlayButton(PlayButtonMode.PAUSE);
				Singleton<AudioComment>.Instance.PlayAudioFrom(playTime);
				paStatus = PlayAnimationState.PLAY;
				break;

			case PlayAnimationState.PLAY:
				// Pressing play during a recording stops it. The scene is rewound to the start and
				// the mic is toggled off.
				if (Singleton<PlayAnimationGUI>.Instance.GetMicOn()) {
					SetzePlayerAufStart();
					Singleton<PlayAnimationGUI>.Instance.MicOn_Select();
				} else {
					Singleton<PlayAnimationGUI>.Instance.SwitchPlayButton(PlayButtonMode.PLAY);
					Singleton<AudioComment>.Instance.PausePlay();
					paStatus = PlayAnimationState.PAUSE;
				}
				break;

			case PlayAnimationState.END:
				SetzePlayerAufStart();
				break;

			default:
				print ("achtung, dieser status wurde noch nicht berücksichtigt");
				break;
		}
	}

	// funktion um alles auf start einstellungen zu setzen
	public void SetzePlayerAufStart() {
		// The slider, scene and text are all reset together to time 0 and the START state. Audio
		// is not touched here.
		playTime = 0.0f;
		timeLineScript.UpdateSliderDistanceAufMaxZeit(playTime);
		spielfeldScript.SetzeAllesAufStart();
		paStatus = PlayAnimationState.START;
		Singleton<PlayAnimationGUI>.Instance.SwitchPlayButton(PlayButtonMode.PLAY);
		playTimeText.text = playTime.ToString("0.00");
	}

	// funktion um alle nötigen änderungen zum switchen zu starten und zum inital zustand zurückzusetzen
	public void SetOn(bool par) {

        Singleton<PlayAnimationGUI>.Instance.InitGUIToDefault();
		spielfeldScript.IniziereAlleSpielerAnimationen(par);
		spielfeldScript.SetAllePucksAufPlay(par);
		spielfeldScript.AktiviereAlleDrawings(!par);
		spielfeldScript.AlleIconsUndNotationenEinblenden(!par);

		if (par) {
			spielfeldScript.AlleSpielerBlickeVerhaltenAufPlay(true);
			spielfeldScript.AlleEventIconsAufBold(false);
			spielfeldScript.AlleDrawingsBlendenNachTiming(0.0f);
			playTime = 0.0f;
			// maxTime must be recalculated before it is read, otherwise an earlier drill length
			// would drive the timeline.
			spielfeldScript.ReCalculateMaxZeitAllerSpielerPucksUndDrawings();
			maxTime = spielfeldScript.GetMaxZeit();
			spielfeldScript.SetzeAllesAufStart();
			Singleton<PlayAnimationGUI>.Instance.SwitchPlayButton(PlayButtonMode.PLAY);
			paStatus = PlayAnimationState.START;
			timeLineScript.UpdateSliderDistanceAufMaxZeit(0.0f);
			// The maximum time is shown with one decimal, while the play time uses two.
			transform.Find(Singleton<CreatorGUI>.Instance.GetGuiModePath() + "DRILL/PLAY_ANIMATION/PLAYBAR/MaxTime/Text").GetComponent<TextMesh>().text = maxTime.ToString("0.0");
			playTimeText.text = playTime.ToString("0.00");
		} else {
			// The mic is cancelled when leaving the mode only on non-mobile builds.
			if (!Singleton<CreatorControl>.Instance.MobileVersion) {
				Singleton<PlayAnimationGUI>.Instance.MicCancel_Select();
			}
		}

        // on is set last, so LateUpdate does no playback work while the mode is still being set up
        // or torn down.
        on = par;
	}

	// funktion zum selektieren der spieler
	public void SetSeletctPlayerPathsStatus(bool par) {

        // A running playback is paused first. With the mic off this leaves PAUSE, and with the mic
        // on START, so oldStatus is never PLAY.
        if (paStatus == PlayAnimationState.PLAY) {
            PlayButton_Select();
        }

		if (par) {
			oldStatus = paStatus;
			paStatus = PlayAnimationState.SELECT_PLAYER_FOR_PATHS;
		} else {
			paStatus = oldStatus;
		}
	}

	// funktion um etwas zu play oder pause zu switchen
	public void PauseIfPlaying() {
		if (paStatus == PlayAnimationState.PLAY) {
			PlayButton_Select();
		}
    }

	// funktion um aus player selection status oder aus selection zu startn und nach selection zurückzugehen
	public void SetPlayerToSelect(bool par, bool firstOrThird, bool fromTactic) {

		if (paStatus == PlayAnimationState.PLAY) {
			PlayButton_Select();
		}

		if (par) {
			oldStatus = paStatus;
			if (fromTactic) {
				paStatus = PlayAnimationState.SELECT_PLAYER_FROM_TACTIC_CAM;
			} else {
				paStatus = PlayAnimationState.SELECT_PLAYER_FROM_TRIBUNE_CAM;
			}
		} else {
			paStatus = oldStatus;
		}
		// The first or third flag is stored even when leaving selection.
		trueFirst_falseThird = firstOrThird;
	}

	// funktion um den in select ausgewählten spieler zu übergeben
	public Spieler GetSelectedSpielerScript() {
		return selectedSpielerScript;
	}

	// funktion um das verzögern zum wechseln zwischen perspectiven zu aktivieren
	public void SetInterActionFreeze(bool par) {
		if (par) {
			// The freeze uses its own saved state instead of oldStatus, so freezing during a
			// player selection keeps the state the selection will return to.
			beforeFreezeStatus = paStatus;
			paStatus = PlayAnimationState.INTERACTION_FREEZE;
		} else {
			paStatus = beforeFreezeStatus;
		}
	}

	// funktion um playModes status zu erfragen
	public PlayAnimationState GetPlayAnimationState() {
		return paStatus;
	}

	// funktion um zurückzugeben ob die aktionen für die spielerinteraktion freigegeben sind oder nicht
	public bool GetGesturesAllowed() {
		return gesturesAllowed;
	}
}
