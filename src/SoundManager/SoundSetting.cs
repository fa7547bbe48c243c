/*
 * Serializable entry that pairs an audio clip with a volume, a lookup key and a runtime-assigned
 * number.
 */
using System;
using UnityEngine;

[Serializable]
public class SoundSetting
{
    public AudioClip Sound;         // サウンド.
    public float Volume = 1;        // 音量.
    public string Key = "";         // キー.

    // ゲーム起動時に振られたユニークな数値 音声の再生などで使用
    public int UniqueNumber = -1;
}
