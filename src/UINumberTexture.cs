/// <summary>
/// 数字の表示クラス
/// </summary>
public class UINumberTexture : UINumber
{
	/// <summary>
	/// Indexed by digit value 0 to 9. SetCache stores a copy made by FastArray.Copy.
	/// </summary>
	public	System.Collections.Generic.FastArray<UnityEngine.Texture2D>	TextureCache { get; private set; }
	public void SetCache (System.Collections.Generic.FastArray<UnityEngine.Texture2D> cache)
	{
		TextureCache = System.Collections.Generic.FastArray<UnityEngine.Texture2D>.Copy(cache);
	}

	/// <summary>
	/// Only children with a UITexture become digits.
	/// </summary>
	protected override UICache CreateNumberObject(UnityEngine.Transform tc, int digit)
	{
		UITexture texture = tc.GetComponent<UITexture>();
		if (null != texture)
		{
			return new UICache (texture.gameObject);
		}
		return null;
	}
	
	protected override void SetSprite(UICache co, uint number)
	{
		// Until SetCache is called, digits keep whatever texture they already have.
		if (TextureCache == null)
			return;
		
		co.texture.mainTexture = TextureCache [(int)number];
	}
}
