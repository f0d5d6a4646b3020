/*
 * After 0.8 s of real time, moves this AudioSource onto the first mixer group with the same name
 * in the settings window's audio mixer, so its volume follows that mixer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Rendering;
using Object = UnityEngine.Object;

public class AudioHelper : MonoBehaviour
{
    void Start()
    {
        StartCoroutine(SetAudio());
    }

    IEnumerator SetAudio()
    {
        // WaitForSecondsRealtime ignores timeScale, so the swap still happens while the game is
        // paused.
        yield return new WaitForSecondsRealtime(0.8f);
        AudioSource audioSource = GetComponent<AudioSource>();

        if (audioSource.outputAudioMixerGroup)
        {
            string name = audioSource.outputAudioMixerGroup.name;
            audioSource.outputAudioMixerGroup = Assets.IntenseTPS.Scripts.Common.GenSingleton<Assets.IntenseTPS.Scripts.Common.MainUI>.Instance.settingWindow.audioMixer.FindMatchingGroups(name)[0];
        }
    }


}
