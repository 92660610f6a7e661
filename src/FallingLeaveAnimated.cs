/*
 * Animates a leaf falling onto its slot with DOTween and pays score on collection. LetsGo runs
 * three tweens over one random duration: a slide to centre, a drop to world Y 0, and a spin.
 * Collect may come mid-fall, and scoring waits until the drop tween completes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class FallingLeaveAnimated : MonoBehaviour
{
    public Transform leave;
    public Transform rotationParent;
    public Vector2 fallingTimeMinMax = Vector3.one;
    public float centerOnSpotTime = 0.3f;
    public float startHeight = 20;
    public int turnsToMake = 6;
    public float leaveBeginOffset = 4;

    float endVal = -3;

    [Space]
    public int scoreOnCollect = 100;

    bool completed;

    void Awake()
    {
        // The leaf stays hidden until LetsGo starts the fall.
        rotationParent.gameObject.SetActive(false);
    }

    public void LetsGo()
    {
        rotationParent.gameObject.SetActive(true);
        leave.localPosition = Vector3.right * leaveBeginOffset;
        rotationParent.localPosition = Vector3.up * startHeight;
        var duration = Random.Range(fallingTimeMinMax.x, fallingTimeMinMax.y);

        // This tween ends centerOnSpotTime before the drop does, so the leaf is centred before it
        // lands. For example, a duration of 2 with 0.3 gives 1.7 s.
        leave.DOLocalMoveX(0, duration - centerOnSpotTime);
        rotationParent.DOMoveY(0, duration)
            .OnComplete(() =>
            {
                completed = true;
            });
        // WorldAxisAdd adds turnsToMake full turns plus a random extra angle to the current
        // rotation, so the final facing varies.
        rotationParent.DOLocalRotate(new Vector3(0, 360 * turnsToMake + Random.Range(0f, 360f), 0), duration,
            RotateMode.WorldAxisAdd);
    }

    public void Collect()
    {
        StartCoroutine(WaitForCollect());
    }

    IEnumerator WaitForCollect()
    {
        // Waits until the fall has completed, so a leaf is only scored once it has landed.
        while (!completed)
            yield return null;

        ScoreManager.Instance.AddScore(scoreOnCollect);

        Destroy(gameObject);
    }
}
