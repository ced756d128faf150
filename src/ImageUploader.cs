using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ImageUploader : MonoBehaviour
{
    public string API_URL = "http://localhost/cgi-bin/env.cgi?post";

    private IEnumerator Start()
    {
        yield return UploadPNGScreenShot();
    }

    private IEnumerator UploadPNGScreenShot()
    {
        // We should only read the screen after all rendering is complete
        yield return new WaitForEndOfFrame();
        // Create a texture the size of the screen, RGB24 format
        int width = Screen.width;
        int height = Screen.height;
        Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
        // Read screen contents into the texture
        tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
        tex.Apply();
        // Encode texture into PNG
        byte[] bytes = tex.EncodeToPNG();
        Destroy(tex);
        // Create a Web Form
        WWWForm form = new WWWForm();
        form.AddField("frameCount", Time.frameCount.ToString());
        form.AddBinaryData("fileUpload", bytes);
        // Upload to a cgi script
        WWW w = new WWW(API_URL, form);
        yield return w;
        if (w.error != null)
        {
            print(w.error);
        }
        else
        {
            print("Finished Uploading Screenshot");
        }
        w.Dispose();
    }
}
