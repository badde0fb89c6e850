/*
 * Counts how often this GameObject is enabled and adds up the time it stays enabled, reporting
 * each enable and disable to GAWrapper under "Panel" with the object's name.
 */
using UnityEngine;
using System;

public class Panalytics : MonoBehaviour {

    int visits;
    TimeSpan time = TimeSpan.Zero;
    DateTime timeStarted = DateTime.MinValue;

    void OnEnable()
    {
        visits++;
        timeStarted = DateTime.Now;
        GAWrapper.Start("Panel", gameObject.name);
    }
    void OnDisable()
    {
        var timeSpent = DateTime.Now - timeStarted;
        time += timeSpent;
        GAWrapper.End("Panel", gameObject.name);
    }
}
