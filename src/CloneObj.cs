/*
 * Copies the attached object under the same parent at the same world position and scale, puts a
 * given sprite on the copy and sizes the copy's RectTransform to that sprite's pixel rect. One
 * variant sets a child SpriteRenderer. Another does the same, then raises the sort order and
 * shrinks the copy. The third clones the Image component for an image being dragged.
 */
using UnityEngine;
using UnityEngine.UI;

public class CloneObj : MonoBehaviour {
	//感觉没什么用处，关卡2的贴纸和图章的复制，点击拖拽事件，都是在预制体上直接写的。
	//如果要复制，就用如下代码，但现在是直接拖拽
	public void cloneImage(Sprite tex){
		Transform newImg = Instantiate(this.transform);
		newImg.gameObject.GetComponentInChildren<SpriteRenderer> ().sprite = tex;
		newImg.transform.SetParent(this.transform.parent);
		newImg.transform.position = this.transform.position;
		newImg.transform.localScale = this.transform.localScale;
		// Rotates by the z-angle gap between source and clone, so the clone's world z angle
		// matches the source's.
		newImg.transform.Rotate (new Vector3 (0,0,this.transform.eulerAngles.z - newImg.transform.eulerAngles.z));
		newImg.GetComponent<RectTransform>().sizeDelta = new Vector2(tex.rect.width,tex.rect.height);

	}
	public void cloneImage4(Sprite tex){
		Transform newImg = Instantiate(this.transform);
		newImg.gameObject.GetComponentInChildren<SpriteRenderer> ().sprite = tex;
		// Order 55 draws the copy above renderers with lower orders in the same sorting layer.
		newImg.gameObject.GetComponentInChildren<SpriteRenderer> ().sortingOrder = 55;
		newImg.transform.SetParent(this.transform.parent);
		newImg.transform.position = this.transform.position;
		newImg.transform.localScale = this.transform.localScale;
		newImg.transform.Rotate (new Vector3 (0,0,this.transform.eulerAngles.z - newImg.transform.eulerAngles.z));
        newImg.GetComponent<RectTransform>().sizeDelta = new Vector2(tex.rect.width,tex.rect.height);
		// Overrides the scale copied above, so the copy always ends at 0.25 on each axis.
		newImg.localScale = Vector3.one * 0.25f;

	}
	//复制正在拖拽的图片
	public void cloneDrag(Sprite tex,MDragForPossObj obj){
		Image newImg = Instantiate(this.GetComponent<Image>());
		newImg.sprite = tex;
		newImg.transform.SetParent(this.transform.parent);
		newImg.transform.position = this.transform.position;
		newImg.transform.localScale = this.transform.localScale;
		// The rotation is measured against the dragged object's z angle, not the clone's.
		newImg.transform.Rotate (new Vector3 (0,0,this.transform.eulerAngles.z - obj.transform.eulerAngles.z));
		newImg.GetComponent<RectTransform>().sizeDelta = new Vector2(tex.rect.width,tex.rect.height);
	}
}
