/*
 * Drives the human-controlled spinner. MyStart resets every stat and the in-game UI counters, then
 * runs the base start. MyUpdate reads the shared joystick direction into the move vector and
 * facing, then runs the base movement step.
 */
using UnityEngine;

public class PlayerControl : Player
{
    Vector2 forceVector;
    Vector3 inputVectorForMove;
    float TurnRate = 750f;

    float MoveDecay = 0.5f;

    public override bool IsPlayer()
    {
        return true;
    }

    public override void MyStart()
    {
        isDead = false;
        bodyScale = 3;
        rpm = startRPM;
        score = (int)rpm;
        killCount = 0;
        headTransform.localScale = Vector3.one * bodyScale;
        getHitTime = 0;
        EndFireJoystick();
        GUiManager.instance.scoreInGameTxt.text = score.ToString();
        GUiManager.instance.killCountTxt.text = "0";
        lifeTime = 0f;
        maxRPM = 0f;
        GUiManager.instance.maxRpmTxt.text = startRPM.ToString();
        GUiManager.instance.spinCountTxt.text = "0";


        base.MyStart();
    }

    public override void MyUpdate()
    {
        inputVectorForMove = MoveJoystick.direction;
        // Below this threshold the old MoveVector is kept, so the spinner keeps going in its last
        // direction after the joystick is released.
        if (inputVectorForMove.sqrMagnitude > 0.001f)
        {
            forceVector = new Vector2(inputVectorForMove.x, inputVectorForMove.y);
            inputVectorForMove *= 50f;
            AddToMoveVector(forceVector);
            // Subtracting 90 makes an upward direction give 0 degrees.
            TargetForward =  Mathf.Atan2(inputVectorForMove.normalized.y, inputVectorForMove.normalized.x) * Mathf.Rad2Deg - 90;
        }

        base.MyUpdate();
    }

}
