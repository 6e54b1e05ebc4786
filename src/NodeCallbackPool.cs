/*
 * Runs node-loading callbacks one at a time, queuing the rest by node id and starting the next
 * when CallbackEnd reports the previous one finished. Callers go through
 * CheckTimeUpdateLoadingAndPauseIfNeededCoroutine, which runs the callback at once or queues it.
 * Once more than half a second has passed since the last screen update, it queues the callback,
 * updates the loading screen text and percentage, and yields a tenth of a second first. After more
 * than 300 callbacks in a row, the next start is handed to the end-of-frame loop that the
 * constructor starts. StopAllAndClean turns every public method into a no-op.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class NodeCallbackPool
{
    private const float _timeUpdateLoadingScreen = 0.5f;

    private bool _isWaiting;
    private bool _isCallbackRunning;
    private int _nbCallbackRun;
    private bool _runOnOtherCoroutine;
    private float _progress;
    private bool _stop;

    private float _timeStart = -1f;
    /// <summary>
    /// Keyed by node id, so queued callbacks run in ascending id order rather than arrival order,
    /// and Add throws ArgumentException if the same id is queued twice.
    /// </summary>
    private SortedDictionary<int, Callback> _callbackPool = new SortedDictionary<int, Callback>();
    private string _loadingAssemblyPartMessage = "";

    /// <summary>
    /// When callbacks call CallbackEnd synchronously, each start happens inside the previous
    /// callback's call; passing this count defers the next start to PoolCoroutine so that nesting
    /// restarts from the coroutine.
    /// </summary>
    private int _nbMaxCallbackCalledToAvoidCallStackException = 300;

    public NodeCallbackPool()
    {
        _timeStart = Time.realtimeSinceStartup;
        _loadingAssemblyPartMessage = InternalLangManager.Instance.GetString("INTERNALM3PSYSAZA_LoadingConponent");
        _callbackPool = new SortedDictionary<int, Callback>();
        ResourcesManager.Instance.StartCoroutine(PoolCoroutine());
    }

    /// <summary>
    /// Clearing _isWaiting before StartCallbackIfFree is what releases a queue that the
    /// 300-callback limit paused.
    /// </summary>
    IEnumerator PoolCoroutine()
    {
        while (!_stop)
        {
            yield return new WaitForEndOfFrame();
            if (_runOnOtherCoroutine)
            {
                _runOnOtherCoroutine = false;
                _isWaiting = false;
                StartCallbackIfFree();
            }
        }
    }

    public IEnumerator CheckTimeUpdateLoadingAndPauseIfNeededCoroutine(string nameNode, int nodeId, Callback callback)
    {
        if (!_stop)
        {
            if (!_isWaiting && _nbCallbackRun > _nbMaxCallbackCalledToAvoidCallStackException)
            {
                _isWaiting = true;
                _runOnOtherCoroutine = true;
                _nbCallbackRun = 0;
            }

            // Example: if the last screen update was 0.6 s ago, the callback is queued, the screen
            // shows the message, nameNode and the last reported progress, and the queue resumes
            // 0.1 s later, lowest node id first.
            if (!_runOnOtherCoroutine && Time.realtimeSinceStartup - _timeStart > _timeUpdateLoadingScreen)
            {
                _callbackPool.Add(nodeId, callback);
                _isWaiting = true;

                AbstractView.AbstractInstance?.SetLoadingScreenTopText(_loadingAssemblyPartMessage + " " + nameNode);
                AbstractView.AbstractInstance?.SetLoadingScreenPercentage(_progress);
                _timeStart = Time.realtimeSinceStartup;
                yield return new WaitForSeconds(0.1f);
                _isWaiting = false;
                StartCallbackIfFree();
            }
            else if (!_isWaiting && !_isCallbackRunning && _callbackPool.Count == 0)
            {
                // Runs inline only when nothing is queued, running or paused; the callback must
                // later lead to CallbackEnd, otherwise _isCallbackRunning stays true and every
                // later callback just waits in the pool.
                _nbCallbackRun++;
                _isCallbackRunning = true;
                callback?.Invoke();
            }
            else
            {
                _callbackPool.Add(nodeId, callback);
                if (!_isWaiting)
                {
                    StartCallbackIfFree();
                }
            }
        }
    }

    /// <summary>
    /// Stores progressLoad for the next loading-screen update, then either starts the next queued
    /// callback or, past the limit, leaves it for PoolCoroutine.
    /// </summary>
    public void CallbackEnd(float progressLoad)
    {
        if (!_stop)
        {
            _progress = progressLoad;
            if (_callbackPool.Count > 0)
            {
                _isCallbackRunning = false;
                if (!_isWaiting && _nbCallbackRun > _nbMaxCallbackCalledToAvoidCallStackException)
                {
                    _isWaiting = true;
                    _runOnOtherCoroutine = true;
                    _nbCallbackRun = 0;
                }
                else
                {
                    StartCallbackIfFree();
                }
            }
            else
            {
                _isCallbackRunning = false;
            }
        }
    }

    private void StartCallbackIfFree()
    {
        if (_callbackPool.Count > 0 && !_isCallbackRunning && !_isWaiting)
        {
            _isCallbackRunning = true;
            var firstCallback = _callbackPool.First();
            // Removal comes before Invoke because a callback that calls CallbackEnd synchronously
            // would otherwise start this same entry again.
            _callbackPool.Remove(firstCallback.Key);
            _nbCallbackRun++;
            firstCallback.Value?.Invoke();
        }
    }

    /// <summary>
    /// The stop flag is one-way: nothing here clears it, so the end-of-frame loop exits and this
    /// instance cannot be restarted.
    /// </summary>
    public void StopAllAndClean(int levelNode = -1)
    {
        if (!_stop)
        {
            _stop = true;
            _callbackPool.Clear();
            _progress = 0;
        }
    }
}
