using System.IO;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public class MyUtils {

	public static string Md5Sum(string strToEncrypt) {
		byte[] hashBytes = MD5.HashData(Encoding.UTF8.GetBytes(strToEncrypt));
		StringBuilder hashString = new StringBuilder();
		foreach (byte b in hashBytes) {
			hashString.Append(b.ToString("x2"));
		}
		return hashString.ToString();
	}

	static string GetFilePath(string fileName) {
		return Path.Combine(Application.persistentDataPath, fileName);
	}

	public static void SaveStringToFile(string data, string fileName) {
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(GetFilePath(fileName), data);
	}

	public static string ReadStringFromFile(string fileName) {
		string path = GetFilePath(fileName);
		if (!File.Exists(path)) {
			return string.Empty;
		}
		return File.ReadAllText(path);
	}

	public static void SaveTextureToFile(Texture2D texture, string fileName) {
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllBytes(GetFilePath(fileName), texture.EncodeToPNG());
	}
}
