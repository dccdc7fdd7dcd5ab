/*
 * Asks the first HandheldCamera found to clean up its photos.
 */
using UnityEngine;

public class Test_PhotCleanupButton : MonoBehaviour
{
	public void CleanupPhotos() {
		var camera = FindFirstObjectByType<HandheldCamera>();
		if (camera) {
			camera.CleanupPhotos();
		}
	}
}
