// Stand-in for the painting plug-in: nothing renders its canvas, so it keeps the strokes drawn
// (where, painted or erased, in which pen colour).
using System.Collections.Generic;
using UnityEngine;

public class RenderTexturePainter : MonoBehaviour {
	public enum PaintType { Scribble, DrawLine }

	public struct Stroke {
		public Vector3 position;
		public bool erase;
		public Color color;
	}

	public float brushScale = 1;
	public PaintType paintType;
	public Texture2D penTex;
	public Texture2D sourceTexture;
	public Texture2D maskTexture;
	public bool isErase;
	public Color penColor = Color.white;
	public bool isShowSource { get; set; }
	public List<Stroke> strokes { get; } = new List<Stroke>();

	public void Init() { strokes.Clear(); }
	public void Drawing(Vector3 screenPos, Camera camera) {
		strokes.Add(new Stroke { position = screenPos, erase = isErase, color = penColor });
	}
	public void EndDraw() { }
	public void ClearCanvas() { strokes.Clear(); }
	public void ResetCanvas() { strokes.Clear(); }
}
