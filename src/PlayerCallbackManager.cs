/*
 * Holds the player's named UnityEvents, which gameplay code raises and listeners such as milestone
 * conditions react to. Conditions subscribe to OnPhotoTaken and unsubscribe in the cleanup closure
 * they return. Start replaces null generic events with fresh instances, so code that subscribes or
 * invokes after Start does not hit null. BroadcastPhotoTaken passes a photo to every OnPhotoTaken
 * listener.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class PlayerCallbackManager: MonoBehaviour
{
        [Header("General Events")]
        public UnityEvent OnTutorialCompleted;
        public UnityEvent OnDayPassed;
        
        [Header("Load Data Events")]
        public UnityEvent OnItemPurchased;
        public UnityEvent OnBirdseedUsed;

        public UnityEvent OnNoPhotosLeft;
        public UnityEvent OnFirstDailyLogin;
        
        [Header("Multiplayer Events")]
        public UnityEvent OnMultiplayerSessionJoined;
        public UnityEvent OnOtherPlayerJoined;
        public UnityEvent OnOtherPlayerLeft;

        public UnityEvent OnPostcardSent;
        
        [Header("Photo Events")]
        public UnityEvent<PhotoData> OnPhotoTaken;
        public UnityEvent<BirdDefinition> OnNewBirdDiscovered;

        public UnityEvent<List<UnlockableItem>> OnItemsDiscovered;
        public UnityEvent<List<UnlockableItem>> OnItemsUnlocked;


        [Header("Player data changed")]
        public UnityEvent OnPlayerInventoryChanged;
        
        public UnityEvent<int,int> OnBottleCapsUpdated;
        public UnityEvent<int,int> OnRainbowCapsUpdated;
        
        public UnityEvent OnMilestoneProgressUpdate;
        public UnityEvent OnMilestonesCreated;
        public UnityEvent OnPlayerDataLoaded;

        public UnityEvent OnCameraGrabbed;
        public UnityEvent OnCameraReleased;

        /// <summary>
        /// Pairs a condition with an action, the same shape as the cleanup closure each condition's
        /// Initialize returns; it is not created here.
        /// </summary>
        public List<(MilestoneCondition, System.Action)> actionsCached;
        
        void Start()
        {
                // Only these five generic events are checked; the rest stay as Unity serialized
                // them.
                if (OnBottleCapsUpdated == null)
                        OnBottleCapsUpdated = new UnityEvent<int, int>();
                
                if (OnPhotoTaken == null)
                        OnPhotoTaken = new UnityEvent<PhotoData>();

                if (OnNewBirdDiscovered == null)
                        OnNewBirdDiscovered = new UnityEvent<BirdDefinition>();
                
                if (OnItemsDiscovered == null)
                        OnItemsDiscovered =  new UnityEvent<List<UnlockableItem>>();
                
                if (OnItemsUnlocked == null)
                        OnItemsUnlocked = new UnityEvent<List<UnlockableItem>>();
        }

        public void BroadcastPhotoTaken(PhotoData data)
        {
                
                // Listeners run synchronously inside this call, so every subscribed photo
                // condition has checked the photo before it returns.
                OnPhotoTaken.Invoke(data);
        }
        
         
}
