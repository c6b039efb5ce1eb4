using UnityEngine;

public static class GameTools
{
    /// <summary>
    /// Plays the clip once at the effect volume; nothing when there is no clip or the volume is 0.
    /// </summary>
    public static void PlayEff(AudioSource source, AudioClip clip)
    {
        float volume = GameRecordUtil.EffectVolumn;
        if (clip != null && volume > 0f)
        {
            source.PlayOneShot(clip, volume);
        }
    }

    /// <summary>
    /// Loops the clip unless it is already playing.
    /// </summary>
    public static void Play(AudioSource source, AudioClip clip)
    {
        if (source.isPlaying && source.clip == clip)
        {
            return;
        }
        source.clip = clip;
        source.loop = true;
        source.Play();
    }
}
