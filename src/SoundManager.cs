/*
 * Plays per-mission music in which each Music pairs an intro clip with a looping clip. Start picks
 * the track from the active mission index, and Previous and Next wrap around the album and stop a
 * pending loop switch. If something is already playing, FadeOut lowers the volume over about half
 * a second and waits another half second. ChangeMusic then restarts at full volume with the intro,
 * and PlayLoopPart swaps to the loop clip once the intro's length has elapsed. Coroutines are
 * started and stopped by name string.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Music
{
    public AudioClip intro;
    public AudioClip loop;

    private Music() {
        this.intro = null;
        this.loop = null;
    }
    private Music(AudioClip intro, AudioClip loop) {
        this.intro = intro;
        this.loop = loop;
    }
}
public class SoundManager : MonoBehaviour
{
    public Music[] album;
    private int track;
    private AudioSource audioSource;
    /// <summary>
    /// track starts as the active mission index, so album needs an entry for every mission index.
    /// </summary>
    public Music Current { get { return album[track]; } }

    void Start()
    {
        audioSource = GetComponent<AudioSource>();
        track = MissionsManager.activeMission;
        PlayMusicWithIntro(album[track]);
    }

    public void PlayPause() {
        if (!audioSource.isPlaying)
            audioSource.Play();
        else
            audioSource.Pause();
    }

    public void PreviousSong() {
        StopCoroutine("PlayLoopPart");
        // Wraps around: from track 0 it goes to the last entry.
        track = (track == 0) ? album.Length - 1 : track -= 1;
        PlayMusicWithIntro(album[track]);
    }

    public void NextSong() {
        StopCoroutine("PlayLoopPart");
        track = (track += 1) % album.Length;
        PlayMusicWithIntro(album[track]);
    }

    public void PlayMusicWithIntro(Music music) {
        if (!audioSource.isPlaying)
            ChangeMusic(music);
        else
            StartCoroutine("FadeOut", music);
    }
        
    IEnumerator PlayLoopPart(Music music) {
        yield return new WaitForSeconds(music.intro.length);
        // The intro must still be the current clip, so the loop never replaces a different track
        // chosen meanwhile.
        if (audioSource.clip == music.intro) {
            audioSource.clip = music.loop;
            audioSource.loop = true;
            audioSource.Play();
        }
    }

    IEnumerator FadeOut(Music music) {
        float startVolume = audioSource.volume;
        while (audioSource.volume > 0) {
            // Lowers the volume by startVolume every 0.5 s, so from 1 it reaches 0 in about half a
            // second.
            audioSource.volume -= startVolume * Time.deltaTime / 0.5f;
            yield return null;
        }
        yield return new WaitForSeconds(0.5f);
        ChangeMusic(music);
    }

    void ChangeMusic(Music music) {
        audioSource.volume = 1f;
        audioSource.clip = music.intro;
        audioSource.Play();
        StartCoroutine("PlayLoopPart", music);
    }
}
