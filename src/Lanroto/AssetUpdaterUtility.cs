/*
 * Provides the updater's file helpers: it sorts asset paths by extension or folder, saves objects
 * to and loads them from JSON files, and copies and deletes files and folders. It also packs data:
 * compressAndEncryptLZMA writes 5 bytes of coder properties, then the 8-byte uncompressed length,
 * then the LZMA stream, and applies XXTEA to the whole result when a password is given.
 * decompressAndDecryptLZMA undoes these steps in reverse order, so both calls must get the same
 * password.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using Xxtea;

namespace Lanroto
{
	public static class AssetUpdaterUtility
	{
		public static bool isScriptFile(string assetPath)
		{
			if (string.IsNullOrEmpty(assetPath))
			{
				return false;
			}
			string[] parts = assetPath.Split('.');
			if (parts.Length <= 1)
			{
				return false;
			}
			// Only the text after the last dot counts, lowercased: "a.b.CS" gives "cs", while
			// "Makefile" has one part and fails the check above.
			string extension = parts[parts.Length - 1].ToLower();

			if (extension != "cs" && extension != "js")
			{
				return false;
			}
			return true;
		}

		public static bool isShaderFile(string assetPath)
		{
			if (string.IsNullOrEmpty(assetPath))
			{
				return false;
			}
			string[] parts = assetPath.Split('.');

			if (parts.Length <= 1)
			{
				return false;
			}
			string extension = parts[parts.Length - 1].ToLower();

			if (extension != "shader" && extension != "cginc")
			{
				return false;
			}
			return true;
		}

		public static bool isEditorOnlyAsset(string assetPath)
		{
			// Backslashes and case are normalized first, so "Assets\Editor\X.cs" becomes
			// "assets/editor/x.cs" and matches.
			assetPath = assetPath.Replace('\\', '/').ToLower();
			if (assetPath.Contains("editor/"))
			{
				return true;
			}
			if (assetPath.EndsWith("lightingdata.asset"))
			{
				return true;
			}
			if (assetPath.EndsWith(".mask"))
			{
				return true;
			}

			return false;
		}

		public static T loadObjectFromJsonFile<T>(string path)
		{
			// A missing file is logged and gives default(T), which is null for class types.
			if (!File.Exists(path))
			{
				Debug.Log("Can't find " + path);
				return default(T);
			}

			TextReader reader = new StreamReader(path);
			if (reader == null)
			{
				Debug.LogError("Can't open " + path);
				reader.Close();
				return default(T);
			}

			T locationConfig = JsonUtility.FromJson<T>(reader.ReadToEnd());
			if (locationConfig == null)
			{
				Debug.LogWarning("Can't read data from " + path);
			}
			reader.Close();
			return locationConfig;
		}

		public static void saveObjectToJsonFile<T>(T data, string path)
		{
			// StreamWriter replaces any existing file at path.
			TextWriter writer = new StreamWriter(path);
			if (writer == null)
			{
				Debug.LogError("Can't write to " + path);
				return;
			}
			string jsonString = JsonUtility.ToJson(data);
			writer.Write(jsonString);
			writer.Flush();
			writer.Close();
		}

		public static IEnumerator saveFileAsync(string filename, byte[] bytes)
		{
			using (FileStream fileStream = new FileStream(filename, FileMode.Create))
			{
				// The whole write happens in the first step of the enumerator, which then ends.
				fileStream.Write(bytes, 0, bytes.Length);
			}
			yield break;
		}

		public static void createDirectory(string path)
		{
			if (!System.IO.Directory.Exists(path))
			{
				System.IO.Directory.CreateDirectory(path);
			}
		}

		public static void copyFileTo(string filePath, string targetDir)
		{
			createDirectory(targetDir);

			string filename = Path.GetFileName(filePath);
			// The file keeps its name, and an existing file with that name is overwritten.
			File.Copy(filePath, Path.Combine(targetDir, filename), true);
		}

		public static void deleteDirectory(string path, bool recursive)
		{
			if (System.IO.Directory.Exists(path))
			{
				// With recursive false, a non-empty directory makes Delete throw an IOException.
				System.IO.Directory.Delete(path, recursive);
			}
		}

		public static void encrypt(string inputPath, string outputPath, string password)
		{
			byte[] bytes = File.ReadAllBytes(inputPath);
			// An empty password copies the bytes unchanged; decrypt also skips this step, so files
			// stay readable.
			if (string.IsNullOrEmpty(password))
			{
				File.WriteAllBytes(outputPath, bytes);
			}
			else
			{
				File.WriteAllBytes(outputPath, XXTEA.Encrypt(bytes, password));
			}
		}

		public static byte[] decrypt(byte[] inputBytes, string password)
		{
			byte[] bytes = inputBytes;
			if (!string.IsNullOrEmpty(password))
			{
				bytes = XXTEA.Decrypt(inputBytes, password);
			}
			return bytes;
		}

		public static void compressAndEncryptLZMA(byte[] inputBytes, string filePath, string password)
		{
			using (MemoryStream inStream = new MemoryStream(inputBytes))
			{
				SevenZip.Compression.LZMA.Encoder encoder = new SevenZip.Compression.LZMA.Encoder();
				using (MemoryStream outStream = new MemoryStream())
				{
					encoder.WriteCoderProperties(outStream);
					// These 8 bytes hold the uncompressed length, which the decoder reads back to
					// know where to stop.
					outStream.Write(System.BitConverter.GetBytes(inStream.Length), 0, 8);
					// An output size of -1 means no size is fixed in advance.
					encoder.Code(inStream, outStream, inStream.Length, -1, null);

					if (string.IsNullOrEmpty(password))
					{
						File.WriteAllBytes(filePath, outStream.ToArray());
					}
					else
					{
						File.WriteAllBytes(filePath, XXTEA.Encrypt(outStream.ToArray(), password));
					}
				}
			}
		}

		public static byte[] decompressAndDecryptLZMA(byte[] inputBytes, string password)
		{
			// Encryption was the last step when saving, so it is undone first.
			byte[] lzmaBytes = decrypt(inputBytes, password);

			using (MemoryStream newOutStream = new MemoryStream())
			{
				SevenZip.Compression.LZMA.Decoder decoder = new SevenZip.Compression.LZMA.Decoder();

				using (MemoryStream newinStream = new MemoryStream())
				{
					using (BinaryWriter writer = new BinaryWriter(newinStream))
					{
						writer.Write(lzmaBytes);
						// Rewinds so the reader starts at the properties header just written.
						newinStream.Position = 0;

						using (BinaryReader reader = new BinaryReader(newinStream))
						{
							byte[] properties = new byte[5];
							reader.Read(properties, 0, 5);

							byte[] fileLengthBytes = new byte[8];
							reader.Read(fileLengthBytes, 0, 8);

							long fileLength = System.BitConverter.ToInt64(fileLengthBytes, 0);
							decoder.SetDecoderProperties(properties);
							// The stream now sits after the 13 header bytes, so decoding starts at
							// the LZMA data.
							decoder.Code(newinStream, newOutStream, inputBytes.Length, fileLength, null);
						}
					}
				}

				return newOutStream.ToArray();
			}
		}

		public static string appendSlash(string path)
		{
			// The path must not be empty, because the last character is read without a check.
			if (path[path.Length - 1] != '/')
			{
				path += '/';
			}
			return path;
		}
	}
}
