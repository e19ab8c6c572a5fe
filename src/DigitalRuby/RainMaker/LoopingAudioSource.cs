namespace DigitalRuby.RainMaker
{
    using UnityEngine;

    /// <summary>
    /// Utility class to handle looping audio sources with fades
    /// </summary>
    public class LoopingAudioSource
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="script">Script</param>
        /// <param name="clip">Audio clip to play</param>
        public LoopingAudioSource(MonoBehaviour script, AudioClip clip)
        {
            AudioSource = script.gameObject.AddComponent<AudioSource>();
            AudioSource.loop = true;
            AudioSource.clip = clip;
            AudioSource.Stop();
            TargetVolume = 1.0f;
        }

        /// <summary>
        /// Audio source
        /// </summary>
        public AudioSource AudioSource { get; private set; }

        /// <summary>
        /// Volume to fade in/out over time
        /// </summary>
        public float TargetVolume { get; private set; }

        /// <summary>
        /// Play a sound
        /// </summary>
        /// <param name="targetVolume">Target volume</param>
        public void Play(float targetVolume)
        {
            if (!AudioSource.isPlaying)
            {
                // Only a stopped source restarts from silence, so calling Play while it is playing
                // changes the target without a jump.
                AudioSource.volume = 0.0f;
                AudioSource.Play();
            }
            TargetVolume = targetVolume;
        }

        /// <summary>
        /// Stop a sound
        /// </summary>
        public void Stop()
        {
            // Only lowers the target; Update stops the source once the volume falls below 0.01.
            TargetVolume = 0.0f;
        }

        /// <summary>
        /// Update
        /// </summary>
        public void Update()
        {
            if (AudioSource.isPlaying)
            {
                // Moves a deltaTime fraction of the remaining gap each frame, e.g. volume 0,
                // target 1, deltaTime 0.02 gives 0.02; Mathf.Lerp clamps the fraction to 1.
                float newValue = Mathf.Lerp(AudioSource.volume, TargetVolume, Time.deltaTime);
                AudioSource.volume = newValue;
                // At ordinary frame times the volume only nears zero and never reaches it.
                if (TargetVolume == 0.0f && newValue < 0.01f)
                {
                    AudioSource.Stop();
                }
            }
        }
    }
}
