/*
 * Wraps one native sequencer handle, identified by SeqId, that plays back a SeqContext. Open
 * creates the handle from the context's ContextId, the playback members pass SeqId to the matching
 * seq functions, and Close releases it. Position can be read in ticks, seconds, milliseconds,
 * measures or beats, and the Sec and Ms setters convert through the stored Context before seeking.
 * ViewEvent asks the native side for the events in a tick window and copies their ids into
 * ViewEventList, which Stop and Close also empty. A negative SeqId means no native sequencer is
 * held.
 */
using System;
using System.Collections.Generic;
using SEQ;

/*
	SEQGraphyデータの動作エンジンを扱う
*/

namespace SEQ
{
  public class SeqSequencer
  {
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public SeqSequencer()
    {
      SeqId = SeqContext.SEQID_INVALID ;
    }


    /// <summary>
    /// IDで指定したシーケンサにリンクする
    /// </summary>
    public static SeqSequencer Link( int seqId )
    {
      // A negative id yields null. A valid id gets a wrapper that adopts the handle without
      // opening anything, and Context is left unset here even though the Sec and Ms setters read
      // it.
      if( 0 > seqId )	return null ;

      var sequencer = new SeqSequencer() ;
      sequencer.SeqId = seqId ;
      // An empty list with capacity 0 lets ViewEvent and Stop run on a linked sequencer.
      sequencer.ViewEventList = new System.Collections.Generic.FastValueArray<int>( 0 ) ;

      return sequencer ;
    }


    /// <summary>
    /// 生成
    /// </summary>
    public void Open( SeqContext context, int tick, int viewEventCapacity )
    {
      // Closing first means reopening releases the native sequencer already held instead of just
      // overwriting its id.
      Close() ;

      SeqId = seq.seq_sequencer_open( context.ContextId, tick, viewEventCapacity ) ;

      // On failure SeqId keeps the negative native result, and Context keeps its earlier value
      // because it is only assigned after this check.
      if( 0 > SeqId ) {
        throw new Exception( "seq.seq_sequencer_open(" + context.ContextId + ", " + tick + ", " + viewEventCapacity + ") = " + SeqId ) ;
      }

      Context = context ;

      // The list object is made once and reused. Later opens clear it and reserve the new
      // capacity.
      if( ViewEventList == null )
      {
        ViewEventList = new System.Collections.Generic.FastValueArray<int>( viewEventCapacity ) ;
      }
      else
      {
        ViewEventList.Clear() ;
        ViewEventList.Reserve( viewEventCapacity ) ;
      }

    }

    /// <summary>
    /// 破棄
    /// </summary>
    public void Close()
    {
      if( IsOpened ) {
        seq.seq_sequencer_close( SeqId ) ;
      }

      // Context is not reset here, and the list is emptied but kept so the next Open can reuse it.
      SeqId = SeqContext.SEQID_INVALID ;
      if( ViewEventList != null )
      {
        ViewEventList.Clear() ;
      }

    }

    // 現在適用されているSEQContext
    public SeqContext Context
    {
      get; private set ;
    }

    // シーケンサのID
    public int SeqId
    {
      get; private set ;
    }



    /// <summary>
    /// 生成されているか
    /// </summary>
    public bool IsOpened
    {
      get{ return (SeqId >= 0) ; }
    }


    // シケンサ状態
    public int State
    {
      get { return seq.seq_sequencer_state( SeqId ) ; }
    }


    // ティック
    public int Tick
    {
      get { return seq.seq_sequencer_get_cur_tick( SeqId ) ; }
      set { seq.seq_sequencer_seek( SeqId, value ) ; }
    }

    // ティック(実数)
    public double TickReal
    {
      get { return seq.seq_sequencer_get_cur_tick_real( SeqId ) ; }
      // The cast truncates, so 12.9 seeks to tick 12.
      set { Tick = (int)value ; }
    }

    // 秒
    public float Sec
    {
      get { return seq.seq_sequencer_get_cur_sec( SeqId ) ; }
      set {
        int tick ;
        tick = Context.SecToTick( value ) ;
        // A negative tick from the conversion is ignored, and the position stays where it was.
        if( 0 <= tick ) {
          seq.seq_sequencer_seek( SeqId, tick ) ;
        }
      }
    }

    // ミリ秒
    public int Ms
    {
      get { return seq.seq_sequencer_get_cur_ms( SeqId ) ; }
      set {
        float	sec ;
        int		tick ;
        // Milliseconds are turned into seconds first, so 1500 becomes 1.5f, and then go through
        // the same context conversion as Sec.
        sec  = value * 0.001f ;
        tick = Context.SecToTick( sec ) ;
        if( 0 <= tick ) {
          seq.seq_sequencer_seek( SeqId, tick ) ;
        }
      }
    }

    // 0～1時間
    public double NormalizedTime { get { return seq.seq_sequencer_get_cur_normalized_time( SeqId ) ; } }

    // 小節
    public float Measure { get { return seq.seq_sequencer_get_cur_measure( SeqId ) ; } }

    // 拍
    public float Beat { get { return seq.seq_sequencer_get_cur_beat( SeqId ) ; } }

    // 拍内 tick
    public int TickInBeat { get { return seq.seq_sequencer_get_cur_tick_in_beat( SeqId ) ; } }

    // 小節内 beat
    public float BeatInMeasure { get { return seq.seq_sequencer_get_cur_beat_in_measure( SeqId ) ; } }

    // 小節内 tick
    public int TickInMeasure { get { return seq.seq_sequencer_get_cur_tick_in_measure( SeqId ) ; } }

    // テンポ内 measure
    public float MeasureInTempo { get { return seq.seq_sequencer_get_cur_measure_in_tempo( SeqId ) ; } }

    // テンポ内 beat
    public float BeatInTempo { get { return seq.seq_sequencer_get_cur_beat_in_tempo( SeqId ) ; } }

    // テンポ内 tick
    public int TickInTempo { get { return seq.seq_sequencer_get_cur_tick_in_tempo( SeqId ) ; } }

    // 小節内 measureタイミング 0～1
    public float Measure01 { get { return seq.seq_sequencer_get_cur_measure_timing_01( SeqId ) ; } }

    // 拍内 beatタイミング 0～1
    public float Beat01 { get { return seq.seq_sequencer_get_cur_beat_timing_01( SeqId ) ; } }


    // 再生！
    public bool Play()
    {
      // The native call signals success with any non-negative result.
      return (0 <= seq.seq_sequencer_play( SeqId )) ;
    }

    // 再生中か
    public bool IsPlaying()
    {
      return (seq.seq_sequencer_state( SeqId ) == APIHandle.TORVORO_SEQ_SEQUENCER_STATE.TORVORO_SEQ_SEQUENCER_STATE_PLAY) ;
    }


    // 再生やめ！
    public bool Stop()
    {
      // Events gathered before stopping are dropped, so ViewEventList no longer holds events from
      // before the stop.
      ViewEventList.Clear() ;
      return (0 <= seq.seq_sequencer_stop( SeqId )) ;
    }

    // 停止中か
    public bool IsStopped()
    {
      int	state = seq.seq_sequencer_state( SeqId ) ;
      // The state is checked against PLAY and PAUSE rather than against a stop state, so every
      // other state counts as stopped.
      return (state != APIHandle.TORVORO_SEQ_SEQUENCER_STATE.TORVORO_SEQ_SEQUENCER_STATE_PLAY && state != APIHandle.TORVORO_SEQ_SEQUENCER_STATE.TORVORO_SEQ_SEQUENCER_STATE_PAUSE) ;
    }


    // ポーズ！
    public bool Pause()
    {
      return (0 <= seq.seq_sequencer_pause( SeqId )) ;
    }

    // ポーズ中か
    public bool IsPaused()
    {
      return (seq.seq_sequencer_state( SeqId ) == APIHandle.TORVORO_SEQ_SEQUENCER_STATE.TORVORO_SEQ_SEQUENCER_STATE_PAUSE) ;
    }


    // 更新
    public int Update()
    {
      return seq.seq_sequencer_update( SeqId ) ;
    }

    //----------------------------------------------------------------
    // タイミングの状態をチェックしてイベントを収集する
    //
    // 引数：
    // tickStart	... チェック位置
    // duration		... 長さ
    // isSkip		... ポーズ中も実行するか
    // beforeStartEventId		... 直前にスタートしていたイベントID
    //
    // 戻り値：
    // イベントを収集できたか
    //----------------------------------------------------------------
    public bool ViewEvent( int tickStart, int duration, bool isSkip, int beforeStartEventId )
    {
      // The list is cleared up front, so after a false return it is empty rather than holding the
      // previous window's ids.
      ViewEventList.Clear() ;

      if( seq.seq_sequencer_view_event( SeqId, tickStart, duration, isSkip, beforeStartEventId ) )
      {
        // The native side keeps the result. Its count is read, then each id is fetched by index 0
        // to count-1 and appended in that order.
        var count = seq.seq_sequencer_view_event_count( SeqId ) ;
        for( var i = 0 ; i < count ; ++i )
        {
          ViewEventList.Add( seq.seq_sequencer_view_event_id( SeqId, i ) ) ;
        }

        return true ;
      }

      return false ;
    }
    //----------------------------------------------------------------
    // 最後にチェックしたビュワーイベント情報のハンドルを取得
    //----------------------------------------------------------------
    public FastValueArray<int> ViewEventList
    {
      get; private set ;
    }


    //----------------------------------------------------------------
    // 現在適用されているテンポID
    //----------------------------------------------------------------
    public int TempoId
    {
      get { return seq.seq_sequencer_get_cur_tempo_id( SeqId ) ; }
    }



  }
}
