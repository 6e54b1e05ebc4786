// Stand-in for the Vive media decoder plug-in (HTC.UnityPlugin.Multimedia.ViveMediaDecoder): keeps the decoder state;
// a video file that exists initialises on the next frame (onInitComplete), then "plays" without decoding any frame.
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

namespace HTC.UnityPlugin.Multimedia
{
	public class ViveMediaDecoder : MonoBehaviour
	{
		public enum DecoderState
		{
			INIT_FAIL = -2,
			STOP = -1,
			NOT_INITIALIZED = 0,
			INITIALIZING = 1,
			INITIALIZED = 2,
			START = 3,
			PAUSE = 4,
			SEEK_FRAME = 5,
			BUFFERING = 6,
			EOF = 7
		}

		public string mediaPath;
		public UnityEvent onInitComplete = new UnityEvent();
		public UnityEvent onVideoEnd = new UnityEvent();

		DecoderState _state = DecoderState.NOT_INITIALIZED;

		public void initDecoder(string path, bool enableAllAudioCh = false)
		{
			mediaPath = path;
			if (string.IsNullOrEmpty(path) || !File.Exists(path))
			{
				_state = DecoderState.INIT_FAIL;
				Debug.LogError("ViveMediaDecoder: cannot open " + path);
				return;
			}
			_state = DecoderState.INITIALIZING;
		}

		public void startDecoding()
		{
			if (_state == DecoderState.INITIALIZED || _state == DecoderState.PAUSE) _state = DecoderState.START;
		}

		public void stopDecoding()
		{
			if (_state == DecoderState.NOT_INITIALIZED || _state == DecoderState.INIT_FAIL) return;
			_state = DecoderState.NOT_INITIALIZED;
		}

		internal override string DriverShow()
		{
			return _state.ToString();
		}

		void Update()
		{
			if (_state == DecoderState.INITIALIZING)
			{
				_state = DecoderState.INITIALIZED;
				onInitComplete.Invoke();
			}
		}
	}
}
