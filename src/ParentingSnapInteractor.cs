/*
 * SnapInteractor subclass that adds no members of its own.
 */
using Oculus.Interaction;
using UnityEngine;

public class ParentingSnapInteractor : SnapInteractor
{

}
