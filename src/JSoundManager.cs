using UnityEngine;

namespace Zensator
{
    /// <summary>
    /// Plays the AudioClips under Resources/03. Sound: one music source and one for effects.
    /// </summary>
    public class JSoundManager : MonoBehaviour
    {
        const string SoundPath = "03. Sound/";
        static JSoundManager _instance;
        AudioSource _bgm;
        AudioSource _effect;

        public static JSoundManager Instance
        {
            get { return _instance ? _instance : (_instance = new GameObject("JSoundManager").AddComponent<JSoundManager>()); }
        }

        void Awake()
        {
            _bgm = gameObject.AddComponent<AudioSource>();
            _effect = gameObject.AddComponent<AudioSource>();
        }

        /// <summary>
        /// The music that already plays goes on when it is asked for again.
        /// </summary>
        public void PlayBGM(string name, bool loop = true)
        {
            if (_bgm.isPlaying && _bgm.clip && _bgm.clip.name == name)
                return;
            _bgm.clip = Resources.Load<AudioClip>(SoundPath + name);
            _bgm.loop = loop;
            _bgm.Play();
        }

        public void PlayEffectSync(string name, float volume = 1f)
        {
            _effect.PlayOneShot(Resources.Load<AudioClip>(SoundPath + name), volume);
        }
    }
}
