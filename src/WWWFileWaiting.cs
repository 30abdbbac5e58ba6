/*
 * Tracks a set of WWWFile.Result downloads and reports their combined progress. Add queues
 * results, and Start launches the Task coroutine through CoroutineTaskManager. Each frame, Task
 * drops finished results, counts them and recomputes Progress until DoneCount reaches Count, then
 * invokes Callback. Setting IsPaused skips polling frames without ending the wait. Cancel cancels
 * each result still in the list and then resets through Clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine ;


public class WWWFileWaiting
{
    public delegate void OnDoneCallback(WWWFileWaiting thiz);
    public OnDoneCallback Callback { get; set; }

    protected LinkedList<WWWFile.Result> WaitList;

    protected int		    Count_		= 0;
	protected int		    DoneCount_	= 0;
	protected bool		    IsUpdating_	= false;
	protected bool		    IsPaused_	= false;
	/// <summary>
	/// Progress starts at 1, so an instance with nothing to wait for reads as complete.
	/// </summary>
	protected float		    Progress_	= 1f;

	public int      Count		{ get { return Count_; } }
	public int      DoneCount	{ get { return DoneCount_; } }
	public bool     IsDone		{ get { return DoneCount_ == Count_; } }
	public bool     IsUpdating	{ get { return IsUpdating_; } }
	public float    Progress	{ get { return Progress_; } }
    public bool IsPaused
    {
        get { return IsPaused_; }
        set { IsPaused_ = value; }
    }

    public void Clear ()
	{
		if( this.WaitList != null ) {
			this.WaitList.Clear() ;
		}

		this.IsUpdating_	= false;
		this.Count_			= 0;
		this.DoneCount_		= 0;
		this.Progress_		= 1f;
	}

    public void Cancel()
    {
        if (this.WaitList != null)
        {
            for (var retNode = this.WaitList.First; retNode != null; retNode = retNode.Next)
            {
                var ret = retNode.Value;
                ret.Cancel();
            }
        }

        Clear();
    }

    public void Add( WWWFile.Result ret )
	{
		if( ret != null ) {

			if( this.WaitList == null ) {
				this.WaitList = new LinkedList<WWWFile.Result>();
			}
			this.WaitList.AddLast( ret ) ;

			// If you already updates, can't add only count.
			if( !this.IsUpdating_ ) {
				this.Count_ = this.WaitList.Count ;
			} else {
				// Finished results have already left the list, so setting Count to the list size
				// would undercount. For example, Count 3 with one result removed leaves 2 in the
				// list; adding one makes Count 4, not 3.
				this.Count_ ++ ;
			}

		}
		else {
			Debug.LogError( "WWWFILEWAIT_ERROR:RET_IS_NULL" ) ;
		}
	}



	/// <summary>
	/// Start waiting...
	/// </summary>
	public void Start()
	{
		if( !this.IsUpdating_ ) {
			this.DoneCount_ = 0 ;
			this.Count_     = ( this.WaitList != null ) ? this.WaitList.Count : 0 ;
			this.Progress_  = 0f ;

			// With nothing in the list, Callback fires at once with Progress 1, and no coroutine
			// is started.
			if( this.Count_ == 0 ) {
				this.Progress_  = 1f ;
				if( this.Callback != null ) {
					this.Callback( this ) ;
				}
				return ;
			}

			this.IsUpdating_ = true ;


			CoroutineTaskManager.AddTask( this.Task() ) ;
		}
	}

	/// <summary>
	/// Coroutine of waiting.
	/// </summary>
	protected IEnumerator Task() {

		WaitForEndOfFrame wfef = new WaitForEndOfFrame();
		// Cancel and Clear set IsUpdating to false, so a running coroutine leaves this loop at its
		// next check and still invokes Callback.
		while( this.IsUpdating && !this.IsDone ) {
            if (this.IsPaused_)
            {
                yield return wfef;
                continue;
            }

            var sum = 0f;

			var node = this.WaitList.First;
			while (node != null) {
				var ret = node.Value;

				if( ret.Value.IsDone ) {
					this.DoneCount_++ ;
					// The next node is taken before removal because a removed node no longer links
					// to the rest of the list.
					var nodeTemp = node;
					node = node.Next;
					this.WaitList.Remove( nodeTemp ) ;

					// last?
					if( this.DoneCount_ == this.Count_ ) {
						this.Progress_  = 1f ;
						break ;
					}
				}
				else {
					if( ret.Value.IsUsingProgress ) {
						sum += ret.Value.Progress ;
					}
					node = node.Next ;
				}
			}

			sum += this.DoneCount_ ;

			// Each finished result counts as 1, and each pending result that uses progress adds
			// its own fraction. For example, with Count 4, one done and two pending at 0.5 and
			// 0.3, Progress is (1 + 0.8) / 4 = 0.45.
			this.Progress_ = sum / this.Count_ ;

			yield return wfef ;
		}

		this.IsUpdating_ = false;

		if( this.Callback != null ) {
			this.Callback( this ) ;
		}
	}

}
