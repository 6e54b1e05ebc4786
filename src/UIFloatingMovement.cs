/*
 * Makes a UI element float by looping a DOTween sequence of relative local moves through the
 * offsets in _AnimPositions, after a one-second start wait and a fixed or random delay. Start
 * launches the movement only when offsets exist, StartAnim launches it on demand, and disabling or
 * destroying the object kills the sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Vector3 = UnityEngine.Vector3;

public class UIFloatingMovement : MonoBehaviour
{
    public float                  _delay;
    public List<Vector2>          _AnimPositions;
    public float                  _duration;

    private Sequence              _sequence;

    private IEnumerator Start()
    {
        if (_AnimPositions != null && _AnimPositions.Count > 0)
        {
            yield return new WaitForSeconds(1f);

            StartCoroutine(StartFloatingMovement());
        }
    }
    
    public IEnumerator StartFloatingMovement()
    {
        // A _delay of -1 picks a random wait of 0, 0.5, 1, 1.5 or 2 seconds, since integer
        // Range(0, 5) excludes 5.
        yield return new WaitForSeconds(_delay == -1 ? UnityEngine.Random.Range(0, 5) * 0.5f : _delay);
        
        _sequence = DOTween.Sequence();

        // Each offset gets an equal slice of _duration; with _duration 4 and two offsets, the X
        // moves run 0-2s and 2-4s, and each Y move is inserted at the same start time so both axes
        // move together.
        for (int i = 0; i < _AnimPositions.Count; i++)
        {
            _sequence.Append(
                    gameObject.GetComponent<RectTransform>().DOLocalMoveX(_AnimPositions[i].x, _duration / _AnimPositions.Count).SetRelative().SetEase(Ease.OutQuad))
                .Insert(i * (_duration / _AnimPositions.Count),
                    gameObject.GetComponent<RectTransform>().DOLocalMoveY(_AnimPositions[i].y, _duration / _AnimPositions.Count).SetRelative().SetEase(Ease.InOutQuad)
                );
        }

        // -1 loops forever, and Yoyo plays the sequence back and forth between passes.
        _sequence.SetLoops(-1, LoopType.Yoyo);

    }

    public void StartAnim()
    {
        StartCoroutine(StartFloatingMovement());
    }

    public void OnDisable()
    {
        if (_sequence != null)
        {
            _sequence.Pause();
            _sequence.Kill();
            // Only this panel's sequence is stopped; other running tweens keep going.
            _sequence = null;
        }
    }

    public void OnDestroy()
    {
        if (_sequence != null)
        {
            _sequence.Pause();
            _sequence.Kill();
            _sequence = null;
        }
    }
}
