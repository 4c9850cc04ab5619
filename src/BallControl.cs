/*
 * Drives one ball on the circular board. The player drags the selectable ball out from the center,
 * and on release the ball hands its landing point on the radius-2 ring to Board.PlaceTheBall.
 * Board then animates balls with MoveTheBall, DestroyTheBall or GameOverDestroy, and each invokes
 * Board's callback when the ball arrives so Board can count finished moves. Initialize must run
 * after thisBall is assigned and before any move, because it caches the transform; PoolObject
 * hides the ball and returns it to the pool.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

public class BallControl : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
{
    public bool selectable;
    public SpriteRenderer sr;
    public TextMeshPro tm;
    public MeshRenderer textMesh;
    Transform t;
    int number;
    public Ball thisBall;
    Collider2D col;

    void Awake()
    {
        col = GetComponent<Collider2D>();
    }

    public void Initialize()
    {
        t = transform;
        number = thisBall.number;

        // Negative numbers mark a plus ball, drawn as "+" in gray. Positive numbers cycle through
        // 14 palette colours, so 3 and 17 both use colors[3].
        if (number < 0)
        {
            tm.text = "+";
            sr.color = Color.gray;
        }
        else
        {
            tm.text = number.ToString();
            sr.color = Board.instance.colors[number % 14];
        }

        col.enabled = true;
        sr.enabled = true;
        textMesh.enabled = true;
    }

    public void PoolObject()
    {
        selectable = false;
        sr.enabled = false;
        col.enabled = false;
        textMesh.enabled = false;
        ObjectPool.instance.PoolObjectType(gameObject, Type.board);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (selectable)
            AudioManager.instance.PlaySelectSound();
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (selectable)
        {
            // A release farther than about 0.71 units from the center (squared 0.5) snaps the ball
            // onto the ring in the drag direction, so (1, 0.5) becomes about (1.79, 0.89). The
            // collider is switched off so the ball can't be grabbed again while Board resolves the
            // move. A shorter drag sends it back to the center.
            if (Vector3.SqrMagnitude(t.position) > 0.5f)
            {
                col.enabled = false;
                Board.PlaceTheBall(this, t.position.normalized * 2);
            }
            else
            {
                t.position = Vector3.zero;
            }
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (selectable)
        {
            // The ball follows the first touch and is kept inside the square from -2 to 2 on both
            // axes.
            var pos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
            var posX = Mathf.Clamp(pos.x, -2f, 2f);
            var posY = Mathf.Clamp(pos.y, -2f, 2f);
            t.position = new Vector3(posX, posY, 0);
        }
    }

    public void MoveTheBall(Vector3 toPos, bool leftRight, Action callback)
    {
        // Within 0.1 units (squared 0.01) the callback runs at once, before this method returns.
        var squaredDistance = Vector3.SqrMagnitude(t.position - toPos);

        if (squaredDistance > 0.01f)
        {
            StartCoroutine(MoveToPosition(toPos, leftRight, callback));
        }
        else
        {
            callback();
        }
    }

    public void DestroyTheBall(Vector3 toPos, bool leftRight, Action callback)
    {
        StartCoroutine(MoveToAndDestroy(toPos, leftRight, callback));
    }

    public void GameOverDestroy(Action callback)
    {
        StartCoroutine(GameOver(callback));
    }


    IEnumerator MoveToPosition(Vector3 toPos, bool leftRight, Action callback)
    {
        yield return null;
        float distance = Vector3.SqrMagnitude(t.position - toPos);
        Vector3 velocity = Vector3.zero;
        Vector3 leftRightVector;

        // True gives Vector3.back, and crossing the position with it yields the counterclockwise
        // tangent: at (2, 0, 0) the step points along +y.
        if (leftRight)
        {
            leftRightVector = Vector3.back;
        }
        else
        {
            leftRightVector = Vector3.forward;
        }

        while (distance > 0.5f)
        {
            distance = Vector3.SqrMagnitude(t.position - toPos);
            velocity = Vector3.Cross(t.position, leftRightVector).normalized;
            // The ball slides along the tangent at 5 units per second, faster once the squared
            // distance passes 1, and the clamp keeps it inside the board square. The loop ends
            // within about 0.71 units, and the line after it snaps the ball exactly onto toPos.
            t.position += velocity * Time.deltaTime * Mathf.Max(distance, 1) * 5;

            var currentPos = t.position;
            var posX = Mathf.Clamp(currentPos.x, -2f, 2f);
            var posY = Mathf.Clamp(currentPos.y, -2f, 2f);
            t.position = new Vector3(posX, posY, 0);
            yield return null;
        }

        t.position = toPos;
        callback();
    }


    /// <summary>
    /// Follows the same path as MoveToPosition, then pools the ball after the callback has run.
    /// </summary>
    IEnumerator MoveToAndDestroy(Vector3 toPos, bool leftRight, Action callback)
    {
        yield return null;
        float distance = Vector3.SqrMagnitude(t.position - toPos);
        Vector3 velocity = Vector3.zero;
        Vector3 leftRightVector;

        if (leftRight)
        {
            leftRightVector = Vector3.back;
        }
        else
        {
            leftRightVector = Vector3.forward;
        }

        while (distance > 0.5f)
        {
            distance = Vector3.SqrMagnitude(t.position - toPos);
            velocity = Vector3.Cross(t.position, leftRightVector).normalized;
            t.position += velocity * Time.deltaTime * Mathf.Max(distance, 1) * 5;

            var currentPos = t.position;
            var posX = Mathf.Clamp(currentPos.x, -2f, 2f);
            var posY = Mathf.Clamp(currentPos.y, -2f, 2f);
            t.position = new Vector3(posX, posY, 0);
            yield return null;
        }

        t.position = toPos;
        callback();
        PoolObject();
    }


    IEnumerator GameOver(Action callback)
    {
        yield return null;
        float distance = Vector3.SqrMagnitude(t.position);
        Vector3 velocity = Vector3.zero;

        // Heads straight for the center at 5 units per second until within about 0.55 units
        // (squared 0.3), then snaps there, reports to Board and pools itself.
        while (distance > 0.3f)
        {
            distance = Vector3.SqrMagnitude(t.position);
            velocity = -t.position.normalized;
            t.position += velocity * Time.deltaTime * 5;

            var currentPos = t.position;
            var posX = Mathf.Clamp(currentPos.x, -2f, 2f);
            var posY = Mathf.Clamp(currentPos.y, -2f, 2f);
            t.position = new Vector3(posX, posY, 0);
            yield return null;
        }

        t.position = Vector3.zero;
        callback();
        PoolObject();
    }
}
