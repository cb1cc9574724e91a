/*
 * Loads a numbered PNG from Info._streamPath + path + index and wraps it in a sprite with a
 * centred pivot. The sprite goes to the SpriteRenderer if this object has one, otherwise to the UI
 * Image.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class MSpriteCanChange : MonoBehaviour {
	
	private SpriteRenderer _render;
	private Image _image;
	public string path;
	
	void Start () {
		_render = GetComponent<SpriteRenderer> ();
		_image = GetComponent<Image> ();
	}
	
	//按索引加载图片
	IEnumerator loadTex(int index){
		WWW texWWW = new WWW (Info._streamPath + path + index + ".png");
		yield return texWWW;

		if (texWWW.isDone) {
			Texture2D tText = texWWW.textureNonReadable;
			if (_render != null) {
				// Pivot (0.5, 0.5) centres the texture on the object's position.
				_render.sprite = Sprite.Create (tText, new Rect (0, 0, tText.width, tText.height), Vector2.one * 0.5f);
			} else {
				_image.sprite = Sprite.Create (tText, new Rect (0, 0, tText.width, tText.height), Vector2.one * 0.5f);
			}
		}
		texWWW.Dispose ();
	}
	
	public void changeText(int index){
        StartCoroutine (loadTex (index));
	}
}
