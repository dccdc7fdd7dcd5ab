/*
 * Keeps camera UI text in step with a HandheldCamera: the remaining photo count on each data
 * update and the lens name on each lens change.
 */
using TMPro;
using UnityEngine;

public class CameraUI : MonoBehaviour
{
   [SerializeField] private TMP_Text m_PhotoText;
   [SerializeField] private TMP_Text m_LensDisplayText;
   [SerializeField] private TMP_Text zoomAmmount;
   [SerializeField] private HandheldCamera handheldCamera;
   [SerializeField] private GameObject[] OfflineObjects;

   private void OnEnable()
   {
      handheldCamera.OnCameraDataUpdated.AddListener(UpdateRemainingPhotoCount);
      
      handheldCamera.OnNewLensEquipped.AddListener(HandleNewLens);
      // Refreshed at once so the count is right before the first update event arrives.
      UpdateRemainingPhotoCount();
   }

   private void HandleNewLens(LensModifierData lensData)
   {
      // A null lens shows "None".
      m_LensDisplayText.text = lensData != null ? lensData.DebugDisplayName : "None";
   }

   private void OnDisable()
   {
      // Removing listeners here pairs each OnEnable subscription, so re-enabling adds no
      // duplicates.
      handheldCamera.OnCameraDataUpdated.RemoveListener(UpdateRemainingPhotoCount);
      handheldCamera.OnNewLensEquipped.RemoveListener(HandleNewLens);      
   }

   public void UpdateRemainingPhotoCount()
   {
      m_PhotoText.text = $"{handheldCamera.GetRemainingPhotos()}";
   }

   public void SetOnlineStatus(bool status)
   {
      foreach (var item in OfflineObjects)
         item.SetActive(status);
   }
}
