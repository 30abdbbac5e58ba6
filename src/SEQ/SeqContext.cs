using System;
using SEQ;

/*
	SEQGraphyデータをコンテキストにロード・リンクする
*/

namespace SEQ
{
	public class SeqContext
	{
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public SeqContext()
		{
			ContextId = SEQID_INVALID ;
		}


		/// <summary>
		/// IDで指定したコンテキストにリンクする
		/// </summary>
		public static SeqContext Link( int contextId )
		{
			if( 0 > contextId )	return null ;

			var context = new SeqContext() ;
			context.ContextId = contextId ;

			return context ;
		}

		/// <summary>
		/// 指定のストリームIDからデータを構築する
		/// </summary>
		public void Open( int streamId )
		{
			Close() ;

			ContextId = seq.seq_context_open_from_stream( streamId ) ;

			if( 0 > ContextId ) {
				throw new Exception( "seq.seq_context_open(" + streamId + ") = " + ContextId ) ;
			}
		}

		/// <summary>
		/// 指定の漢字コード文字列パスからデータを構築する
		/// </summary>
		public void Open( string path )
		{
			Close() ;

			System.Int32 path_nativeMbcsLen ;
			IntPtr path_native = NativeStringConverter.ToNativeMBCS( path, out path_nativeMbcsLen ) ;

			ContextId = seq.seq_context_open_from_file( path_nativeMbcsLen, path_native ) ;

			NativeStringConverter.FreeNativeStr( path_native ) ;

			if( 0 > ContextId ) {
				throw new Exception( "seq.seq_context_open_from_file(" + path_nativeMbcsLen + ", " + path + ") = " + ContextId ) ;
			}
		}

		/// <summary>
		/// 指定のURI文字列パスからデータをダウンロード＆構築する
		/// </summary>
		public void OpenFromUri( string uri )
		{
			Close() ;

			System.Int32 uriMbcsLen ;
			IntPtr path_native = NativeStringConverter.ToNativeMBCS( uri, out uriMbcsLen ) ;

			ContextId = seq.seq_context_open_from_uri( uriMbcsLen, path_native ) ;

			NativeStringConverter.FreeNativeStr( path_native ) ;

			if( 0 > ContextId ) {
				throw new Exception( "seq.seq_context_open_from_uri(" + uriMbcsLen + ", " + uri + ") = " + ContextId ) ;
			}
		}

		/// <summary>
		/// データをバイト列から構築する
		/// </summary>
		public void OpenFromMemory( byte[] bytes )
		{
			Close() ;

			System.Int64 ptr = 0 ;
			unsafe
			{
				fixed( byte* pointer = bytes )
				{
					IntPtr intptr = new IntPtr( pointer ) ;
					ptr = intptr.ToInt64() ;
					ContextId = seq.seq_context_open_advanced( 1, 4096, 0, bytes.Length, 0, intptr ) ;
				}
			}

			if( 0 > ContextId ) {
				throw new Exception( "seq.seq_context_open_advanced(" + 1 + ", " + 4096 + ", " + 0 + ", " + bytes.Length + ", " + ptr + ") = " + ContextId ) ;
			}
		}

		/// <summary>
		/// 構築したデータを破棄する
		/// </summary>
		public void Close()
		{
			if( IsOpened ) {
				seq.seq_context_close( ContextId ) ;
			}

			ContextId = SEQID_INVALID ;
		}


		// 構築されたコンテキストのIDハンドル
		public int ContextId
		{
			get;
			private set ;
		}

		/// <summary>
		/// 展開済か
		/// </summary>
		public bool IsOpened
		{
			get{ return (ContextId >= 0) ; }
		}


		// データ構成情報
		public unsafe SEQInfo* Info
		{
			get
			{
				unsafe
				{
					var infoPtr = seq.seq_context_get_info( ContextId );
					if( System.IntPtr.Zero != infoPtr )
					{
						return (SEQInfo*)infoPtr;
					}
					else
					{
						return (SEQInfo*)0;
					}
				}
			}
		}

		/// <summary>
		/// コンテキストに存在するテンポ情報を取得する
		/// </summary>
		public unsafe SEQTempo* GetTempo( int tempoId )
		{
			unsafe
			{
				var tempoPtr = seq.seq_context_get_tempo( ContextId, tempoId );
				if( System.IntPtr.Zero != tempoPtr )
				{
					return (SEQTempo*)tempoPtr;
				}
				else
				{
					return (SEQTempo*)0;
				}
			}
		}



		/// <summary>
		/// コンテキストに存在するオブジェクトを取得する
		/// </summary>
		public unsafe SEQObject* GetObject( int objectId )
		{
			unsafe
			{
				var objPtr = seq.seq_context_get_object( ContextId, objectId );
				if( System.IntPtr.Zero != objPtr )
				{
					return (SEQObject*)objPtr;
				}
				else
				{
					return (SEQObject*)0;
				}
			}
		}

		/// <summary>
		/// コンテキストに存在するチャンネルを取得する
		/// </summary>
		public unsafe SEQChannel* GetChannel( int channelId )
		{
			unsafe
			{
				var chPtr = seq.seq_context_get_channel( ContextId, channelId );
				if( System.IntPtr.Zero != chPtr )
				{
					return (SEQChannel*)chPtr;
				}
				else
				{
					return (SEQChannel*)0;
				}
			}
		}

		/// <summary>
		/// コンテキストに存在するイベントを取得する
		/// </summary>
		public unsafe SEQEvent* GetEvent( int eventId )
		{
			unsafe
			{
				var evPtr = seq.seq_context_get_event( ContextId, eventId );
				if( System.IntPtr.Zero != evPtr )
				{
					return (SEQEvent*)evPtr;
				}
				else
				{
					return (SEQEvent*)0;
				}
			}
		}


		/// <summary>
		/// コンテキストに存在する小節を取得する
		/// </summary>
		public unsafe SEQMeasure* GetMeasure( int measureId )
		{
			unsafe
			{
				var msPtr = seq.seq_context_get_measure( ContextId, measureId );
				if( System.IntPtr.Zero != msPtr )
				{
					return (SEQMeasure*)msPtr;
				}
				else
				{
					return (SEQMeasure*)0;
				}
			}
		}


		/// <summary>
		/// ティックから秒への変換
		/// </summary>
		public float TickToSec( int tick )
		{
			return seq.seq_calc_convert_tick_to_sec( ContextId, tick ) ;
		}

		/// <summary>
		/// 秒からティックへの変換
		/// </summary>
		public int SecToTick( float sec )
		{
			return seq.seq_calc_convert_sec_to_tick( ContextId, sec ) ;
		}


		public const int SEQID_INVALID = -1 ;



		/// <summary>
		/// [Android特有] SEQデータが置かれているアプリケーションAssetsのハンドルをjavaからロードします
		/// </summary>
		public static void OpenJni( string activityClassPath )
		{
#if UNITY_ANDROID && !UNITY_EDITOR
		var activityClass = new UnityEngine.AndroidJavaClass( activityClassPath );
		var activity = activityClass.GetStatic<UnityEngine.AndroidJavaObject>( "currentActivity" );
		var seqEnv = new UnityEngine.AndroidJavaClass( "com.seq.env" );
		seqEnv.CallStatic( "loadAssetManager", activity.Call<UnityEngine.AndroidJavaObject>( "getAssets" ) ) ;
#endif
		}

		/// <summary>
		/// [Android特有] Assetsの登録を解除します
		/// </summary>
		public static void CloseJni()
		{
#if UNITY_ANDROID && !UNITY_EDITOR
		var seqEnv = new UnityEngine.AndroidJavaClass( "com.seq.env" );
		seqEnv.CallStatic( "unloadAssetManager" );
#endif
		}

	}


}
