using UnityEngine;
using TMPro;
using UnityEngine.UI;

/// <summary>
/// Single persistent holder of topic animations; a second copy destroys itself on Awake.
/// </summary>
public class TopicVideoManager : MonoBehaviour {

	private int DEBUG_videoTopicIndex; // For debugging ONLY. Just rotates the videos.

	[System.Serializable]
	public class TopicAnimation  {
		public GameObject go = null;
		public float startTime;
		public float endTime;
	}


	public TopicAnimation[] topicAnimations = new TopicAnimation[8];

	// A static property to enable other scripts to use this instance.
	public static TopicVideoManager Instance { get; private set; }

	// For debugging ONLY. Just rotates the videos.
	public TopicAnimation DEBUG_GetNextTopic() {
		// Wraps to 0 after the last entry; the first call returns index 1, not 0.
		DEBUG_videoTopicIndex++;
		if (DEBUG_videoTopicIndex >= topicAnimations.Length) {
			DEBUG_videoTopicIndex = 0;
		}

		return topicAnimations[DEBUG_videoTopicIndex];
	}

	void Awake()
	{
		// If there is already an instance of this script, destroy it.
		if (Instance != null) {
			// Return so the duplicate does not overwrite Instance or hide the animations held by
			// the survivor.
			DestroyImmediate(this.gameObject); // Destroying all objects within.
			return;
		} 
		// If this is the first instance of this script, make it accessible to other scripts.
		Instance = this;
		// This is necessary to make this instance persist between scenes.
		DontDestroyOnLoad(this.gameObject);

		// All animations start hidden; entries with no object are skipped.
		foreach (var topicAnimation in topicAnimations) {
			if (topicAnimation.go != null) {
				topicAnimation.go.SetActive(false);	
			}
		}

		audioTrack = this.gameObject.GetComponentInChildren<AudioSource>();
	}

	public void DeactivateAllVideos() {
		foreach (var topicAnimation in topicAnimations) {
			if (topicAnimation.go != null) {
				topicAnimation.go.SetActive(false);	
			}
		}		
	}

	public bool isPlaying() {
		// Reads through Instance, so it reports the persistent manager's audio even if called on a
		// destroyed duplicate.
		return Instance.audioTrack.isPlaying;
	}

	public AudioSource audioTrack {get; set;}
}
