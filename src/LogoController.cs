/*
 * StartLogo shows the logo object for logoDuration seconds, then hides it and raises
 * OnLogoCompleted.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class LogoController : MonoBehaviour
{
    [SerializeField] private GameObject logo;
    [SerializeField] private float logoDuration = 3f;

    public UnityEvent OnLogoCompleted;

    public void StartLogo()
    {
        StartCoroutine(LogoRoutine());
    }

    private IEnumerator LogoRoutine()
    {
        logo.SetActive(true);
        // This wait uses scaled time, so a time scale of zero keeps the logo up.
        yield return new WaitForSeconds(logoDuration);
        logo.SetActive(false);
        OnLogoCompleted.Invoke();
    }
}
