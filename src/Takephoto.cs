/*
 * Captures the screen as a PNG. OnClick starts a coroutine that waits for the end of the frame and
 * reads the whole screen into an RGB texture. It then encodes the texture, appends the generated
 * file name to test.txt under persistentDataPath and writes the PNG bytes to Path_save.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using UnityEngine.UI;
using System;

public class Takephoto : MonoBehaviour {

	int i;
	public GameObject[] btn;
	private string Path_save; 
	private string Path_read;
	private string filepath;
	private string destination;
	// Use this for initialization
	void Start () 
	{ 
		filepath = Application.persistentDataPath + "/test.txt";
	}

	
	void OnClick () 
	{
					StartCoroutine (getTexture2d ());
				}
				
	IEnumerator getTexture2d() {
		
		// Waiting for the end of the frame lets ReadPixels copy a fully rendered frame.
		yield return new WaitForEndOfFrame ();
		Texture2D texture = new Texture2D (Screen.width, Screen.height, TextureFormat.RGB24, false);
		
		texture.ReadPixels (new Rect (0, 0, Screen.width, Screen.height), 0, 0);
		//保存为png
		
		
		byte[] bytes = texture.EncodeToPNG ();	
		texture.Compress (true);
		texture.Apply ();
		Destroy (texture);
		
		//图片名称
		DateTime time = DateTime.Now;
		
		// Builds the name from the day, hour, minute and second, two digits each; for example, day
		// 5 at 14:03:09 gives image05140309.png.
		string filename=string.Format("image{0:00}{1:00}{2:00}{3:00}.png", time.Day, time.Hour, time.Minute,time.Second);  
		
		//创建可读写model 的文件
		FileInfo ft = new FileInfo (filepath);	
		// 文件流
		
		StreamWriter sw;
		// Creates the name log on first use and appends to it afterwards.
		if (ft.Exists == false) {
			sw = ft.CreateText (); 
		} else {
			sw = ft.AppendText (); 
		}
		
		//写入图片的名字
		sw.WriteLine (filename);
		
		//清除缓存
		sw.Close ();
		sw.Dispose ();
		
		
		
		// On Android the photo folder is created if absent, and Path_save becomes that folder plus
		// the file name; elsewhere the photo goes to persistentDataPath beside its name log.
		if (Application.platform == RuntimePlatform.Android) {
			//sdcard路径
			destination = @"/mnt/sdcard/DCIM/ARphoto";
			if (Directory.Exists (destination)) {} 
			else {
				Directory.CreateDirectory (destination);
			}
			destination = destination + "/" + filename;
			Path_save = destination;
		} else {
			Path_save = Application.persistentDataPath + "/" + filename;
		}
		
		//存储到Path_save路径下
		
		File.WriteAllBytes (Path_save, bytes);
		
				
	}
}
