/*
 * Shows one news-banner article as a textured quad in the bottom banner strip and opens the
 * article's link on request. Start hides the quad and starts a coroutine that polls the shared
 * article list every 2 seconds. Once the list is non-empty, the coroutine picks a random article
 * and stops. ShowArticle loads that article's image file into a new texture, scales the quad to
 * fit the banner rectangle and positions it; OnUrl opens the same article's URL. The texture this
 * component owns is destroyed when it is replaced and in OnDestroy.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System.Collections.Generic;

public class AdNewsController : MonoBehaviour {

	public GameObject image;
	
	/// <summary>
	/// Refreshed from the shared article list each time ShowArticle runs; OnUrl reads it.
	/// </summary>
	IList<AKNews.Article> articles = new List<AKNews.Article> ();

	/// <summary>
	/// Set by CoUpdate; OnUrl reduces it modulo the list length so it stays in range if the list
	/// has shrunk.
	/// </summary>
	int index;
	Texture2D currentTexture;

	void Start ()
	{
		image.SetActive (false);
		
		StartCoroutine (CoUpdate ());
	}

	IEnumerator CoUpdate ()
	{
		while(true) {
			if(SharedConfig.newsBanner.Articles.Count > 0) {
				// The seed is the elapsed seconds since startup, truncated to an int.
				System.Random rnd = new System.Random ((int)Time.realtimeSinceStartup);
				index = rnd.Next (0, SharedConfig.newsBanner.Articles.Count);
				ShowArticle (index);
				yield break;
			}
			yield return new WaitForSeconds (2);
		}
	}

	public void ShowArticle (int index)
	{
		articles = SharedConfig.newsBanner.Articles;
		if(articles.Count > 0) {
			
			// Texture2D objects are not freed by garbage collection, so the previous texture is
			// destroyed before a new one replaces it.
			if (currentTexture != null) {
				Destroy (currentTexture);
			}
			
			string filename = articles[index].GetImageFilename ();
			byte[] fileData = File.ReadAllBytes (filename);

			// LoadImage resizes the texture to the decoded image, so the 4x4 size given here does
			// not limit it.
			currentTexture = new Texture2D (4, 4, TextureFormat.DXT5, false);

			currentTexture.LoadImage (fileData);

			image.renderer.material.mainTexture = currentTexture;

			// объявляем размеры баннера
			float height = SharedConfig.Advertisement.Height;
			float width = SharedConfig.Advertisement.Width;

			float H = currentTexture.height; // высота текстуры
			float W = currentTexture.width;  // ширина текстуры
			
			// расстояние от центра экрана до его низа (или верха)
			float h = Screen.height / (Screen.height - height);

			// мировых единиц на пиксель
			float dpi = 2 * h / Screen.height;

			// конверт в DPI
			float kHeight = height * dpi / H;
			float kWidth = width * dpi / W;

			// выбираем наименьший коэффициент для растяжения объекта по размеру баннера
			float k = Mathf.Min(kWidth, kHeight);

			// Here h equals the camera orthographic size that CameraController.UpdateScreenSize
			// sets for the same banner height. Example: Screen.height 800 and a 480x100 banner
			// give h = 800/700 ≈ 1.143 and dpi ≈ 0.00286. A 320x50 texture then gets kWidth ≈
			// 0.00429 and kHeight ≈ 0.00571, so k ≈ 0.00429 and the quad is about 1.37 by 0.21
			// world units, filling the banner width.
			image.transform.localScale = new Vector3 (W * k, H * k, 1);
			
			// Centers the quad vertically in the strip: -h plus half the banner height in world
			// units. In the example this is -1.143 + 0.143 = -1.
			float y = -h + height * dpi / 2;
			
			image.transform.parent.localPosition = new Vector3 (0, y, 2);
				
			image.SetActive (true);
		}
	}

	public void OnUrl ()
	{
		if(articles.Count > 0) {
			Application.OpenURL (articles [index % articles.Count].Url);
		}
	}
	
	void OnDestroy()
	{
		if (currentTexture != null){
			Destroy (currentTexture);
		}
	}
}
