// Stand-in for UnityEngine.Video.VideoPlayer: nothing is decoded. Prepare completes on a later frame,
// time runs while playing, and every clip is taken to last ten seconds.
using System;

namespace UnityEngine.Video
{
    public class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);
        public delegate void ErrorEventHandler(VideoPlayer source, string message);

        public event EventHandler prepareCompleted;
        public event EventHandler seekCompleted;
        /// <summary>
        /// Never raised in this stub; Unity raises it when a clip cannot be opened or played.
        /// </summary>
        public event ErrorEventHandler errorReceived;

        public string url;
        public RenderTexture targetTexture;
        public double length = 10;
        bool _preparing, _seeking;
        double _time;

        public Texture texture => targetTexture;
        public bool isPrepared { get; private set; }
        public bool isPlaying { get; private set; }

        public double time
        {
            get => _time;
            set
            {
                _time = value;
                _seeking = true;
            }
        }

        public void Prepare() => _preparing = true;
        public void Play() => isPlaying = true;
        public void Pause() => isPlaying = false;
        /// <summary>
        /// Ignores both arguments here, unlike Unity, which mutes the given audio track.
        /// </summary>
        public void SetDirectAudioMute(ushort trackIndex, bool mute) { }

        public void Stop()
        {
            isPlaying = false;
            _time = 0;
        }

        void Update()
        {
            if (isPlaying) _time = Math.Min(length, _time + Time.deltaTime);
            if (_preparing)
            {
                _preparing = false;
                isPrepared = true;
                prepareCompleted?.Invoke(this);
            }
            if (_seeking)
            {
                _seeking = false;
                seekCompleted?.Invoke(this);
            }
        }
    }
}
