/*
 * Places effect objects in the world at the screen positions of UI pivots, once per scene, after
 * the base gear box has initialized.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class StoryGearBox : GearBox
{
    [SerializeField]
    private RectTransform[] effectPivot;
    [SerializeField]
    private Transform[] effects;

    protected new void Awake()
    {
        base.Awake();
        StartCoroutine(IESetupPosition());
    }

    private IEnumerator IESetupPosition()
    {
        // Waiting for the frame end lets UI layout settle; effects must be at least as long as
        // effectPivot.
        yield return new WaitForEndOfFrame();
        var camera = Camera.main;
        for (int i = 0; i < effectPivot.Length; i++)
        {
            var pos = camera.ScreenToWorldPoint(effectPivot[i].position);
            pos.z = 0;
            effects[i].position = pos;
        }
    }
}
