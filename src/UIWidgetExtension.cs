/*
 * Loads images into NGUI UITexture widgets and positions pairs of widgets. SetTexture starts a
 * WWWFile load and keeps per-widget state in uiTag[1], so that only the newest request's callback
 * may change the widget. ClearTexture cancels that request and undoes the auto-hide.
 * SetTextureFromBuiltIn applies a fallback texture directly. SetTextureWithQuery turns query text
 * into a download path and hands it to SetTexture. CalculateCenterLeftRight works out the x
 * positions that centre two widgets placed side by side.
 */
using UnityEngine;


public static class UIWidgetExtension {

	/// <summary>
	/// Per-widget load state stored in uiTag[1]. value counts requests, result holds the pending
	/// request, and isAutoVisible records that the widget was hidden while waiting for a load.
	/// </summary>
	public class WWWGeneration {
		public int				value = -1;
		public WWWFile.Result	result;
		public bool				isAutoVisible = false;

		public WWWGeneration() {}
	}

	/// <summary>
	/// UITextureに対するテクスチャの適用
	/// </summary>
	/// <param name="tex">適用対象のUITexture</param>
	/// <param name="path">テクスチャの場所</param>
	/// <param name="isMakePixelPerfect">　テクスチャサイズを画面解像度に合わせるか</param>
	/// <param name="isAutoVisible">　テクスチャの適用時にオンオフを自動で切り替えるか</param>
	/// <param name="callback">テクスチャの読み込み結果を伝える</param>
	/// <returns>WWWリクエスト結果</returns>
	public static WWWFile.Result SetTexture(this UITexture tex, TexturePath path, bool isMakePixelPerfect = false, bool isAutoVisible = true, System.Action<bool> callback = null) {
		// A destroyed or null widget fails this check, so the method returns null and never
		// invokes the callback.
		if(tex) {
			// ダウンロードするパターンがある
			if(!string.IsNullOrEmpty(path.Url) && !string.IsNullOrEmpty(path.FilePath)) {
				// The previous request is cancelled before the generation number moves on.
				ClearTexture(tex);

				var gen = tex.uiTag[1] as WWWGeneration;
				int value;
				if(null != gen) {
					// For example, two calls in a row capture 0 and then 1; when the first load
					// finishes, 0 no longer equals gen.value, so its result is ignored.
					gen.value++;
					value = gen.value;
				}
				else {
					gen = new WWWGeneration();
					value = gen.value = 0;
					tex.uiTag[1] = gen;
				}
				if(isAutoVisible) {
					// The widget stays hidden until the load succeeds or the fallback is applied.
					// The flag lets ClearTexture show it again.
					tex.enabled = false;
					gen.isAutoVisible = true;
				}

				WWWFile.OnResultCallback localCallback = delegate(WWWFile.Result result) {
					// This skips the update if the widget was destroyed during the load, or if a
					// newer SetTexture call has replaced this request.
					if(tex && (value == gen.value)) {
						if(result.Value.IsSucceed) {
							tex.mainTexture = result.Value.Texture;
							if(isMakePixelPerfect)
								tex.MakePixelPerfect();
							if(isAutoVisible)
								tex.enabled = true;
							if(null != callback)
								callback(true);
						}
						else {
							// The reference to the finished request is dropped, so a later
							// ClearTexture does not try to cancel it.
							gen.result = null;
							// デフォルト指定あり？
							if(null != path.DefaultTexture)
								SetTextureFromBuiltIn(tex, path.DefaultTexture, isMakePixelPerfect, isAutoVisible);
							if(null != callback)
								callback(false);
						}
					}
				};

				gen.result = WWWFile.LoadFrom_Ram_or_File_or_Location(WWWFile.TYPE.Texture, path.Url, path.FilePath, path.Version, path.Locations, 16u, WWWFile.ORDER.Default, localCallback);
				// Callers can keep this result to watch the load's progress.
				return gen.result;
			}
			// デフォルトのテクスチャがある
			if(null != path.DefaultTexture)
				SetTextureFromBuiltIn(tex, path.DefaultTexture, isMakePixelPerfect, isAutoVisible);
			// Without both a URL and a file path nothing is downloaded: the fallback is applied at
			// once and failure is reported.
			if(null != callback)
				callback(false);
		}
		return null;
	}

	/// <summary>
	/// 読み込み済みのテクスチャをクリアする
	/// </summary>
	/// <param name="tex">クリア対象のUITexture</param>
	public static void ClearTexture(this UITexture tex) {
		var gen	= tex.uiTag[1] as WWWGeneration;
		if(null != gen) {
			var result = gen.result;
			gen.result = null;
			// Only unfinished requests are cancelled.
			if(null != result && null != result.Value && !result.Value.IsDone) {
				result.Cancel();
			}
			tex.mainTexture = null;
			// The widget is re-enabled only if SetTexture hid it, and the flag is cleared so this
			// runs once per hide.
			if(gen.isAutoVisible) {
				gen.isAutoVisible = false;
				tex.enabled = true;
			}
		}
	}

	/// <summary>
	/// ビルドインのテクスチャを適用する
	/// </summary>
	/// <param name="tex">適用対象のUITexture</param>
	/// <param name="texture">ビルドインのテクスチャ</param>
	/// <param name="isMakePixelPerfect">テクスチャサイズを画面解像度に合わせるか</param>
	/// <param name="isAutoVisible">テクスチャの適用時にオンオフを自動で切り替えるか</param>
	public static void SetTextureFromBuiltIn(this UITexture tex, Texture texture, bool isMakePixelPerfect = false, bool isAutoVisible = true) {
		if(tex) {
			var gen = tex.uiTag[1] as WWWGeneration;
			if(null != gen)
				gen.result = null;
			// The texture is applied at once, and the widget is shown when isAutoVisible is set.
			tex.mainTexture = texture;
			if(isMakePixelPerfect)
				tex.MakePixelPerfect();
			if(isAutoVisible)
				tex.enabled = true;
		}
	}

	/// <summary>
	/// クエリ文字列によるテクスチャ指示時にテクスチャをセットする
	/// </summary>
	/// <param name="tex">適用対象のUITexture</param>
	/// <param name="query">クエリ文字列</param>
	/// <param name="isMakePixelPerfect">　テクスチャサイズを画面解像度に合わせるか</param>
	/// <param name="isAutoVisible">　テクスチャの適用時にオンオフを自動で切り替えるか</param>
	/// <param name="callback">テクスチャの読み込み結果を伝える</param>
	/// <returns>WWWリクエスト結果</returns>
	public static WWWFile.Result SetTextureWithQuery(this UITexture tex, string query, bool isMakePixelPerfect = false, bool isAutoVisible = true, System.Action<bool> callback = null) {
		// クエリからのテクスチャ指定
		if(UILabel.IsImageTextType(query)) {
			// Text that UILabel.IsImageTextType does not accept returns null, and SetTexture is
			// never called.
			var args = UriQuery.ExtractKeyValues(query);
			if(null != args && 0 < args.Count) {
				// クエリ文字列の抽出
				var url			= args["url"];
				var filePath	= args["file"];
				string ver;
				if(!args.TryGetValue("ver", out ver))
					// なければurlから抽出する
					ver			= UriQuery.ExtractQueryText(url);
				// The download path becomes a TexturePath through the implicit conversion, so it
				// has no default texture.
				return tex.SetTexture((new WWWFile.DownloadPath(url, filePath, ver, false)), isMakePixelPerfect, isAutoVisible, callback);
			}
		}
		return null;
	}

	/// <summary>
	/// 左右のウィジットの中央位置を取り出す関数
	/// </summary>
	/// <param name="left">左ウィジット</param>
	/// <param name="right">右ウィジット</param>
	/// <param name="leftPadding">左の余白</param>
	/// <returns>左ウィジットの中央と右ウィジットの中央位置</returns>
	public static CenterPositionAB CalculateCenterLeftRight(UIWidget left, UIWidget right, float leftPadding = 0f) {
		var ret		= new CenterPositionAB();

		// Each size is multiplied by its own local scale, so both widths are in the parent's
		// units.
		var a		= left.relativeSize;
		var b		= right.relativeSize;
		a.Scale(left.cachedTransform.localScale);
		b.Scale(right.cachedTransform.localScale);
		// Both values start at the right edge of the left widget, within a run of a + padding + b
		// centred on 0. For example, with a=100, padding 20 and b=60 the run is -90..90, both
		// start at 10, and posB becomes 30, the left edge of the right widget.
		ret.posA	= ret.posB = -(a.x + leftPadding + b.x) * 0.5f + a.x;
		ret.posB	+= leftPadding;
		switch(left.pivot) {
		case UIWidget.Pivot.TopLeft:
		case UIWidget.Pivot.Left:
		case UIWidget.Pivot.BottomLeft:
			// A left pivot moves to the widget's left edge; in the example a centre pivot gives
			// 10-50=-40, the middle of -90..10.
			ret.posA	-= a.x;
			break;
		case UIWidget.Pivot.Top:
		case UIWidget.Pivot.Center:
		case UIWidget.Pivot.Bottom:
			ret.posA	-= a.x * 0.5f;
			break;
		case UIWidget.Pivot.TopRight:
		case UIWidget.Pivot.Right:
		case UIWidget.Pivot.BottomRight:
			break;
		}
		switch(right.pivot) {
		case UIWidget.Pivot.TopLeft:
		case UIWidget.Pivot.Left:
		case UIWidget.Pivot.BottomLeft:
			break;
		case UIWidget.Pivot.Top:
		case UIWidget.Pivot.Center:
		case UIWidget.Pivot.Bottom:
			// In the example a centre pivot gives 30+30=60, the middle of 30..90.
			ret.posB	+= b.x * 0.5f;
			break;
		case UIWidget.Pivot.TopRight:
		case UIWidget.Pivot.Right:
		case UIWidget.Pivot.BottomRight:
			ret.posB	+= b.x;
			break;
		}

		return ret;
	}

	/// <summary>
	/// CenterLeftRightを求める関数にて戻り値をプロパティとして
	/// 参照出来るようにした構造体
	/// </summary>
	public struct CenterPositionAB {
		/// <summary>
		/// posA and posB are the x positions of the left and right widgets' pivots, relative to the
		/// centre of the pair.
		/// </summary>
		public float posA;
		public float posB;
	}

	public enum PivotY {
		Top,
		Center,
		Bottom
	}
}
