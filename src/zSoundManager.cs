/*
 * Applies zUserData volume settings to the music AudioSource on the main camera and to farm sound
 * effects, sets up 3D effect sources from zData sound entries, and plays looping background music.
 */
using UnityEngine;

public class zSoundManager : MonoBehaviour {

    public static zSoundManager Am;

    // Use this for initialization
    void Start()
    {
        // Am is only assigned when Start runs, so any call that reaches Am before then finds it
        // null.
        Am = this;
    }

    // Update is called once per frame
    void Update()
    {
    }

    
    public void UpdateBGMVolume()
    {
        float bgm = zUserData.Instance.setting_bgm;
        // Music lives on an AudioSource of the main camera; without one the call does nothing.
        AudioSource bgm_audio = Camera.main.gameObject.GetComponent<AudioSource>();
        if (bgm_audio)
        {
            bgm_audio.volume = bgm;
        }
    }
    public void UpdateSFXVolume()
    {
        zFarmLand farm = zGameLogic.Instance().GetFarm();
        if (null != farm)
        {
            farm.UpdateSFXVolume();
        }
    }



    public bool Prepare3DSFX(AudioSource audioSource, int sfxId, bool bLoop)
    {
        zData.SoundInfo info = zData.GetSoundInfo(sfxId);
        AudioClip clip = Resources.Load<AudioClip>("sound/"+info.res);
        audioSource.clip = clip;
        audioSource.loop = bLoop;
        // Entry volume is a percentage scaled by the sfx setting, e.g. volume 80 with setting_sfx
        // 0.5 gives 0.8 × 0.5 = 0.4.
        audioSource.volume = ((float)info.volume)/100 * zUserData.Instance.setting_sfx;
        audioSource.spatialBlend = 1f;
        audioSource.rolloffMode = AudioRolloffMode.Linear;
        audioSource.minDistance = zConfig.sfx_min_dist;
        audioSource.maxDistance = zConfig.sfx_max_dist;

        return true;
    }

    public void PlayMusic(string name)
    {
        AudioSource musicPlayer = Camera.main.gameObject.GetComponent<AudioSource>();
        if (musicPlayer)
        {
            if (musicPlayer.isPlaying)
            {
                musicPlayer.Stop();
            }
            AudioClip clip = Resources.Load<AudioClip>(name);
            musicPlayer.clip = clip;
            musicPlayer.loop = true;
            musicPlayer.volume = zUserData.Instance.setting_bgm;
            musicPlayer.Play();
        }
    }
}
