/*
 * Holds the shared state and behaviour of one spinner, human or AI. GameManager calls MyStart on
 * spawn, then CommonUpdate and MyUpdate each frame, while CollisionSystem calls GetHit and the
 * earn methods. rpm is both strength and score: it drains over time and faster while boosting,
 * rises through EarnRPM and drops on hits. score is its truncated copy, shown on the spinner's
 * label. A hit starts a short knockback that locks movement to the hit direction at high speed.
 */
using TMPro;
using UnityEngine;

public class Player
{
    public bool isDead;
    public Transform headTransform;
    public Transform spinnerTransform;
    public Vector2 Position;
    public float ForwardAngle;
    public float TargetForward;
    public Vector2 MoveVector;
    public string name;
    public SpriteRenderer sprite;
    public int score;
    public int killCount;
    public float lifeTime;
    public float maxRPM;
    public TextMeshPro nameTxt;
    public TextMeshPro rpmTxt;
    public float bodyScale = 3f;
    public float speedScale = 1f;
    public float friction = 1f;
    public float rpm;
    /// <summary>
    /// Seconds of knockback left; GameManager waits for this to reach 0 before handling a dead
    /// player.
    /// </summary>
    public float getHitTime;
    float getHitForce;
    Vector2 getHitDirection;
    public Player getHitPlayer;
    public bool isSpeedPressed;

    public int PlayerID;
    float totalSpin;

    float refreshTime = 0.5f;

    float MoveDecay = 0.5f;


    public int startRPM { get => 100; }

    /// <summary>
    /// Whole revolutions so far; totalSpin only advances for the human.
    /// </summary>
    public int SpinCount => (int)totalSpin;

    public Player()
    {
        isDead = false;
    }

    public virtual bool IsPlayer()
    {
        return false;
    }

    public void AddToMoveVector(Vector2 newVector)
    {
        // During knockback, steering input is ignored and the hit direction is used.
        if (getHitTime > 0)
        {
            MoveVector = getHitDirection;
        }
        else
        {
            MoveVector = newVector;
        }
    }

    public virtual void EarnRPM(float earnedValue)
    {
        if (IsPlayer() == false)
        {
            // AI gains are scaled by 1.75, so 100 earned becomes 175.
            earnedValue *= 1.75f;
        }

        rpm += earnedValue;
        score = (int)rpm;
        if (IsPlayer())
        {
            GUiManager.instance.scoreInGameTxt.text = score.ToString();
        }
        rpmTxt.text = score.ToString();
    }

    public virtual void EarnKill()
    {
        killCount++;
        if (IsPlayer())
        {
            GUiManager.instance.killCountTxt.text = killCount.ToString();
        }
    }

    public void GetHit(Vector2 newVector, Player hittingPlayer, int hitRpm)
    {
        // Repeat hits from the same attacker during one knockback are ignored, so one contact
        // counts once.
        if (getHitTime > 0 && getHitPlayer != null && getHitPlayer == hittingPlayer)
        {
            return;
        }

        getHitPlayer = hittingPlayer;
        getHitForce = 15f;
        getHitDirection = newVector.normalized;
        // 0.5 / 15 is about 0.033 seconds; at 5 × 15 = 75 units per second, that pushes the victim
        // about 2.5 units.
        getHitTime = 0.5f / getHitForce;
        // Example: a 100 rpm victim hit by 200 loses 200/4 = 50 plus 50 × (100/200) = 25, so 75 in
        // all. That leaves 25 rpm and spawns 9 masses.
        float takenRpm = hitRpm / 4f;
        takenRpm += (rpm > hitRpm ? 35 : 50) * (rpm / hitRpm);
        // A stronger victim's loss is capped. At 400 rpm hit by 100, the raw 25 + 35 × 4 = 165 is
        // cut to 400/4 + 50 × 0.25 = 112.5, then to the attacker's 100.
        if (rpm > hitRpm)
        {
            float maxTakenRpm = (rpm / 4f) + 50f * (hitRpm / rpm);
            if (takenRpm > maxTakenRpm)
            {
                takenRpm = maxTakenRpm;
            }
            if (takenRpm > hitRpm)
            {
                takenRpm = hitRpm;
            }
        }

        var spawnCount = (int)(takenRpm / 8f);
        if (spawnCount > rpm)
        {
            spawnCount = (int)(rpm / 8f);
        }

        bool killed = false;
        // An attacker with at least four times the victim's rpm kills outright, and no rpm is
        // subtracted.
        if (hitRpm >= rpm * 4)
        {
            getHitPlayer.EarnKill();
            isDead = true;
            killed = true;
        }
        else
        {
            rpm -= takenRpm;
            score = (int)rpm;
           
            if (rpm <= 0)
            {
                getHitPlayer.EarnKill();
                isDead = true;
                killed = true;
            }

            if (score <= 0) score = 0;
        }

        if (killed)
        {
            // Killed players drop at most 30 masses; survivors drop at most 12.
            CollisionSystem.instance.SpawnDeadMasses(spawnCount >= 30 ? 30 : spawnCount, Position, IsPlayer());
        }
        else
        {
            CollisionSystem.instance.SpawnDeadMasses(spawnCount >= 12 ? 12 : spawnCount, Position, IsPlayer());
        }
        


        if (IsPlayer())
        {
            GUiManager.instance.scoreInGameTxt.text = score.ToString();
        }
        rpmTxt.text = score.ToString();
    }

    public void CommonUpdate()
    {
        // The drain is at least 1 rpm per second and grows as rpm/400, capped at 50; at 2000 rpm
        // it is 5 per second.
        float rpmLossScale = Mathf.Clamp(rpm / 400f, 1, 50f);
        rpm -= Time.deltaTime * rpmLossScale;

        refreshTime -= Time.deltaTime;
        // Score, labels and the human's stats refresh every 0.5 seconds rather than every frame.
        if (refreshTime <= 0)
        {
            refreshTime = 0.5f;
            score = (int)rpm;
            rpmTxt.text = score.ToString();
            if (IsPlayer())
            {
                if(rpm > maxRPM)
                {
                    maxRPM = rpm;
                    GUiManager.instance.maxRpmTxt.text = ((int)maxRPM).ToString();
                }
                // refreshTime was just reset, so lifeTime grows in 0.5-second steps.
                lifeTime += refreshTime;
                GUiManager.instance.lifeTimeTxt.text = lifeTime.ToString();
                GUiManager.instance.spinCountTxt.text = SpinCount.ToString();
                GUiManager.instance.scoreInGameTxt.text = score.ToString();
            }
        }

        if (getHitTime > 0)
        {
            getHitTime -= Time.deltaTime;
        }

        if (isSpeedPressed)
        {
            // Boosting costs 30 × rpm/200 per second, which is 60 per second at 400 rpm. The boost
            // ends itself at 26 rpm or below.
            rpm -= Time.deltaTime * 30f * (rpm / 200f);
            if (rpm <= 26)
            {
                EndFireJoystick();
            }
        }
    }

    public virtual void MyUpdate()
    {
        // Base speed is 5 units per second, times speedScale (2 while boosting) or times 15 during
        // knockback. The position is then clamped to 0 to 99.5 on both axes.
        Position += MoveVector.normalized * Time.deltaTime * 5f * (getHitTime > 0 ? getHitForce : speedScale);
        Position.x = Mathf.Clamp(Position.x, 0, 99.5f);
        Position.y = Mathf.Clamp(Position.y, 0, 99.5f);
        // Visual spin in degrees per second is rpm + 150, kept within 250 to 2750; the negative
        // sign turns it clockwise.
        float spinValue = Mathf.Clamp(rpm + 150f, 250, 2750f);
        spinnerTransform.Rotate(Vector3.forward, -spinValue * Time.deltaTime * friction);

        if (IsPlayer())
        {
            // rpm / 60 gives turns per second, so SpinCount follows the rpm value, not the drawn
            // rotation.
            totalSpin += (rpm / 60f) * Time.deltaTime;
        }
    }

    public virtual void MyStart()
    {
        rpmTxt.text = score.ToString();
        totalSpin = 0f;

        if (IsPlayer())
        {
            PlayerID = 1;
        }
        else
        {
            // Every AI spawn or respawn takes a new ID.
            PlayerID = GameManager.LastPlayerID++;
        }
    }

    protected float mod(float a, float b)
    {
        // Floored modulus whose result takes the sign of b: mod(-30, 360) is 330.
        return a - b * Mathf.Floor(a / b);
    }

    public virtual void StartFireJoystick()
    {
        speedScale = 2f;
        isSpeedPressed = true;
    }

    public virtual void EndFireJoystick()
    {
        speedScale = 1f;
        isSpeedPressed = false;
    }

}
