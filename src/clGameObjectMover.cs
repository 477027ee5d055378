/*
 * Glides its game object along y to a target at constant speed after an optional delay, leaving x
 * and z unchanged. MoveToY sets up the move and Update advances it each frame, snapping exactly
 * onto the target once a step would pass it.
 */
using UnityEngine;

public class clGameObjectMover : MonoBehaviour
{
    private bool moving = false;
    private float targetY;
    private float speed;
    private float delay;
    private float moveSign;

    // Use this for initialization

    void Start()
    {
    }

    // Update is called once per frame

    void Update()
    {
        if (!moving)
        {
            return;
        }
        float deltaTime = Time.deltaTime;
        if (delay > 0.00001f)
        {
            // Time left over when the delay ends is spent on movement in the same frame: a 0.5 s
            // delay with 0.2 s frames waits two frames, then moves for 0.1 s on the third.
            if (delay < deltaTime || Mathf.Abs(delay - deltaTime) < 0.00001f)
            {
                deltaTime -= delay;
                delay = 0;
            }
            else
            {
                delay -= deltaTime;
                return;
            }
        }

        float newY = gameObject.transform.position.y + moveSign * speed * deltaTime;
        if ((moveSign > 0 && newY > targetY) || (moveSign < 0 && newY < targetY))
        {
            gameObject.transform.position = new Vector3(gameObject.transform.position.x, targetY,
                gameObject.transform.position.z);
            moving = false;
        }
        else
        {
            gameObject.transform.position = new Vector3(gameObject.transform.position.x, newY,
                gameObject.transform.position.z);
        }
    }

    public void MoveToY(float y, float time, float delay)
    {
        this.targetY = y;
        this.delay = delay;
        // The speed is chosen so the trip lasts time seconds; a time of 0 gives float.MaxValue, so
        // the first step overshoots and snaps to the target.
        this.speed = time > 0 ? Mathf.Abs(gameObject.transform.position.y - y) / time : float.MaxValue;
        this.moveSign = Mathf.Sign(y - gameObject.transform.position.y);
        this.moving = true;
    }
}
