using UnityEngine;

/// <summary>
/// Plays audio from an attached SfxrSynth and removes its GameObject once the synth reports the
/// end.
/// </summary>
public class SfxrAudioPlayer : MonoBehaviour {

	private bool isDestroyed = false;
	private bool needsToDestroy = false;
	private SfxrSynth sfxrSynth;

	// the sound object has been initialized; let's create our AudioSource
	void Start () {
		AudioSource audioSource = gameObject.AddComponent<AudioSource>();
		audioSource.volume = 0.7f;
		audioSource.pitch = 1.0f;
		audioSource.priority = 128;
	}
	
	// check if the clip has ended, in which case we destroy
	void Update () {
		if (needsToDestroy) {
			needsToDestroy = false;
			Destroy();
		}
	}

	/// <summary>
	/// This runs on the audio thread, where Unity objects can't be destroyed, so it only sets a
	/// flag that Update acts on.
	/// </summary>
	void OnAudioFilterRead (float[] __data, int __channels) {
		if (isDestroyed || needsToDestroy) {
			return;
		}

		// if for some reason we are called before we've been assigned a synth
		if (sfxrSynth == null) {
			return;
		}

		// update audio
		bool hasFinished = !sfxrSynth.GenerateAudioFilterData(__data, __channels);

		// check if we need to destroy ourselves
		if (hasFinished) {
			needsToDestroy = true;
		}
	}

	// attach a sfxrSynth object
	public void SetSfxrSynth (SfxrSynth __sfxrSynth) {
		sfxrSynth = __sfxrSynth;
	}

	// destroy this AudioSource softly
	public void Destroy () {
		// isDestroyed makes repeat calls harmless and silences filter calls that still arrive.
		if (!isDestroyed) {
			isDestroyed = true;
			sfxrSynth = null;
            Object.Destroy(gameObject);
		}
	}
}
