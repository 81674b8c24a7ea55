// Stand-in replacement of the NGUI UI plug-in (outside code, not in the repo): widgets hold their
// state only; nothing is drawn.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int depth;

	// Sizes come from the art, which the stand-in does not have.
	public virtual void MakePixelPerfect() { }
}

public class UILabel : UIWidget
{
	public UIFont font;
	[SerializeField] private string mText = "";
	[SerializeField] private string mKeyLoc = "";

	public string text
	{
		get { return mText; }
		set { mText = value ?? ""; }
	}

	/// <summary>
	/// The game's localisation key: a non-empty key shows LocManager's text for it, again on each
	/// language change while the label is enabled; an empty key leaves the text as it is.
	/// </summary>
	public string KeyLoc
	{
		get { return mKeyLoc; }
		set { mKeyLoc = value; Localize(); }
	}

	void OnEnable()
	{
		LocManager.EventLanguageHasChangedForGUI += Localize;
		Localize();
	}

	void OnDisable()
	{
		LocManager.EventLanguageHasChangedForGUI -= Localize;
	}

	private void Localize()
	{
		if (!string.IsNullOrEmpty(mKeyLoc))
			mText = LocManager.GetLocalisation(mKeyLoc);
	}
}

public class UISprite : UIWidget
{
	public UIAtlas atlas;
	public string spriteName = "";
}

public class UIFilledSprite : UISprite
{
	[SerializeField] private float mFillAmount = 1f;

	public float fillAmount
	{
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}
}

public class UITiledSprite : UISprite { }
