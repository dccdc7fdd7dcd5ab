/*
 * Keeps this bird's animator "TimeScale" parameter matched to the shared time manager's scale
 * every frame. It also exposes the chest bone's facing for other code to read.
 */
using UnityEngine;

public class Bird : MonoBehaviour
{
    // Update is called once per frame
    void Update()
    {
        // The parameter is written only when it differs, and a missing animator skips the sync
        // entirely.
        if (m_Animator && m_Animator.GetFloat("TimeScale") != CustomTimeManager.Instance.TimeScale)
        {
            m_Animator.SetFloat("TimeScale", CustomTimeManager.Instance.TimeScale);
        }
    }

    // Getters
    public Vector3 ForwardDirection
    {
        // Facing comes from the chest bone, not from the root transform.
        get { return m_ChestTransform.forward; }
    }



    public string Name;

    [SerializeField] Animator m_Animator;
    [SerializeField] BirdDefinitionData definitionData;

    public Transform[] BorderPoints;
    [SerializeField] private Transform m_ChestTransform;
}
