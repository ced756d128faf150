using System.Collections;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class RemoteImage : MonoBehaviour {
	private string m_PendingURL;

	public void LoadImageFromURL(string url) {
		if (string.IsNullOrEmpty(url)) {
			return;
		}
		m_PendingURL = url;
	}

	// Waits for the object to be shown: a hidden one can't run the download.
	void Update() {
		if (m_PendingURL == null) {
			return;
		}
		StartCoroutine(DownloadImage(m_PendingURL));
		m_PendingURL = null;
	}

	IEnumerator DownloadImage(string url) {
		WWW www = new WWW(url);
		yield return www;
		if (www.error != null) {
			Debug.Log("Load image fail: " + url + " " + www.error);
			yield break;
		}
		Texture2D texture = www.texture;
		Sprite sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
		sprite.name = url;
		GetComponent<Image>().sprite = sprite;
	}
}
