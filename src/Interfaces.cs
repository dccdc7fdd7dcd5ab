/*
 * Declares shared contracts for condition checks, consumable and grabbable items, tutorial step
 * callbacks, views, list rows and unlockable store items.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public interface ICondition
{
    bool Evaluate();
}

/// <summary>
/// Generic form of ICondition that judges a supplied value instead of its own state.
/// </summary>
public interface IConditionT<T>
{
    bool Evaluate(T data);
}

public interface IConsumable
{
    public void Use();
}

public interface IGrabbable
{
    public void SetHeld(bool isHeld);
    public bool IsHeld();
}

public interface ITutorialStepRuntime
{
    /// <summary>
    /// Gets the step and its director at the start; the other three calls report inaction,
    /// completion and the step's end.
    /// </summary>
    void OnStepStarted(TutorialStep step, TutorialDirector director);
    void OnPlayerInaction();
    void OnPlayerActionCompleted();
    void OnStepEnded();
}

public interface IView
{
    void UpdateVisuals();
}

public interface IView<T>
{
    void UpdateVisuals(T Data);
}

public interface IUIListElement<T>
{
    /// <summary>
    /// onClick defaults to null, so callers may bind data without a click handler.
    /// </summary>
    void SetData(T data, Action<T> onClick = null);
    void ClearData();
    void UpdateVisuals();
}

public interface IUnlockable
{
    public string itemID { get; set; }
    public string DisplayName { get; set; }
    public Sprite StoreVisual { get; set; }
    public GameObject GameplayTarget { get; set; }
    public List<Milestone> MilestoneList { get; set; }
    public int StorePrice { get; set; }

    public void Unlock();
    public void Discover();
}

/// <summary>
/// Has no members, so implementing it requires nothing.
/// </summary>
public interface IPublicFacingInterface
{
}
