/*
 * Provides a configuration named AudioConfiguration that holds music and sound-effect volume
 * levels.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace CyleTia.Configuration
{
    public class AudioConfiguration : ProjectConfiguration
    {
        public AudioConfiguration()
            : base("AudioConfiguration")
        { }

        public float MusicVolume = 0.33f;
        public float SFXVolume = 0.6f;
    }
}
