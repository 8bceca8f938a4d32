// Stand-in for ScreenshotManager, which saves to the device's photo gallery: the image is written as a PPM
// picture into the album's folder under the persistent data path.
using System.IO;
using System.Text;
using UnityEngine;

public static class ScreenshotManager
{
	public static void SaveImage(Texture2D texture, string fileName, string albumName, string fileType)
	{
		string path = Path.Combine(Application.persistentDataPath, albumName, fileName + "." + fileType);
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		Color[] pixels = texture.GetPixels(0, 0, texture.width, texture.height);
		using (FileStream f = File.Create(path))
		{
			byte[] header = Encoding.ASCII.GetBytes("P6\n" + texture.width + " " + texture.height + "\n255\n");
			f.Write(header, 0, header.Length);
			for (int y = texture.height - 1; y >= 0; y--)
				for (int x = 0; x < texture.width; x++)
				{
					Color c = pixels[y * texture.width + x];
					f.WriteByte((byte)(Mathf.Clamp01(c.r) * 255));
					f.WriteByte((byte)(Mathf.Clamp01(c.g) * 255));
					f.WriteByte((byte)(Mathf.Clamp01(c.b) * 255));
				}
		}
	}
}
