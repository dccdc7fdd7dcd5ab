/*
 * Small condition types: WaitSeconds and ClickButton answer a parameterless Evaluate, while
 * PhotographBirdCondition implements IConditionT<PhotoData> and asks a photo whether it holds the
 * configured bird.
 */
using System;
using UnityEngine;

public abstract class SerializableCondition
{
    public abstract bool Evaluate();
}

[Serializable]
public class WaitSeconds : SerializableCondition
{
    public float seconds = 1f;
    private float _startTime;
    private bool _started;

    public override bool Evaluate()
    {
        if (!_started)
        {
            _started = true;
            // The clock starts on the first Evaluate and is never reset, so with seconds 1, calls
            // at 5.0 s and 6.0 s return false and then true.
            _startTime = Time.time;
        }
        return Time.time - _startTime >= seconds;
    }
}

[Serializable]
public class ClickButton : SerializableCondition
{
    public string buttonId;

    public override bool Evaluate()
    {
        return false;
    }
}

[Serializable]
public class PhotographBirdCondition : IConditionT<PhotoData>
{
    [SerializeField] private BirdDefinition targetBirdDefinition;

    public bool Evaluate(PhotoData photoData)
    {
        return photoData.HasThisBird(targetBirdDefinition, false);
    }
}
