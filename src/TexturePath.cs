/*
 * Pairs an optional download location with a fallback texture, so one value can describe an image
 * to fetch, an image already bundled, or both. The path-based properties all pass the stored
 * download path to WWWFile_DownloadPathExternalInterface. The implicit conversions let a
 * WWWFile.DownloadPath be passed wherever a TexturePath is expected, and let it be read back out.
 */
using UnityEngine;

/// <summary>
/// テクスチャパス
/// </summary>
public struct TexturePath {

	/// <summary>
	/// ダウンロード用のパス
	/// </summary>
	WWWFile.DownloadPath downloadPath;
	/// <summary>
	/// デフォルトのテクスチャ
	/// </summary>
	Texture rawTexture;

	/// <summary>
	/// ビルドインのテクスチャを使用する場合のコンストラクタ
	/// </summary>
	/// <param name="builtIn">ビルドインのテクスチャ</param>
	public TexturePath(Texture builtIn) {
		// The download path stays null, so IsUsingDownloadPath is false and only DefaultTexture
		// carries the image.
		this.downloadPath	= null;
		this.rawTexture		= builtIn;
	}

	/// <summary>
	/// ダウンロード用のコンストラクタ
	/// </summary>
	/// <param name="path">ダウンロード用のパス</param>
	/// <param name="rawTexture">デフォルトのテクスチャ</param>
	public TexturePath(WWWFile.DownloadPath path, Texture rawTexture) {
		// Either argument may be null. When both are set, SetTexture tries the download first and
		// uses rawTexture only if it fails.
		this.downloadPath	= path;
		this.rawTexture		= rawTexture;
	}

	/// <summary>
	/// コピーコンストラクタ
	/// </summary>
	/// <param name="path">コピー対象</param>
	public TexturePath(TexturePath path) {
		this.downloadPath	= path.downloadPath;
		this.rawTexture		= path.rawTexture;
	}

	/// <summary>
	/// ダウンロードパスを使用中か
	/// </summary>
	public bool IsUsingDownloadPath { get { return (null != downloadPath); } }
	/// <summary>
	/// URL
	/// </summary>
	public string Url { get { return WWWFile_DownloadPathExternalInterface.Url(downloadPath); } }
	/// <summary>
	/// ファイルパス
	/// </summary>
	public string FilePath { get { return WWWFile_DownloadPathExternalInterface.FilePath(downloadPath); } }
	/// <summary>
	/// ファイルのバージョン
	/// </summary>
	public string Version { get { return WWWFile_DownloadPathExternalInterface.Version(downloadPath); } }
	/// <summary>
	/// アセットバンドルに元から含まれているファイル？
	/// </summary>
	public bool IsBuildIn { get { return WWWFile_DownloadPathExternalInterface.IsBuiltIn(downloadPath); } }
	/// <summary>
	/// Reports the link state of the stored path through the same interface as the neighbouring
	/// properties.
	/// </summary>
	public bool IsLinked { get { return WWWFile_DownloadPathExternalInterface.IsLinked(downloadPath); } }
	/// <summary>
	/// 場所情報
	/// </summary>
	public WWWFile.Location[] Locations { get { return WWWFile_DownloadPathExternalInterface.Locations(downloadPath); } }
	/// <summary>
	/// デフォルトのテクスチャ
	/// </summary>
	public Texture DefaultTexture { get { return rawTexture; } }
	/// <summary>
	/// デバッグ用
	/// </summary>
	/// <returns>デバッグ用文字列</returns>
	public override string ToString() {
		// The doubled braces become literal braces, so the output reads like {downloadPath:...,
		// rawTexture:...}.
		return string.Format("{{downloadPath:{0}, rawTexture:{1}}}",
			downloadPath, rawTexture);
	}
	/// <summary>
	/// ダウンロード用のパスから変換する
	/// </summary>
	/// <param name="path">ダウンロード用のパス</param>
	public static implicit operator TexturePath(WWWFile.DownloadPath path) {
		// A value made this way has no default texture, so a failed download in SetTexture leaves
		// the widget without a fallback image.
		return new TexturePath(path, null);
	}
	/// <summary>
	/// ダウンロード用のパスに変換する
	/// </summary>
	/// <param name="path">テクスチャのパス情報</param>
	public static implicit operator WWWFile.DownloadPath(TexturePath path) {
		// Only the path is kept; rawTexture is dropped, so a TexturePath built from a texture
		// alone converts to null.
		return path.downloadPath;
	}
}
