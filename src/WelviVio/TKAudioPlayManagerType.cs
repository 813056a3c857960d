/*
 * Distinguishes looping sounds from one-shot effects for audio playback.
 */
using System.Runtime.Serialization.Formatters.Binary;
using Framework;
using CalvaLor;
using UnityEngine;

namespace WelviVio
{
    public enum TKAudioPlayManagerType
    {
        LOOP,//反复执行的音效
        ONCE,//特效
    }
}
