// Stand-in for Unity's audio (clips and sources that log what they play) and for WWW, which
// does a real HTTP GET. The setting WWW_HOST (e.g. http://127.0.0.1:8080), when set, replaces the
// scheme and host of every URL so that a run can point it at this machine.
using System;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class AudioClip : Object
	{
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip clip = new AudioClip();
			clip.name = name;
			return clip;
		}
	}

	public class AudioSource : Behaviour
	{
		public void PlayOneShot(AudioClip clip, float volumeScale)
		{
			Debug.Log("AudioSource " + gameObject.name + " plays " + clip.name + " at volume " + volumeScale);
		}
	}

	public class WWW
	{
		private static readonly HttpClient _client = new HttpClient();
		private readonly Task<string> _request;

		public WWW(string url)
		{
			string host = Environment.GetEnvironmentVariable("WWW_HOST");
			if (!string.IsNullOrEmpty(host)) {
				url = host.TrimEnd('/') + new Uri(url).PathAndQuery;
			}
			_request = Get(url);
		}

		private static async Task<string> Get(string url)
		{
			HttpResponseMessage response = await _client.GetAsync(url);
			response.EnsureSuccessStatusCode();
			return await response.Content.ReadAsStringAsync();
		}

		public bool isDone {
			get { return _request.IsCompleted; }
		}

		public string error {
			get { return _request.IsFaulted ? _request.Exception.GetBaseException().Message : null; }
		}

		public string text {
			get { return _request.IsCompletedSuccessfully ? _request.Result : ""; }
		}
	}
}

namespace UnityEngine.SocialPlatforms
{
	// Placeholder so that the scripts' using line compiles; nothing uses it.
	public interface ISocialPlatform
	{
	}
}

namespace UnityEngine.UI
{
	// Placeholder so that the scripts' using line compiles; nothing uses it.
	public class Text
	{
	}
}
