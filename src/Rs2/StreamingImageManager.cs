using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Rs2
{
	public class StreamingImageManager : MonoSingleton<StreamingImageManager>
	{
		private Dictionary<string, Texture2D> _bannerImage = new Dictionary<string, Texture2D>();
		private Coroutine _loadCoroutine;

		#region publicMethod

		public void GetBannerImage(string key, Action<Texture2D> callback)
		{
#if UNITY_EDITOR && !UNITY_ANDROID
			return;
#endif

#pragma warning disable 162

			if (string.IsNullOrEmpty(key))
				return;

			if (_bannerImage.ContainsKey(getFileName(key)))
			{
				callback(_bannerImage[getFileName(key)]);
				return;
			}

			if (_loadCoroutine != null)
			{
				StopCoroutine(_loadCoroutine);
				_loadCoroutine = null;
			}

			_loadCoroutine = StartCoroutine(loadImageFromBytes(getPath(key), (loadFromBytes) => {
				if (loadFromBytes)
				{
					callback(_bannerImage[getFileName(key)]);
					_loadCoroutine = null;
				}
				else
				{
					_loadCoroutine = StartCoroutine(loadImage(key, (downLoad) => {
						if(downLoad)
						{
							callback(_bannerImage[getFileName(key)]);
							saveImageFile(_bannerImage[getFileName(key)], key);
							_loadCoroutine = null;
							return;
						}							
					}));
				}
			}));

#pragma warning restore 162

		}

		#endregion


		#region privateMethod
		private IEnumerator loadImage(string url, Action<bool> callback)
		{
#pragma warning disable 162
			if(string.IsNullOrEmpty(url))
				yield break;

			WWW www = new WWW(url);

			yield return www;

			if (www.bytes.Length > 0)
			{
				if (_bannerImage.ContainsKey(getFileName(url)))
				{
					callback(true);
					yield break;
				}
				
				_bannerImage.Add(getFileName(url), www.texture);
				callback(true);
			}
			else
			{
				callback(false);
			}       
#pragma warning restore 162
		}

		private IEnumerator loadImageFromBytes(string url, Action<bool> callback)
		{
			Texture2D texture = new Texture2D(0, 0, TextureFormat.ARGB32, false);

			FileInfo info = new FileInfo(url);

			if(!info.Exists)
			{
				callback(false);
				yield break;
			}

			byte[] imageBytes = System.IO.File.ReadAllBytes(url);

			if (!texture.LoadImage(imageBytes))
			{
				callback(false);
				yield break;
			}

			if (_bannerImage.ContainsKey(getFileName(url)))
			{
				callback(true);
				yield break;
			}

			_bannerImage.Add(getFileName(url), texture);
			callback(true);
		}

		private void saveImageFile(Texture2D texture, string key)
		{
			Texture2D newTexture = new Texture2D(texture.width, texture.height, TextureFormat.ARGB32, false);
			newTexture.SetPixels(0, 0, texture.width, texture.height, texture.GetPixels());
			newTexture.Apply();

			byte[] bytes = newTexture.EncodeToPNG();

			File.WriteAllBytes(getPath(key), bytes);
		}

		private string getPath(string key)
		{
			return Application.temporaryCachePath + "/" + getFileName(key);
		}

		private string getFileName(string key)
		{
			string[] splitKey = key.Split('/');
			string fileName = splitKey[splitKey.Length - 1];

			return fileName;
		}

		#endregion
	}
}
