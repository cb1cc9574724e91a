/*
 * Loads a numbered PNG, Info._streamPath + path + index, as this object's RenderTexturePainter
 * source texture, then re-initialises the painter so it uses the new image.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MPainterCanChange : MonoBehaviour {

	private RenderTexturePainter _painter;		//图片管理器
	public string path;

	void Start () {
		_painter = GetComponent<RenderTexturePainter> ();
	}

	//按索引加载图片
	IEnumerator loadTex(int index){
		WWW texWWW = new WWW (Info._streamPath + path + index + ".png");
		yield return texWWW;
		if (texWWW.isDone) {
			_painter.sourceTexture = texWWW.textureNonReadable;
			_painter.Init ();
		}
		texWWW.Dispose ();
	}

	public void changeText(int index){
		StartCoroutine (loadTex (index));		
	}
}
