// Stands in for the sfxr synth library (SfxrSynth), which no package serves: only the members
// the game calls, making a plain decaying square tone.

/// <summary>
/// A square wave at startFrequency that fades out linearly over length seconds, at 44100 Hz.
/// </summary>
public class SfxrSynth {

	public float startFrequency = 440;
	public float length = 0.1f;

	private const int SAMPLE_RATE = 44100;
	private const float VOLUME = 0.25f;

	private int position;

	/// <summary>
	/// Fills data with interleaved frames (the same sample on every channel) and returns false
	/// once the sound has ended; frames past the end are silent.
	/// </summary>
	public bool GenerateAudioFilterData (float[] data, int channels) {
		int total = (int)(length * SAMPLE_RATE);
		for(int i = 0; i + channels <= data.Length; i += channels){
			float sample = 0;
			if(position < total){
				float phase = position * startFrequency / SAMPLE_RATE % 1f;
				sample = (phase < 0.5f ? 1 : -1) * VOLUME * (1 - (float)position / total);
				position++;
			}
			for(int c = 0; c < channels; c++){
				data[i + c] = sample;
			}
		}
		return position < total;
	}
}
