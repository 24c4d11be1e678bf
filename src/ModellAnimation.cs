/*
 * Drives a model's legacy Animation clips from a scene time supplied from outside, not from normal
 * playback, so the pose matches whatever moment is being shown. InitAnimationDetails turns the
 * waypoints of the SpielerAnimation found in the hierarchy into time windows around shots, passes,
 * dump-ins and turns. For a given time, SetCurrentAnimation then picks either a layer-1 action
 * from those windows or a layer-0 skating or standing state. Once enabled, Update fades clip
 * weights toward that choice each frame and writes clip times directly; for goalies it also turns
 * the model about its vertical axis. GetRotation reuses the turn windows to give a body rotation
 * for any time.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// @brief Indiviudelle Modelan Animation
/// </summary>
public class ModellAnimation : MonoBehaviour
{
    /// <summary>
    /// Action chosen for layer 1 (shots and passes) by SetCurrentAnimation. While it is not NONE,
    /// Update plays only this clip and every layer-0 clip keeps fading out.
    /// </summary>
    private AnimationType currentLayer1Animation = AnimationType.NONE;

    /// <summary>
    /// Skating or standing state for layer 0. SetCurrentAnimation leaves it at NONE whenever a
    /// layer-1 action was found, which is what makes all skating and standing clips fade out during
    /// that action.
    /// </summary>
    private AnimationType currentLayer0Animation = AnimationType.NONE;

    /// <summary>
    /// All clips on this component are held at speed 0 and moved only by writing their time.
    /// </summary>
    private Animation modell3dAnimation;

    private SpielerAnimation spielerAnimation;

    private AnimationsDetail currentAniDetail;

    /// <summary>
    /// Scratch euler angles for goalies. Only y is ever changed, so each time this is applied the
    /// local x and z rotation are set to 0.
    /// </summary>
    private Vector3 tempGoalieRotation = new(0f, 180f, 0f);

    /// <summary>
    /// Lerp factor per second for goalie turning. At 60 frames per second, Time.deltaTime * 10 is
    /// about 0.167, so each frame closes roughly a sixth of the remaining angle.
    /// </summary>
    private float damping = 10f;

    /// <summary>
    /// Gate for Update. Only InitAnimationDetails sets it: true once windows were built, false
    /// after they were cleared.
    /// </summary>
    private bool on;

    private float tempRotationDistanz;

    /// <summary>
    /// True for the "typePlayer" and "typeTrainer" tags. It stays false for goalies and for an
    /// unrecognised tag, so such a model follows the goalie branches.
    /// </summary>
    private bool playerNotGoalie;

    /// <summary>
    /// True unless SetCurrentAnimation found a shot, pass or dump-in window; while false,
    /// rotateModel swings the goalie instead of centring it.
    /// </summary>
    private bool centerGoalieRotation;

    /// <summary>
    /// Midpoint of currentAniDetail, recomputed on every call to calculateTowardsRotationAndBack.
    /// </summary>
    private float halftime;

    /// <summary>
    /// Time windows built by InitAnimationDetails. SetCurrentAnimation and GetRotation scan it in
    /// insertion order, so the first matching window wins.
    /// </summary>
    private List<AnimationsDetail> aniDetails;

    private SpielerWegpunkt tempSpielerWegpunkt;

    /// <summary>
    /// Last time passed to SetCurrentAnimation. The clip-time setters and the goalie swing read it,
    /// so they follow the last chosen time rather than the frame clock.
    /// </summary>
    private float sceneTime;

    /// <summary>
    /// Scratch values shared by turnTimingsSetzen and GetRotation; they carry nothing from one call
    /// to the next.
    /// </summary>
    private float tempTimingDavor;

    private float tempTimingDanach;

    private int tempIndexDavor;

    private int tempIndexDanach;

    // Awake is called when the script instance is being loaded.
    private void Awake()
    {
        // All later lookups by clip name expect this component to exist and to hold every named
        // clip for the model's tag.
        modell3dAnimation = GetComponent<Animation>();

        // Speed 0 keeps clips from advancing on their own; shoot, pass and skate set their time
        // explicitly instead. Every clip starts on layer 0, the skating and standing layer.
        foreach (AnimationState animState in modell3dAnimation)
        {
            animState.speed = 0f;

            animState.layer = 0;
        }

        // The tag selects the clip set. Action clips move to layer 1 and look clips to layer 2, so
        // in legacy layered blending they take weight ahead of the layer-0 clips.
        switch (tag)
        {
            case "typeGoalie":
                modell3dAnimation["goalie_saveFanghand"].layer = 1;
                modell3dAnimation["goalie_saveStockhand"].layer = 1;
                modell3dAnimation["goalie_saveButterflyFlat"].layer = 1;
                modell3dAnimation["goalie_saveButterflyLeftKick"].layer = 1;
                modell3dAnimation["goalie_saveButterflyRightKick"].layer = 1;
                modell3dAnimation["goalie_saveButterflyStandingPuck"].layer = 1;
                modell3dAnimation["goalie_passForehand"].layer = 1;

                modell3dAnimation["goalie_lookLeft"].layer = 2;
                modell3dAnimation["goalie_lookRight"].layer = 2;

                playerNotGoalie = false;
                break;
            case "typePlayer":
            case "typeTrainer":
                modell3dAnimation["player_2_4_schussSlap"].layer = 1;
                modell3dAnimation["player_2_4_schussSnap"].layer = 1;
                modell3dAnimation["player_2_4_schussGezogen"].layer = 1;
                modell3dAnimation["player_2_4_schussBackhand"].layer = 1;
                modell3dAnimation["player_2_4_passLeft"].layer = 1;
                modell3dAnimation["player_2_4_passRight"].layer = 1;
                modell3dAnimation["player_2_4_passSaucerLeft"].layer = 1;
                modell3dAnimation["player_2_4_passSaucerRight"].layer = 1;

                modell3dAnimation["player_2_4_lookLeft"].layer = 2;
                modell3dAnimation["player_2_4_lookRight"].layer = 2;

                playerNotGoalie = true;
                break;
            // With any other tag no layer is reassigned and playerNotGoalie keeps its default
            // false.
            default:
                Debug.LogError("Achtung: type of model ist nicht gesetzt!");
                break;
        }

        // Looks three parents up for a child named "Animation". Its SpielerAnimation supplies the
        // waypoints, speed percentages and handedness for all later calls.
        spielerAnimation = transform.parent.parent.parent.Find("Animation").GetComponent<SpielerAnimation>();

        aniDetails = new();
    }

    /// <summary>
    /// Passing true appends windows without clearing first, so two calls with true in a row add
    /// each window twice. Passing false empties the list and stops Update.
    /// </summary>
    public void InitAnimationDetails(bool parOn)
    {
        if (parOn)
        {
            // Only waypoints whose event has an IconIndex other than -1 get a window. Each window
            // is Timing minus a lead to Timing plus a tail, with both chosen by event type and
            // tag; event types not listed below add nothing.
            foreach (SpielerWegpunkt spielerWegpunkt in spielerAnimation.GetSpielerDM().SpielerWegpunkte)
            {
                if (spielerWegpunkt.SpielerEvent.IconIndex != -1)
                {
                    switch (spielerWegpunkt.SpielerEvent.OnIceEventType)
                    {
                        case OnIceEventType.DREHEN_LINKS:
                        case OnIceEventType.DREHEN_RECHTS:
                        case OnIceEventType.DREHEN:
                            turnTimingsSetzen(spielerWegpunkt);
                            break;
                        // Example: a pass at Timing 3.0 gives the window 2.65 to 3.28 on a player
                        // and 2.7 to 3.3 on a goalie.
                        case OnIceEventType.PASS:
                            if (playerNotGoalie)
                            {
                                aniDetails.Add(new AnimationsDetail(spielerWegpunkt.Timing - 0.35f, spielerWegpunkt.Timing + 0.28f, spielerWegpunkt));
                            }
                            else
                            {
                                aniDetails.Add(new AnimationsDetail(spielerWegpunkt.Timing - 0.3f, spielerWegpunkt.Timing + 0.3f, spielerWegpunkt));
                            }
                            break;
                        // Dump-ins get the same windows as passes, and SetCurrentAnimation later
                        // maps them to the same left or right pass clips.
                        case OnIceEventType.PUCK_DUMP_IN:
                            if (playerNotGoalie)
                            {
                                aniDetails.Add(new AnimationsDetail(spielerWegpunkt.Timing - 0.35f, spielerWegpunkt.Timing + 0.28f, spielerWegpunkt));
                            }
                            else
                            {
                                aniDetails.Add(new AnimationsDetail(spielerWegpunkt.Timing - 0.3f, spielerWegpunkt.Timing + 0.3f, spielerWegpunkt));
                            }
                            break;
                        // Shot windows depend on the exact tag: trainers get slightly shorter
                        // leads than players, and goalies fall to the default of 0.3 before and
                        // after.
                        case OnIceEventType.SCHUSS_BACKHAND:
                            if (tag == "typePlayer")
                            {
                                aniDetails.Add(new AnimationsDetail(spielerWegpunkt.Timing - 0.395f, spielerWegpunkt.Timing + 0.22f, spielerWegpunkt));
                            }
                            else if (tag == "typeTrainer")
                            {
                                aniDetails.Add(new AnimationsDetail(spielerWegpunkt.Timing - 0.34f, spielerWegpunkt.Timing + 0.22f, spielerWegpunkt));
                            }
                            else
                            {
                                aniDetails.Add(new AnimationsDetail(spielerWegpunkt.Timing - 0.3f, spielerWegpunkt.Timing + 0.3f, spielerWegpunkt));
                            }
                            break;
                        // Example: a wrist shot at Timing 5.0 on "typePlayer" spans 4.1 to 5.4,
                        // which is 1.3 seconds. shoot() then moves the clip time from 0 at 4.1 to
                        // 1.3 at 5.4.
                        case OnIceEventType.SCHUSS_GEZOGEN:
                            if (tag == "typePlayer")
                            {
                                aniDetails.Add(new AnimationsDetail(spielerWegpunkt.Timing - 0.9f, spielerWegpunkt.Timing + 0.4f, spielerWegpunkt));
                            }
                            else if (tag == "typeTrainer")
                            {
                                aniDetails.Add(new AnimationsDetail(spielerWegpunkt.Timing - 0.87f, spielerWegpunkt.Timing + 0.4f, spielerWegpunkt));
                            }
                            else
                            {
                                aniDetails.Add(new AnimationsDetail(spielerWegpunkt.Timing - 0.3f, spielerWegpunkt.Timing + 0.3f, spielerWegpunkt));
                            }
                            break;
                        case OnIceEventType.SCHUSS_SLAP:
                            if (tag == "typePlayer")
                            {
                                aniDetails.Add(new AnimationsDetail(spielerWegpunkt.Timing - 0.67f, spielerWegpunkt.Timing + 0.4f, spielerWegpunkt));
                            }
                            else if (tag == "typeTrainer")
                            {
                                aniDetails.Add(new AnimationsDetail(spielerWegpunkt.Timing - 0.63f, spielerWegpunkt.Timing + 0.4f, spielerWegpunkt));
                            }
                            else
                            {
                                aniDetails.Add(new AnimationsDetail(spielerWegpunkt.Timing - 0.3f, spielerWegpunkt.Timing + 0.3f, spielerWegpunkt));
                            }
                            break;
                        case OnIceEventType.SCHUSS_SNAP:
                            if (tag == "typePlayer")
                            {
                                aniDetails.Add(new AnimationsDetail(spielerWegpunkt.Timing - 0.565f, spielerWegpunkt.Timing + 0.2f, spielerWegpunkt));
                            }
                            else if (tag == "typeTrainer")
                            {
                                aniDetails.Add(new AnimationsDetail(spielerWegpunkt.Timing - 0.51f, spielerWegpunkt.Timing + 0.2f, spielerWegpunkt));
                            }
                            else
                            {
                                aniDetails.Add(new AnimationsDetail(spielerWegpunkt.Timing - 0.3f, spielerWegpunkt.Timing + 0.3f, spielerWegpunkt));
                            }
                            break;
                    }
                }
            }

            on = true;
        }
        else
        {
            aniDetails.Clear();

            on = false;
        }
    }

    /// <summary>
    /// A turn window runs from the timing of the waypoint two positions before the turn to the one
    /// two positions after, both clamped to the list ends. Example: with 10 waypoints, a turn at
    /// Index 1 uses indices 0 and 3, and a turn at Index 8 uses 6 and 9.
    /// </summary>
    private void turnTimingsSetzen(SpielerWegpunkt parWp)
    {
        tempIndexDavor = parWp.Index - 2;

        if (tempIndexDavor < 0)
        {
            tempIndexDavor = 0;
        }

        tempTimingDavor = spielerAnimation.GetSpielerDM().GetTimingBei(tempIndexDavor);

        tempIndexDanach = parWp.Index + 2;

        if (tempIndexDanach >= spielerAnimation.GetSpielerDM().SpielerWegpunkte.Count)
        {
            tempIndexDanach = spielerAnimation.GetSpielerDM().SpielerWegpunkte.Count - 1;
        }

        tempTimingDanach = spielerAnimation.GetSpielerDM().GetTimingBei(tempIndexDanach);

        aniDetails.Add(new AnimationsDetail(tempTimingDavor, tempTimingDanach, parWp));
    }

    // Update is called once per frame
    private void Update()
    {
        // Nothing runs until InitAnimationDetails(true). Fading out comes first each frame; the
        // current clip is skipped by the fade-out and then raised by the fade-in.
        if (on)
        {
            // With a layer-1 action only that clip is faded in. Layer 0 is NONE at that point, so
            // every skating and standing clip keeps losing weight.
            if (currentLayer1Animation != AnimationType.NONE)
            {
                fadeOutAllLayer1ExceptCurrent();
                fadeOutAllLayer0ExceptCurrent();

                fadeInCurrentLayer1AndPlay();
            }
            else
            {
                fadeOutAllLayer1ExceptCurrent();
                fadeOutAllLayer0ExceptCurrent();

                fadeInCurrentLayer0AndPlay();
            }

            // Only models whose tag did not mark them as a player or trainer are turned.
            if (!playerNotGoalie)
            {
                rotateModel(centerGoalieRotation);
            }
        }
    }

    /// <summary>
    /// The second argument of fadeIn is the weight gained per second: 1 reaches full weight in 1 s,
    /// 2 in 0.5 s and 4 in 0.25 s.
    /// </summary>
    private void fadeInCurrentLayer1AndPlay()
    {
        if (playerNotGoalie)
        {
            switch (currentLayer1Animation)
            {
                case AnimationType.SHOOT_BACK:
                    fadeIn("player_2_4_schussBackhand", 2);
                    shoot("player_2_4_schussBackhand");
                    break;
                case AnimationType.SHOOT_SLAP:
                    fadeIn("player_2_4_schussSlap", 1);
                    shoot("player_2_4_schussSlap");
                    break;
                case AnimationType.SHOOT_SNAP:
                    fadeIn("player_2_4_schussSnap", 2);
                    shoot("player_2_4_schussSnap");
                    break;
                case AnimationType.SHOOT_WRIST:
                    fadeIn("player_2_4_schussGezogen", 2);
                    shoot("player_2_4_schussGezogen");
                    break;
                case AnimationType.PASS_LEFT:
                    fadeIn("player_2_4_passLeft", 4);
                    pass("player_2_4_passLeft");
                    break;
                case AnimationType.PASS_RIGHT:
                    fadeIn("player_2_4_passRight", 4);
                    pass("player_2_4_passRight");
                    break;
                default:
                    MonoBehaviour.print("Layer1 AnimationType not defined");
                    break;
            }
        }
        else
        {
            // Goalies have a single action clip, used for every shot and pass type.
            switch (currentLayer1Animation)
            {
                case AnimationType.SHOOT_WRIST:
                case AnimationType.SHOOT_SNAP:
                case AnimationType.SHOOT_SLAP:
                case AnimationType.SHOOT_BACK:
                case AnimationType.PASS_LEFT:
                case AnimationType.PASS_RIGHT:
                    fadeIn("goalie_passForehand", 2);
                    shoot("goalie_passForehand");
                    break;
                default:
                    MonoBehaviour.print("Layer1 AnimationType not defined");
                    break;
            }
        }
    }

    /// <summary>
    /// Goalie yaw. When centring it eases toward 180 degrees. During a shot the target swings to
    /// 120 and back, during a left pass to 40 and back, and during a right pass it keeps easing to
    /// 180.
    /// </summary>
    private void rotateModel(bool towardsCenter)
    {
        if (towardsCenter)
        {
            tempGoalieRotation.y = Mathf.Lerp(transform.localEulerAngles.y, 180, Time.deltaTime * damping);
            transform.localEulerAngles = tempGoalieRotation;
        }
        else
        {
            switch (currentLayer1Animation)
            {
                case AnimationType.SHOOT_WRIST:
                case AnimationType.SHOOT_SNAP:
                case AnimationType.SHOOT_SLAP:
                case AnimationType.SHOOT_BACK:
                    tempGoalieRotation.y = Mathf.Lerp(transform.localEulerAngles.y, calculateTowardsRotationAndBack(180, 120), Time.deltaTime * damping);
                    transform.localEulerAngles = tempGoalieRotation;
                    break;
                case AnimationType.PASS_LEFT:
                    tempGoalieRotation.y = Mathf.Lerp(transform.localEulerAngles.y, calculateTowardsRotationAndBack(180, 40), Time.deltaTime * damping);
                    transform.localEulerAngles = tempGoalieRotation;
                    break;
                case AnimationType.PASS_RIGHT:
                    tempGoalieRotation.y = Mathf.Lerp(transform.localEulerAngles.y, 180, Time.deltaTime * damping);
                    transform.localEulerAngles = tempGoalieRotation;
                    break;
                default:
                    MonoBehaviour.print("Layer1 AnimationType not defined");
                    break;
            }
        }
    }

    /// <summary>
    /// Triangle profile over currentAniDetail: linear from startValue to towardsValue up to the
    /// window midpoint, then linear back. Example: window 4.0 to 5.0, from 180 toward 120 gives 150
    /// at 4.25, 120 at 4.5 and 150 at 4.75. Reads sceneTime and currentAniDetail as
    /// SetCurrentAnimation left them.
    /// </summary>
    private float calculateTowardsRotationAndBack(float startValue, float towardsValue)
    {
        halftime = currentAniDetail.StartTime + ((currentAniDetail.EndTime - currentAniDetail.StartTime) / 2f);

        if (sceneTime < halftime)
        {
            return startValue + ((towardsValue - startValue) * (1f / (halftime - currentAniDetail.StartTime) * (sceneTime - currentAniDetail.StartTime)));
        }
        else
        {
            return towardsValue + ((startValue - towardsValue) * (1f / (currentAniDetail.EndTime - halftime) * (sceneTime - halftime)));
        }

    }

    /// <summary>
    /// Skating clips are faded in and time-set by skate(). Standing clips are only faded in, so
    /// their time stays where it is.
    /// </summary>
    private void fadeInCurrentLayer0AndPlay()
    {
        if (playerNotGoalie)
        {
            switch (currentLayer0Animation)
            {
                case AnimationType.SKATE_FWD_WITHOUT_PUCK:
                    fadeIn("player_2_4_forwardWithoutPuck", 2);
                    skate("player_2_4_forwardWithoutPuck");
                    break;
                case AnimationType.SKATE_BWD_WITHOUT_PUCK:
                    fadeIn("player_2_4_backwardsOhnePuck", 2);
                    skate("player_2_4_backwardsOhnePuck");
                    break;
                case AnimationType.SKATE_FWD_WITH_PUCK:
                    fadeIn("player_2_4_forwardWithPuck", 2);
                    skate("player_2_4_forwardWithPuck");
                    break;
                case AnimationType.SKATE_BWD_WITH_PUCK:
                    fadeIn("player_2_4_backwardsMitPuck", 2);
                    skate("player_2_4_backwardsMitPuck");
                    break;
                case AnimationType.STAND_READY:
                case AnimationType.STAND_READY_WITH_PUCK:
                    fadeIn("player_2_4_standReady", 2);
                    break;
                default:
                    MonoBehaviour.print(currentLayer1Animation);
                    MonoBehaviour.print(currentLayer0Animation);
                    MonoBehaviour.print("Layer0 AnimationType not defined");
                    break;
            }
        }
        else
        {
            switch (currentLayer0Animation)
            {
                case AnimationType.SKATE_FWD_WITHOUT_PUCK:
                    fadeIn("goalie_skateForward", 2);
                    skate("goalie_skateForward");
                    break;
                case AnimationType.SKATE_BWD_WITHOUT_PUCK:
                    fadeIn("goalie_skateBackwards", 2);
                    skate("goalie_skateBackwards");
                    break;
                case AnimationType.SKATE_FWD_WITH_PUCK:
                    fadeIn("goalie_skateForwardMitPuck", 2);
                    skate("goalie_skateForwardMitPuck");
                    break;
                case AnimationType.SKATE_BWD_WITH_PUCK:
                    fadeIn("goalie_skateBackwardsMitPuck", 2);
                    skate("goalie_skateBackwardsMitPuck");
                    break;
                case AnimationType.STAND_READY:
                    fadeIn("goalie_standReadyOhnePuck", 2);
                    break;
                case AnimationType.STAND_READY_WITH_PUCK:
                    fadeIn("goalie_standReadyMitPuck", 2);
                    break;
                default:
                    MonoBehaviour.print(currentLayer1Animation);
                    MonoBehaviour.print(currentLayer0Animation);
                    MonoBehaviour.print("Layer0 AnimationType not defined");
                    break;
            }
        }
    }

    // Fade in a given animation by name
    private void fadeIn(string animationName, int speed)
    {
        modell3dAnimation.Blend(animationName);

        // fade in
        if (modell3dAnimation[animationName].weight < 1.0f)
        {
            modell3dAnimation[animationName].weight += Time.deltaTime * speed;
        }
        else
        {
            modell3dAnimation[animationName].weight = 1.0f;
        }
    }

    /// <summary>
    /// For each clip that is not the current action the weight is lowered at speed 4, so a
    /// displaced clip is gone in about a quarter second.
    /// </summary>
    private void fadeOutAllLayer1ExceptCurrent()
    {
        if (playerNotGoalie)
        {
            if (currentLayer1Animation != AnimationType.SHOOT_WRIST)
            {
                fadeOut("player_2_4_schussGezogen", 4);
            }

            if (currentLayer1Animation != AnimationType.SHOOT_SNAP)
            {
                fadeOut("player_2_4_schussSnap", 4);
            }

            if (currentLayer1Animation != AnimationType.SHOOT_SLAP)
            {
                fadeOut("player_2_4_schussSlap", 4);
            }

            if (currentLayer1Animation != AnimationType.SHOOT_BACK)
            {
                fadeOut("player_2_4_schussBackhand", 4);
            }

            if (currentLayer1Animation != AnimationType.PASS_LEFT)
            {
                fadeOut("player_2_4_passLeft", 4);
            }

            if (currentLayer1Animation != AnimationType.PASS_RIGHT)
            {
                fadeOut("player_2_4_passRight", 4);
            }
        }
        else
        {
            // All six action types share the goalie's one clip, so it fades out only when no shot
            // or pass is current.
            if (currentLayer1Animation != AnimationType.SHOOT_WRIST &&
                currentLayer1Animation != AnimationType.SHOOT_SNAP &&
                currentLayer1Animation != AnimationType.SHOOT_SLAP &&
                currentLayer1Animation != AnimationType.SHOOT_BACK &&
                currentLayer1Animation != AnimationType.PASS_LEFT &&
                currentLayer1Animation != AnimationType.PASS_RIGHT)
            {
                fadeOut("goalie_passForehand", 4);
            }
        }
    }

    private void fadeOutAllLayer0ExceptCurrent()
    {
        if (playerNotGoalie)
        {
            if (currentLayer0Animation != AnimationType.SKATE_BWD_WITH_PUCK)
            {
                fadeOut("player_2_4_backwardsMitPuck", 4);
            }

            if (currentLayer0Animation != AnimationType.SKATE_FWD_WITH_PUCK)
            {
                fadeOut("player_2_4_forwardWithPuck", 4);
            }

            if (currentLayer0Animation != AnimationType.SKATE_FWD_WITHOUT_PUCK)
            {
                fadeOut("player_2_4_forwardWithoutPuck", 4);
            }

            if (currentLayer0Animation != AnimationType.SKATE_BWD_WITHOUT_PUCK)
            {
                fadeOut("player_2_4_backwardsOhnePuck", 4);
            }

            // Both standing types share player_2_4_standReady, so that clip stays while either one
            // is current.
            if (currentLayer0Animation != AnimationType.STAND_READY &&
                currentLayer0Animation != AnimationType.STAND_READY_WITH_PUCK)
            {
                fadeOut("player_2_4_standReady", 4);
            }
        }
        else
        {
            if (currentLayer0Animation != AnimationType.SKATE_BWD_WITH_PUCK)
            {
                fadeOut("goalie_skateBackwardsMitPuck", 4);
            }

            if (currentLayer0Animation != AnimationType.SKATE_FWD_WITH_PUCK)
            {
                fadeOut("goalie_skateForwardMitPuck", 4);
            }

            if (currentLayer0Animation != AnimationType.SKATE_FWD_WITHOUT_PUCK)
            {
                fadeOut("goalie_skateForward", 4);
            }

            if (currentLayer0Animation != AnimationType.SKATE_BWD_WITHOUT_PUCK)
            {
                fadeOut("goalie_skateBackwards", 4);
            }

            if (currentLayer0Animation != AnimationType.STAND_READY)
            {
                fadeOut("goalie_standReadyOhnePuck", 4);
            }

            if (currentLayer0Animation != AnimationType.STAND_READY_WITH_PUCK)
            {
                fadeOut("goalie_standReadyMitPuck", 4);
            }
        }
    }

    /// <summary>
    /// Mirrors fadeIn: the weight drops by Time.deltaTime * speed, and once it is at or below 0 it
    /// is set to exactly 0 and the clip is stopped. At speed 4 a full-weight clip goes in about
    /// 0.25 s plus one frame. Later calls on a stopped clip keep it at 0 and stop it again.
    /// </summary>
    private void fadeOut(string animName, int speed)
    {
        if (modell3dAnimation[animName].weight > 0.0f)
        {
            modell3dAnimation[animName].weight -= Time.deltaTime * speed;
        }
        else
        {
            modell3dAnimation[animName].weight = 0.0f;

            modell3dAnimation.Stop(animName);
        }
    }

    /// <summary>
    /// Adds 360 to one angle when the two differ by more than 180, which for inputs from 0 to 360
    /// brings the difference into -180..180. It then returns true when the body rotation exceeds
    /// the view rotation. Example: view 350 and body 10 make body 370, difference 20, true. View 10
    /// and body 350 make view 370, difference -20, false.
    /// </summary>
    private bool passLinks(float blickRotation, float koerperRotation)
    {
        if ((koerperRotation - blickRotation) > 180f)
        {
            blickRotation += 360f;
        }
        else if ((koerperRotation - blickRotation) < -180f)
        {
            koerperRotation += 360f;
        }

        if (koerperRotation - blickRotation > 0f)
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// The clip time equals the seconds since the window start, so the clip follows scene time
    /// exactly, also when that time moves backwards.
    /// </summary>
    private void shoot(string shotAniName)
    {
        modell3dAnimation[shotAniName].time = (sceneTime - currentAniDetail.StartTime);
    }

    private void pass(string passAniName)
    {
        modell3dAnimation[passAniName].time = sceneTime - currentAniDetail.StartTime;
    }

    /// <summary>
    /// The clip time is sceneTime scaled by the speed percentage at that time, so a lower
    /// percentage puts the skating cycle at an earlier phase. A percentage of 0 never arrives here,
    /// because layer 0 is then a standing state.
    /// </summary>
    private void skate(string skateAniName)
    {
        modell3dAnimation[skateAniName].time = sceneTime * spielerAnimation.GetSpeedPercentageAt(sceneTime);
    }

    /// <summary>
    /// Decides both layers for forTime and has to run before Update draws a frame for that time,
    /// since shoot, pass and the goalie swing read the sceneTime and currentAniDetail stored here.
    /// Both layers start as NONE and the goalie as centred.
    /// </summary>
    public void SetCurrentAnimation(float forTime)
    {
        sceneTime = forTime;

        currentLayer1Animation = AnimationType.NONE;
        currentLayer0Animation = AnimationType.NONE;

        centerGoalieRotation = true;

        // The first window containing forTime, bounds included, that is a shot, pass or dump-in
        // sets layer 1 and ends the method, leaving layer 0 at NONE. Turn windows set
        // currentAniDetail but the scan goes on. Any other type prints a message and returns with
        // both layers NONE.
        foreach (AnimationsDetail aniDetailsTmp in aniDetails)
        {
            if (forTime >= aniDetailsTmp.StartTime && forTime <= aniDetailsTmp.EndTime)
            {
                currentAniDetail = aniDetailsTmp;
                switch (aniDetailsTmp.SpielerEventType)
                {
                    case OnIceEventType.DREHEN_LINKS:
                    case OnIceEventType.DREHEN_RECHTS:
                    case OnIceEventType.DREHEN:
                        break;
                    case OnIceEventType.SCHUSS_GEZOGEN:
                        currentLayer1Animation = AnimationType.SHOOT_WRIST;
                        centerGoalieRotation = false;
                        return;
                    case OnIceEventType.SCHUSS_SLAP:
                        currentLayer1Animation = AnimationType.SHOOT_SLAP;
                        centerGoalieRotation = false;
                        return;
                    case OnIceEventType.SCHUSS_SNAP:
                        currentLayer1Animation = AnimationType.SHOOT_SNAP;
                        centerGoalieRotation = false;
                        return;
                    case OnIceEventType.SCHUSS_BACKHAND:
                        currentLayer1Animation = AnimationType.SHOOT_BACK;
                        centerGoalieRotation = false;
                        return;
                    case OnIceEventType.PASS:
                        // Handedness mirrors the side. When passLinks is true, right-handers get
                        // PASS_RIGHT and left-handers PASS_LEFT; otherwise it is the reverse.
                        if (passLinks(aniDetailsTmp.ReferenzSpielerWegpunkt.SpielerEvent.BlickRotation, aniDetailsTmp.ReferenzSpielerWegpunkt.KoerperRotation))
                        {
                            if (spielerAnimation.GetIstRechtsHaender())
                            {
                                currentLayer1Animation = AnimationType.PASS_RIGHT;
                            }
                            else
                            {
                                currentLayer1Animation = AnimationType.PASS_LEFT;
                            }
                        }
                        else
                        {
                            if (spielerAnimation.GetIstRechtsHaender())
                            {
                                currentLayer1Animation = AnimationType.PASS_LEFT;
                            }
                            else
                            {
                                currentLayer1Animation = AnimationType.PASS_RIGHT;
                            }
                        }
                        centerGoalieRotation = false;
                        return;
                    // Dump-ins use the same side mapping as passes.
                    case OnIceEventType.PUCK_DUMP_IN:
                        if (passLinks(aniDetailsTmp.ReferenzSpielerWegpunkt.SpielerEvent.BlickRotation, aniDetailsTmp.ReferenzSpielerWegpunkt.KoerperRotation))
                        {
                            if (spielerAnimation.GetIstRechtsHaender())
                            {
                                currentLayer1Animation = AnimationType.PASS_RIGHT;
                            }
                            else
                            {
                                currentLayer1Animation = AnimationType.PASS_LEFT;
                            }
                        }
                        else
                        {
                            if (spielerAnimation.GetIstRechtsHaender())
                            {
                                currentLayer1Animation = AnimationType.PASS_LEFT;
                            }
                            else
                            {
                                currentLayer1Animation = AnimationType.PASS_RIGHT;
                            }
                        }
                        centerGoalieRotation = false;
                        return;
                    default:
                        MonoBehaviour.print("Animation nicht definiert");
                        return;
                }
            }
        }

        // No action window matched. Layer 0 comes from the waypoint the helper finds for sceneTime
        // across the whole list; a positive speed percentage chooses a skating type, otherwise a
        // standing type.
        if (spielerAnimation.GetSpeedPercentageAt(sceneTime) > 0f)
        {
            tempSpielerWegpunkt = spielerAnimation.GetSpielerDM().SpielerWegpunkte[CalculationHelper.SchnelleSucheSpielerWegpunktTiming(true, true, sceneTime, spielerAnimation.GetSpielerDM().SpielerWegpunkte, 0, spielerAnimation.GetSpielerDM().SpielerWegpunkte.Count - 1)];

            // A BeteiligtePuckID of -1 selects the variant without the puck; Vorwaerts selects
            // forward over backward.
            if (tempSpielerWegpunkt.SpielerEvent.BeteiligtePuckID == -1)
            {
                if (tempSpielerWegpunkt.Vorwaerts)
                {
                    currentLayer0Animation = AnimationType.SKATE_FWD_WITHOUT_PUCK;
                }
                else
                {
                    currentLayer0Animation = AnimationType.SKATE_BWD_WITHOUT_PUCK;
                }
            }
            else
            {
                if (tempSpielerWegpunkt.Vorwaerts)
                {
                    currentLayer0Animation = AnimationType.SKATE_FWD_WITH_PUCK;
                }
                else
                {
                    currentLayer0Animation = AnimationType.SKATE_BWD_WITH_PUCK;
                }
            }
        }
        else
        {
            tempSpielerWegpunkt = spielerAnimation.GetSpielerDM().SpielerWegpunkte[CalculationHelper.SchnelleSucheSpielerWegpunktTiming(true, true, sceneTime, spielerAnimation.GetSpielerDM().SpielerWegpunkte, 0, spielerAnimation.GetSpielerDM().SpielerWegpunkte.Count - 1)];

            if (tempSpielerWegpunkt.SpielerEvent.BeteiligtePuckID == -1)
            {
                currentLayer0Animation = AnimationType.STAND_READY;
            }
            else
            {
                currentLayer0Animation = AnimationType.STAND_READY_WITH_PUCK;
            }
        }
    }

    /// <summary>
    /// Gives the body rotation at zurZeit. Inside a turn window it interpolates linearly over the
    /// window, starting from the rotation of the waypoint at Index - 2. The distance comes from the
    /// helper with direction false for DREHEN_LINKS, true for DREHEN_RECHTS, or the shortest one
    /// for DREHEN. Outside turn windows it interpolates between the two given waypoints. The result
    /// is not wrapped, so it can fall outside 0..360.
    /// </summary>
    public float GetRotation(SpielerWegpunkt hintererPunkt, SpielerWegpunkt vordererPunkt, float zurZeit)
    {
        foreach (AnimationsDetail aniDetailsTmp in aniDetails)
        {
            if (aniDetailsTmp.SpielerEventType == OnIceEventType.DREHEN_LINKS ||
                aniDetailsTmp.SpielerEventType == OnIceEventType.DREHEN_RECHTS ||
                aniDetailsTmp.SpielerEventType == OnIceEventType.DREHEN)
            {
                if (zurZeit >= aniDetailsTmp.StartTime && zurZeit <= aniDetailsTmp.EndTime)
                {
                    // The clamping matches turnTimingsSetzen, so these indices are the waypoints
                    // whose timings bound the window. The start rotation is reached at StartTime,
                    // and the start plus the full distance at EndTime.
                    tempIndexDavor = aniDetailsTmp.ReferenzSpielerWegpunkt.Index - 2;

                    if (tempIndexDavor < 0)
                    {
                        tempIndexDavor = 0;
                    }

                    tempIndexDanach = aniDetailsTmp.ReferenzSpielerWegpunkt.Index + 2;

                    if (tempIndexDanach >= spielerAnimation.GetSpielerDM().SpielerWegpunkte.Count)
                    {
                        tempIndexDanach = spielerAnimation.GetSpielerDM().SpielerWegpunkte.Count - 1;
                    }

                    if (aniDetailsTmp.SpielerEventType == OnIceEventType.DREHEN_LINKS)
                    {
                        tempRotationDistanz = CalculationHelper.GetRotationDistanceBetween(spielerAnimation.GetSpielerDM().SpielerWegpunkte[tempIndexDavor].KoerperRotation, spielerAnimation.GetSpielerDM().SpielerWegpunkte[tempIndexDanach].KoerperRotation, false);
                    }
                    else if (aniDetailsTmp.SpielerEventType == OnIceEventType.DREHEN_RECHTS)
                    {
                        tempRotationDistanz = CalculationHelper.GetRotationDistanceBetween(spielerAnimation.GetSpielerDM().SpielerWegpunkte[tempIndexDavor].KoerperRotation, spielerAnimation.GetSpielerDM().SpielerWegpunkte[tempIndexDanach].KoerperRotation, true);
                    }
                    else
                    {
                        tempRotationDistanz = CalculationHelper.GetShortestRotationDistanceBetween(spielerAnimation.GetSpielerDM().SpielerWegpunkte[tempIndexDavor].KoerperRotation, spielerAnimation.GetSpielerDM().SpielerWegpunkte[tempIndexDanach].KoerperRotation);
                    }

                    return spielerAnimation.GetSpielerDM().SpielerWegpunkte[tempIndexDavor].KoerperRotation + (tempRotationDistanz / (aniDetailsTmp.EndTime - aniDetailsTmp.StartTime) * (zurZeit - aniDetailsTmp.StartTime));
                }
            }
        }

        // Linear from hintererPunkt at its Timing toward vordererPunkt at its Timing. Example:
        // rotations 350 and 10 at times 2 and 3, with a returned distance of 20, give 360 at 2.5.
        tempRotationDistanz = CalculationHelper.GetShortestRotationDistanceBetween(hintererPunkt.KoerperRotation, vordererPunkt.KoerperRotation);

        return hintererPunkt.KoerperRotation + (tempRotationDistanz / (vordererPunkt.Timing - hintererPunkt.Timing) * (zurZeit - hintererPunkt.Timing));
    }
}
