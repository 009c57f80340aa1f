/*
 * Fades named sounds in and out on caller-supplied GameObjects that each carry an AudioSource.
 * Callers normally use LaunchSoundIfNeeded, which moves an object between the static playing and
 * dying lists and starts a fade-in only when the sound name changes. Coroutines run on the
 * Instance set in Awake, so Awake must have run before any static call. SoundFadeOut checks the
 * playing list every frame, so relaunching a sound stops a fade-out that is in progress.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour
{
	static SoundManager Instance;
    /// <summary>
    /// Static so the static API can use them. A sound object is in playingAudiosources while it
    /// should keep playing and in dyingAudiosources while it is fading out to a stop.
    /// </summary>
    static List<GameObject> playingAudiosources;
    static List<GameObject> dyingAudiosources;

    /// <summary>
    /// Replacing the lists forgets any object tracked before this Awake.
    /// </summary>
    void Awake() {
        playingAudiosources = new List<GameObject>();
        dyingAudiosources = new List<GameObject>();
        Instance = this;
        
    }
    public static void PlaySound(GameObject GOSound, string file, float volume)
    {
        Instance.StartCoroutine(SoundFadeIn(GOSound, file, volume));    
    }
    public static void StopSound(GameObject GOSound)
    {
        playingAudiosources.Remove(GOSound);
        if (!dyingAudiosources.Contains(GOSound))
        {
            dyingAudiosources.Add(GOSound);
        }
        Instance.StartCoroutine(SoundFadeOut(GOSound));
        
    }
    public static void LaunchSoundIfNeeded(string newSound, string oldSound, GameObject SoundGO,float volume)
    {
        // An empty name means "stop this object"; any other name keeps it in the playing list.
        if(newSound != string.Empty)
        {
            if (!playingAudiosources.Contains(SoundGO))
            {
                playingAudiosources.Add(SoundGO);
            }
            dyingAudiosources.Remove(SoundGO);
            
            // The same name as last time keeps the clip running and only sets the volume, with no
            // fade.
            if (newSound != oldSound)
            {
                PlaySound(SoundGO, newSound, volume);
                
            }
            else
            {
                AjusterVolume(SoundGO, volume);
            }
           
            
        }
        else
        {
            playingAudiosources.Remove(SoundGO);
            
            // This guard stops a second fade-out coroutine from starting for an object that is
            // already dying. StopSound's own Contains check then leaves the list unchanged.
            if (!dyingAudiosources.Contains(SoundGO))
            {
               
                dyingAudiosources.Add(SoundGO);
                StopSound(SoundGO);
            }
        }
    }




    static IEnumerator SoundFadeIn(GameObject GOSound,string file, float volume) 
    {
        AudioSource audioSource = GOSound.GetComponent<AudioSource>();
        audioSource.clip = Resources.Load("Sounds/"+file, typeof(AudioClip)) as AudioClip;
        audioSource.volume = 0;
        audioSource.Play();
        float _volume = 0;
        while (_volume < volume)
        {
            _volume += 0.3f * Time.deltaTime;
            audioSource.volume = _volume;
            yield return null;
        }
        // The last step can overshoot, so the volume is set exactly to the target.
        audioSource.volume = volume;
        yield return 1;
    }
    public static void AjusterVolume(GameObject GOSound, float volume)
    {
        
        AudioSource audioSource = GOSound.GetComponent<AudioSource>();
        audioSource.volume = volume;
        
    }
	
    
	/// <summary>
	/// Ramps down from the current volume by 0.3 per second; starting at 0.6 takes about 2 seconds.
	/// </summary>
	static IEnumerator SoundFadeOut(GameObject GOSound)
	{

        AudioSource audioSource = GOSound.GetComponent<AudioSource>();
		float volume = audioSource.volume;
		while (volume > 0) {
            // If the sound was relaunched, the fade stops and the volume stays where it was, for
            // the new fade-in or AjusterVolume to set.
            if (playingAudiosources.Contains(GOSound))
            {
                break;
            }

            volume -= 0.3f * Time.deltaTime;
			audioSource.volume = volume;
			yield return null;
		}
        if (!playingAudiosources.Contains(GOSound))
        {
            audioSource.Stop();
            // A stopped source is left at volume 1; SoundFadeIn restarts from 0 anyway. A source
            // asked to play again keeps the volume its new fade-in or adjustment gives it.
            audioSource.volume = 1;
        }
        // Leaving the dying list once finished lets a later empty-name call stop the object again.
        if (dyingAudiosources.Contains(GOSound))
        {
            dyingAudiosources.Remove(GOSound);
            audioSource.Stop();
        }
        yield return 1;
    }
}
