/*
 * Blinks a list of objects in a staggered pattern, each one running a further _flashTimeOffset
 * behind the one before.
 */
using System.Collections.Generic;
using UnityEngine;

public class FlashingDanger : MonoBehaviour
{
    [SerializeField] private List<GameObject> _flashObjects;

    [SerializeField] private float _time = 10f;

    [SerializeField] private float _flashTickDuration = .9f;
    [SerializeField] private float _flashTimeOffset = .3f;

    private void Start()
    {
        foreach (var o in _flashObjects)
            o.SetActive(false);
    }

    private void Update()
    {
        _time += Time.deltaTime;
        var time=_time;
        foreach (var obj in _flashObjects)
        {
            time -= _flashTimeOffset;
            // Each object is on for the first half of every tick. At _time 10 the first object
            // sees 9.7, and 9.7 % 0.9 = 0.7, so it is off; the second sees 9.4, which gives 0.4,
            // so it is on.
            if (time % _flashTickDuration < _flashTickDuration/2)
                obj.SetActive(true);
            else
                obj.SetActive(false);
        }
    }
}
