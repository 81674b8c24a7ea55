/*
 * View for one promo card and the data that fills it. SpriteInfo.FromTag turns a shop tag string
 * into sprite placement data, LabelInfo pairs a localisation key with a size, and PromoInfo groups
 * them. Init walks the direct children by name to set the page label and the three text labels. It
 * then adds one sprite per SpriteInfo and passes the entry name to a SerializedPriceEntry child if
 * one exists.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public partial class PromoItem : MonoBehaviour
{
	public partial class SpriteInfo
	{
		public string atlasName;
		public string spriteName;
		public Vector3 localPosition;
		public Vector3 localEulerRotation;
		public Vector3 localScale;
		public int spriteDepth;
		
		/// <summary>
		/// The tag needs exactly five ';'-separated parts: "atlas.sprite", then position, Euler
		/// rotation and scale parsed by Vector3FromString, then an integer depth. Any failure logs
		/// an error and returns null; a sprite name containing a dot splits into three pieces and
		/// is rejected.
		/// </summary>
		public static SpriteInfo FromTag(string tag)
		{
			const int TRANSFORM_ELEMENT_COUNT = 3;
			const string TAG_SEPARATOR = ";";
			const string ATLAS_SPRITE_ELEMENTS_DELIMITER = ".";
			
			string[] elements = tag.Split(new string[] {TAG_SEPARATOR}, System.StringSplitOptions.None);
			if(elements.Length != (1 + TRANSFORM_ELEMENT_COUNT + 1))
			{
				Debug.LogError("[PromoItem] There is not 5 \";\"-separated elements in the \"OffersMenuSprite\" tag!");
				return null;
			}

			string[] atlasSpriteName = elements[0].Split(new string[] { ATLAS_SPRITE_ELEMENTS_DELIMITER }, System.StringSplitOptions.None);
			if(atlasSpriteName.Length != 2)
			{
				Debug.LogError("[PromoItem] Could not find both the atlas name and the sprite name in the \"OffersMenuSprite\" tag!");
				return null;	
			}

			Vector3[] vectors = new Vector3[TRANSFORM_ELEMENT_COUNT];
			for(int i = 0; i < TRANSFORM_ELEMENT_COUNT; ++i)
			{
				if(!Vector3FromString(elements[i+1], out vectors[i]))
				{
					Debug.LogError("[PromoItem] One of the Vector's transform in the \"OffersMenuSprite\" tag is non parsable!");
					return null;
				}
			}
			
			int depth;
			if(!int.TryParse(elements[1+TRANSFORM_ELEMENT_COUNT], out depth))
			{
				Debug.LogError("[PromoItem] Sprite Depth in the \"OffersMenuSprite\" tag is non parsable!");
				return null;
			}

			return new SpriteInfo()
			{
				atlasName = atlasSpriteName[0],
				spriteName = atlasSpriteName[1],
				localPosition = vectors[0],
				localEulerRotation = vectors[1],
				localScale = vectors[2],
				spriteDepth = depth
			};
		}
	}
	
	public class LabelInfo
	{
		public string keyLoc;

		/// <summary>
		/// -1 to keep the original font size
		/// </summary>
		public float fontSize;
		
		public LabelInfo(string keyLoc, float fontSize)
		{
			this.keyLoc = keyLoc;
			this.fontSize = fontSize;
		}
	}
	
	public class PromoInfo
	{
		public string shopEntryName;
		public LabelInfo title;
		public LabelInfo subtitle;
		public LabelInfo description;
		
		/// <summary>
		/// Created empty so callers can add sprites directly.
		/// </summary>
		public List<SpriteInfo> additionalSprites = new List<SpriteInfo>();
	}
	
	public void Init(int page, int totalPage, PromoInfo info)
	{
		Transform child;
		// Only direct children are matched, by exact name, and each must carry a UILabel.
		for(int i=0;i<base.transform.childCount;i++)
		{
			child = base.transform.GetChild(i);
			
			if(child.name == "Label_Page" && child.GetComponent<UILabel>() != null) 
			{
				child.GetComponent<UILabel>().text = page.ToString()+"/"+totalPage.ToString();
			}
			else if(child.name == "Label_Desc" && child.GetComponent<UILabel>() != null) 
			{
				InitLabel(child, info.description);
			}
			else if(child.name == "Label_Title" && child.GetComponent<UILabel>() != null) 
			{
				InitLabel(child, info.title);
			}
			else if(child.name == "Label_SubTitle" && child.GetComponent<UILabel>() != null) 
			{
				InitLabel(child, info.subtitle);
			}
		}
	
		// FindObjectsOfTypeAll also returns loaded assets and inactive objects, so atlases not in
		// the scene can be found by name.
		UIAtlas[] allAtlases = (UIAtlas[]) Resources.FindObjectsOfTypeAll(typeof(UIAtlas));
		
		foreach(SpriteInfo spriteInfo in info.additionalSprites)
		{
			UIAtlas atlas = allAtlases.FirstOrDefault(a => a.name == spriteInfo.atlasName);			
			
			// Sprites are added, not reused, so every Init call adds another set under this
			// object.
			UISprite sprite = NGUITools.AddSprite(base.gameObject, atlas, spriteInfo.spriteName);

			sprite.transform.localPosition = spriteInfo.localPosition;
			sprite.transform.localRotation = Quaternion.Euler(spriteInfo.localEulerRotation);
			sprite.transform.localScale = spriteInfo.localScale;
			
			sprite.depth = spriteInfo.spriteDepth;
		}
		
		SerializedPriceEntry priceEntry = GetComponentInChildren<SerializedPriceEntry>();
		
		if(priceEntry != null)
		{
			priceEntry.ShopEntryName = info.shopEntryName;
		}
	}
	
	/// <summary>
	/// A positive size becomes the label's x and y scale, so 24 gives (24, 24, 1); exactly 0 hides
	/// the label; a negative size shows it and keeps its scale.
	/// </summary>
	private void InitLabel(Transform label, LabelInfo labelInfo)
	{	
		label.GetComponent<UILabel>().KeyLoc = labelInfo.keyLoc;
		
		if(labelInfo.fontSize > 0)
		{
			label.localScale = new Vector3(labelInfo.fontSize, labelInfo.fontSize, 1);
		}
		else if(labelInfo.fontSize == 0)
		{
			label.gameObject.SetActive(false);
		}
		else
		{
			label.gameObject.SetActive(true);
		}
	}
}
