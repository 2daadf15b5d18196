using System;
using System.Text;
using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// Sound clips (PCM WAV resources) shared by name.
	/// </summary>
	public class SharedSounds : SharedResources<AudioClip>
	{
		protected override AudioClip LoadResource(string name)
		{
			byte[] data = ResourcesProvider.LoadData(name);
			if (data == null || data.Length < 12 || Encoding.ASCII.GetString(data, 0, 4) != "RIFF" || Encoding.ASCII.GetString(data, 8, 4) != "WAVE")
				return null;

			int channels = 0, frequency = 0, bits = 0;
			for (int pos = 12; pos + 8 <= data.Length; pos += 8 + BitConverter.ToInt32(data, pos + 4))
			{
				string chunk = Encoding.ASCII.GetString(data, pos, 4);
				if (chunk == "fmt ")
				{
					channels = BitConverter.ToInt16(data, pos + 10);
					frequency = BitConverter.ToInt32(data, pos + 12);
					bits = BitConverter.ToInt16(data, pos + 22);
				}
				else if (chunk == "data" && channels > 0 && bits > 0)
				{
					int bytes = bits / 8, samples = Math.Min(BitConverter.ToInt32(data, pos + 4), data.Length - pos - 8) / (channels * bytes);
					float[] pcm = new float[samples * channels];
					for (int i = 0; i < pcm.Length; i++)
						pcm[i] = bytes == 1 ? (data[pos + 8 + i] - 128) / 128f : BitConverter.ToInt16(data, pos + 8 + i * bytes + bytes - 2) / 32768f;
					AudioClip clip = AudioClip.Create(name, samples, channels, frequency, false);
					clip.SetData(pcm, 0);
					return clip;
				}
			}
			return null;
		}
	}
}
