using UnityEngine;

/// <summary>
/// Sound effects, on the AudioFX object with an AudioSource.
/// </summary>
public class AudioFX : MonoBehaviour {
    public static AudioFX Instance { get; private set; }
    public AudioClip tipClip;
    public AudioClip missileaClip;
    public AudioClip missilebClip;
    private AudioSource audioSource;

    private void Awake() {
        Instance = this;
        this.audioSource = GetComponent<AudioSource> ();
    }

    public void tip() {
        play (tipClip);
    }

    public void missilea() {
        play (missileaClip);
    }

    public void missileb() {
        play (missilebClip);
    }

    private void play(AudioClip clip) {
        this.audioSource.clip = clip;
        this.audioSource.Play ();
    }
}
