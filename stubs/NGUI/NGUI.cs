// Stand-in for NGUI, the third-party UI package: rects, widgets, sprites, labels and the helpers
// the project calls. There is no atlas or renderer: a sprite is its name.
using UnityEngine;

public class UIRect : MonoBehaviour
{
	public UIRect parent { get; private set; }

	void Awake() => ParentHasChanged();

	public void ParentHasChanged()
	{
		parent = null;
		for (var t = transform.parent; t != null && parent == null; t = t.parent)
			parent = t.GetComponent<UIRect>();
	}

	public void ResetAnchors() => ParentHasChanged();
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int depth;
	public bool isDirty { get; private set; }

	public void Invalidate(bool includeChildren)
	{
		isDirty = true;
		if (includeChildren)
			foreach (var widget in GetComponentsInChildren<UIWidget>())
				widget.isDirty = true;
	}
}

public class UISprite : UIWidget
{
	public string spriteName;

	public void SetSpriteAndResize(string sprite) => spriteName = sprite;
}

public class UILabel : UIWidget
{
	public string text;
}

public static class NGUITools
{
	public static void AdjustDepth(GameObject go, int adjustment)
	{
		foreach (var widget in go.GetComponentsInChildren<UIWidget>(true))
			widget.depth += adjustment;
	}
}

public static class NGUIMath
{
	public static Quaternion SpringLerp(Quaternion from, Quaternion to, float strength, float deltaTime)
	{
		return Quaternion.Slerp(from, to, 1f - System.MathF.Exp(-strength * deltaTime));
	}
}
