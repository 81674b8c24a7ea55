using System.Globalization;
using UnityEngine;

public partial class PromoItem
{
	public partial class SpriteInfo
	{
		/// <summary>
		/// Parses "x,y,z" (invariant culture, parentheses and spaces allowed), as in the
		/// "OffersMenuSprite" tag; false when it is not three numbers.
		/// </summary>
		private static bool Vector3FromString(string text, out Vector3 vector)
		{
			vector = Vector3.zero;
			string[] parts = text.Trim().TrimStart('(').TrimEnd(')').Split(',');
			float x, y, z;
			if (parts.Length != 3
			    || !float.TryParse(parts[0], NumberStyles.Float, CultureInfo.InvariantCulture, out x)
			    || !float.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out y)
			    || !float.TryParse(parts[2], NumberStyles.Float, CultureInfo.InvariantCulture, out z))
				return false;
			vector = new Vector3(x, y, z);
			return true;
		}
	}
}
